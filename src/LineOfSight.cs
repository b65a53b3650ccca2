/*
 * Describes a diamond-shaped area of cells within Manhattan distance r as horizontal rows of
 * offsets around a center. Build turns a radius into 2r+1 rows from y=+r down to y=-r. Each row
 * spans x from -(r-|y|) to r-|y|, and the getters read a row by index.
 */
using System.Collections.Generic;
using UnityEngine;

public struct LineOfSight
{
    private int _radius;
    private List<Line> _lines;

    private struct Line
    {
        public int yOffset;
        public int xStartOffset;
        public int xEndOffset;
    }

    public bool IsEmpty()
    {
        return _lines == null || _lines.Count <= 0;
    }

    public int GetLinesNum()
    {
        return _lines == null ? 0 : _lines.Count;
    }

    public int GetXStartOffset(int n)
    {
        // Rows outside the list read as 0 here and in the other getters.
        if (!IsValidLine(n))
        {
            return 0;
        }

        return _lines[n].xStartOffset;
    }

    public int GetXEndOffset(int n)
    {
        if (!IsValidLine(n))
        {
            return 0;
        }

        return _lines[n].xEndOffset;
    }

    public int GetYOffset(int n)
    {
        if (!IsValidLine(n))
        {
            return 0;
        }

        return _lines[n].yOffset;
    }

    public void Build(int radius)
    {
        // Rebuilding with the same radius is skipped; a fresh struct has radius 0, so Build(0)
        // leaves _lines null.
        if (radius == _radius)
        {
            return;
        }

        _radius = radius;

        if (_lines == null)
        {
            _lines = new List<Line>();
        }

        _lines.Clear();

        if (_radius == 0)
        {
            _lines.Clear();

            return;
        }

        // Radius 2 gives rows y=2: x 0..0, y=1: -1..1, y=0: -2..2, y=-1: -1..1, y=-2: 0..0.
        for (var i = -_radius; i <= _radius; i++)
        {
            var line = new Line
            {
                yOffset = -i,
                xStartOffset = -(_radius - Mathf.Abs(i)),
                xEndOffset = (_radius - Mathf.Abs(i))
            };

            _lines.Add(line);
        }
    }

    private bool IsValidLine(int n)
    {
        return _lines != null && (n < _lines.Count);
    }
}
