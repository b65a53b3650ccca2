using SelroVan.GameData;

namespace SelroVan.AI
{
    public static class AIUtils
    {
        /// <summary>Steps between two cells along the grid (Manhattan distance).</summary>
        public static int Distance(CellData a, CellData b)
        {
            return System.Math.Abs(a.i - b.i) + System.Math.Abs(a.j - b.j);
        }

        /// <summary>The free cell next to the target that is nearest to the unit, or null.</summary>
        public static CellData GetNearestFreeCell(ServerUnit unit, ServerUnit target)
        {
            CellData best = null;
            var map = unit.GetLevelData().map;
            var cell = target.GetCell();
            for (ServerUnit.Direction d = ServerUnit.Direction.Up; d <= ServerUnit.Direction.Left; d++)
            {
                var next = GameUtils.GetCellInDirection(map, cell, d);
                if (next != null && GameUtils.CanUnitOccupyCell(next, unit)
                    && (best == null || Distance(next, unit.GetCell()) < Distance(best, unit.GetCell())))
                    best = next;
            }
            return best;
        }
    }
}
