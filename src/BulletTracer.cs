/*
 * Decides whether a shot between two grid cells is clear, using a caller's predicate that says
 * which cells a bullet may pass. Trace joins the two cell centres with a segment and tests it
 * against a shrunken square in each cell of the rectangle the cells span. Any blocking cell the
 * segment crosses stops the shot. IsCollide tests the square's four edges through
 * IsCollideLineAndLine, which relies on IntersectBound and Area.
 */
using UnityEngine;
using System;
using System.Linq;

public class BulletTracer
{
	public BulletTracer() {
	}
	
	public static bool Trace(int startI, int startJ, int endI, int endJ, Func<int, int, bool> IsShootable) {
		// The target cell is checked first, so a blocked target fails even when start and target
		// are the same cell.
		if(!IsShootable(endI, endJ)) {
			return false;
		}
		
		float cellSize = 1.0f;
		float offset = cellSize * 0.5f;
		
		int endIndexI = Math.Min(startI, endI);
		int startIndexI = Math.Max(startI, endI);
		int endIndexJ = Math.Min(startJ, endJ);
		int startIndexJ = Math.Max(startJ, endJ);
		
		float i;
		float j;
		
		float targetI = startI + offset;
		float targetJ = startJ + offset;
		
		float nextI = endI + offset;
		float nextJ = endJ + offset;
		
		// Only cells inside this rectangle can be crossed. Example: start (0,0) and end (2,1) give
		// a segment from (0.5,0.5) to (2.5,1.5), which hits cells (1,0) and (1,1) but not (0,1) or
		// (2,0). When the two cells differ, the segment also leaves the start square, so the start
		// cell must pass IsShootable too.
		for (int m = endIndexI; m <= startIndexI; m++) {
			i = m + offset;
			for (int k = endIndexJ; k <= startIndexJ; k++) {
				j = k + offset;
				// The square is 0.805 of a cell wide, so a segment that only passes near a cell's
				// corner does not count as crossing that cell.
				if(IsCollide(i, j, cellSize * 0.805f, targetI, targetJ, nextI, nextJ)) {
					if(!IsShootable(m, k)) {
						return false;
					}
				}
			}
		}
		
		return true;
	}
	
	public static bool TraceNullAndJumpOver(int startI, int startJ, int endI, int endJ, Func<int, int, bool> IsExistAndCanJumpOver) {
		return Trace(startI, startJ, endI, endJ, IsExistAndCanJumpOver);
	}
	
	
	/// <summary>
	/// Returns true if the moving line crosses any edge of the square
	/// centerX ceneterZ - center of square current position
	/// size - size of a Cube
	/// startX startZ - start position of moving line
	/// endX endZ - end position of moving line
	/// </summary>
  static bool IsCollide(float centerX, float ceneterZ, float size, float startX, float startZ, float endX, float endZ) {
    float p = size * 0.5f;
    
    bool collide = IsCollideLineAndLine(centerX - p, ceneterZ - p, centerX + p, ceneterZ - p, startX, startZ, endX, endZ);
    if(collide) {
      return collide;
    }
    
    collide = IsCollideLineAndLine(centerX + p, ceneterZ - p, centerX + p, ceneterZ + p, startX, startZ, endX, endZ);
    if(collide) {
      return collide;
    }
    
    collide = IsCollideLineAndLine(centerX + p, ceneterZ + p, centerX - p, ceneterZ + p, startX, startZ, endX, endZ);
    if(collide) {
      return collide;
    }
    
    collide = IsCollideLineAndLine(centerX - p, ceneterZ + p, centerX - p, ceneterZ - p, startX, startZ, endX, endZ);
    return collide;
  }
  
  static bool IsCollideLineAndLine(
    float p1StartX, float p1StartZ, float p1EndX, float p1EndZ,
    float p2StartX, float p2StartZ, float p2EndX, float p2EndZ) {
    
    bool intersectBound = IntersectBound(p1StartX, p1EndX, p2StartX, p2EndX) &&
      IntersectBound(p1StartZ, p1EndZ, p2StartZ, p2EndZ);
    
    if(!intersectBound) {
      return false;
    }
    
    float totalSquare = Area(p1StartX, p1StartZ, p1EndX, p1EndZ, p2StartX, p2StartZ) *
      Area(p1StartX, p1StartZ, p1EndX, p1EndZ, p2EndX, p2EndZ);

    float lineSquare = Area(p2StartX, p2StartZ, p2EndX, p2EndZ, p1StartX, p1StartZ) *
      Area(p2StartX, p2StartZ, p2EndX, p2EndZ, p1EndX, p1EndZ);
    
    // Each product is at most zero when one segment's endpoints lie on opposite sides of the other
    // segment's line, or on it. So touching segments, and collinear ones whose bounds overlap,
    // count as crossing.
    return totalSquare <= 0 && lineSquare <= 0;
  }
  
  static float Area(float x1, float y1, float x2, float y2, float x3, float y3) {
    // Twice the signed area of the triangle. Its sign tells which side of the line through the
    // first two points the third point lies on, and it is zero when the three points are
    // collinear.
    return (x2 - x1) * (y3 - y1) - (y2 - y1) * (x3 - x1);
  }

  static bool IntersectBound(float a, float b, float c, float d) {
    if (a > b)
      Swap(ref a, ref b);
    if (c > d)
      Swap(ref c, ref d);
    // After ordering, two ranges that only touch at an end still count as overlapping.
    return Math.Max(a, c) <= Math.Min(b, d);
  }
  
  static void Swap(ref float a, ref float b) {
    float tmp = b;
    b = a;
    a = tmp;
  }
}
