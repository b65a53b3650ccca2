using System.Collections;
using System.Collections.Generic;
using SelroVan.GameData;

namespace SelroVan.PathFind
{
    /// <summary>
    /// A path over the board, from the start cell to the end cell; each step costs 1.
    /// </summary>
    public class CellPath : IEnumerable<CellData>
    {
        private readonly List<CellData> _cells;

        public CellPath(List<CellData> cells)
        {
            _cells = cells;
        }

        public int TotalCost
        {
            get
            {
                return _cells.Count - 1;
            }
        }

        public IEnumerator<CellData> GetEnumerator()
        {
            return _cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Shortest orthogonal paths (breadth first). A walk passes only free cells (or, with ignoreUnits,
    /// cells held by units); a jump passes any cell that exists and can be jumped over. The end cell
    /// must be one the unit can stand on, unless units are ignored.
    /// </summary>
    public static class PathFinder
    {
        private static readonly int[] DI = { 0, 1, 0, -1 };
        private static readonly int[] DJ = { 1, 0, -1, 0 };

        public static CellPath FindPath(LevelData level, ServerUnit unit, CellData from, CellData to, bool isJump = false, int maxCost = -1, bool ignoreUnits = false)
        {
            if (from == null || to == null)
                return null;
            if (!ignoreUnits && !GameUtils.CanUnitOccupyCell(to, unit))
                return null;
            var map = level.map;
            var previous = new Dictionary<CellData, CellData> { { from, null } };
            var cost = new Dictionary<CellData, int> { { from, 0 } };
            var queue = new Queue<CellData>();
            queue.Enqueue(from);
            while (queue.Count > 0)
            {
                var cell = queue.Dequeue();
                if (cell == to)
                    break;
                if (maxCost >= 0 && cost[cell] >= maxCost)
                    continue;
                for (int d = 0; d < 4; d++)
                {
                    var next = map.GetCellData(cell.i + DI[d], cell.j + DJ[d]);
                    if (next == null || previous.ContainsKey(next) || !CanPass(next, unit, to, isJump, ignoreUnits))
                        continue;
                    previous[next] = cell;
                    cost[next] = cost[cell] + 1;
                    queue.Enqueue(next);
                }
            }
            if (!previous.ContainsKey(to))
                return null;
            var cells = new List<CellData>();
            for (var c = to; c != null; c = previous[c])
                cells.Insert(0, c);
            return new CellPath(cells);
        }

        private static bool CanPass(CellData cell, ServerUnit unit, CellData to, bool isJump, bool ignoreUnits)
        {
            if (cell == to || isJump && cell.canJumpOver)
                return true;
            if (!cell.isBusy || cell.occupant == unit)
                return true;
            return ignoreUnits && cell.occupant != null;
        }
    }
}
