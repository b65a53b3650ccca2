using SelroVan.Areas;
using SelroVan.GameData;

namespace SelroVan.Triggers
{
    /// <summary>
    /// A trigger card's condition: true when a unit hostile to the trigger's owner stands within the
    /// range the card's first trigger parameter gives (round area) of the checked cell.
    /// </summary>
    public class Trigger
    {
        private ServerUnit _owner;
        private CardData _card;

        public void Setup(ServerUnit owner, CardData card, ServerUnit user, CardData userCard)
        {
            _owner = owner;
            _card = card;
        }

        public bool CheckCondition(LevelData level, CellData cell)
        {
            if (level == null || cell == null || _card == null)
                return false;
            int range = _card.triggerParameters.Length > 0 ? _card.triggerParameters[0] : 1;
            Area area = AreaFactory.Create(CardData.AreaType.Round);
            area.Init(cell.i, cell.j, _owner.direction, 0, range);
            return level.units.Exists(u => !u.IsDead() && u.team != _owner.team && u.IsTargetable()
                && area.IsInside(u.GetCell().i, u.GetCell().j));
        }
    }
}
