/*
 * Heals a living target by a flat or percent amount, then sends a UnitHealed event and plays the
 * effect. OnCalculate scales the card's Heal value by _power and copies the HealInPercents flag
 * into slots after the common ones, for OnUse to read.
 */
using System;

using SelroVan.Statuses;
using SelroVan.GameData;
using SelroVan.GameEvents;

namespace SelroVan.Actions
{
    public class HealAction : Action
    {
        public enum CardActionParam
        {
            Heal,
            HealInPercents
        }

        private enum HealParam
        {
            Heal = MaxCommonParamsCount,
            HealInPercents,

            MaxParam
        }

        public HealAction()
            : base()
        {
            
        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead())
                return;

            int healInPercents = _parameters[(int) HealParam.HealInPercents];

            // Any nonzero HealInPercents slot becomes true for Heal's last argument.
            targetUnit.Heal(_parameters[(int)HealParam.Heal], _user, _card, healInPercents != 0);

            // The event is sent for every heal on a living target, even a zero amount.
            _level.SendGameEvent(new GameUnitEvent(GameEventType.UnitHealed, targetUnit));

            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            // Example: Heal 5 with _power 2 stores 10; in percent mode the same scaling applies to
            // the percentage.
            int healValue = GetParameter((int)CardActionParam.Heal) * _power;

            _parameters[(int)HealParam.Heal] = healValue;

            int healInPercents = GetParameter((int)CardActionParam.HealInPercents);

            _parameters[(int)HealParam.HealInPercents] = healInPercents;
        }

        protected override int GetMaxParameter()
        {
            return (int)HealParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return 0;
        }
    }
}
