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
