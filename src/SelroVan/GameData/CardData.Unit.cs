using SelroVan.Areas;

namespace SelroVan.GameData
{
    /// <summary>
    /// The card rules that look at the units in a battle.
    /// </summary>
    public partial class CardData
    {
        /// <summary>A jump card's range is its first action parameter; other cards move by their move points.</summary>
        public int GetMovePointsOrJumpRange(ServerUnit unit)
        {
            return IsJump() ? Parameter(0) : movePoints;
        }

        public bool IsValidTarget(ServerUnit user, ServerUnit target)
        {
            if (target == null || target.IsDead() || !target.IsTargetable())
                return false;
            switch (selectionType)
            {
                case SelectionType.Self: return target == user;
                case SelectionType.Enemy: return target.team != user.team;
                case SelectionType.Ally: return target.team == user.team;
                default: return true;
            }
        }

        /// <summary>
        /// The target cell is inside the card's area laid from the user's cell and facing and, except for
        /// round areas, in the line of fire.
        /// </summary>
        public bool IsInArea(ServerUnit user, CellData target)
        {
            CellData cell = user.GetCell();
            Area area = AreaFactory.Create(areaType);
            area.Init(cell.i, cell.j, user.direction, MinRange(), MaxRange());
            return area.IsInside(target.i, target.j) && (areaType == AreaType.Round
                || BulletTracer.Trace(cell.i, cell.j, target.i, target.j, user.GetLevelData().map.IsShootable));
        }

        /// <summary>Damage helps only against the other team, healing only a hurt unit.</summary>
        public bool IsUsefulForTarget(ServerUnit user, ServerUnit target)
        {
            if (HasDamage())
                return target.team != user.team;
            if (actionType == ActionType.Heal)
                return target.team == user.team && target.health < target.maxHealth;
            return true;
        }
    }
}
