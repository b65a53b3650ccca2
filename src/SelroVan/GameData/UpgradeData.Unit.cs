using SelroVan.Buffs;

namespace SelroVan.GameData
{
    public partial class UpgradeData
    {
        /// <summary>
        /// An upgrade counts for the given target only; of a hero target's upgrades, cards and buffs go to
        /// the main hero and AddHeroBuffOnMates to the other player units.
        /// </summary>
        public bool IsValidFor(ServerUnit unit, TargetType type)
        {
            return targetType == type && (bonusType == BonusTypes.AddHeroBuffOnMates) != unit.IsMainHero();
        }

        /// <summary>AddCards puts value2 copies of card value into the unit's deck; the buff bonuses give it buff value.</summary>
        public void Apply(ServerUnit unit)
        {
            if (bonusType == BonusTypes.AddCards)
            {
                for (int n = 0; n < value2; n++)
                    unit.GetDeck().Add(CardsDB.Get(value));
                return;
            }
            var buff = new Buff();
            buff.Setup(BuffsDB.Get(value));
            unit.AddBuff(buff);
        }
    }
}
