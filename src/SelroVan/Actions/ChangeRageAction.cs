/*
 * Adds a card-set amount of rage to a living target. OnCalculate copies the card's Rage parameter
 * into the slot after the common ones, and OnUse passes that slot to AddRage and plays the effect.
 */
using System;

namespace SelroVan.Actions
{
    public class ChangeRageAction : Action
    {
        public enum CardActionParam
        {
            Rage
        }

        private enum ChangeRageParam
        {
            Rage = MaxCommonParamsCount,

            MaxParam
        }

        public ChangeRageAction()
            : base()
        {

        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead())
                return;

            targetUnit.AddRage(_parameters[(int)ChangeRageParam.Rage]);
            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            // The value is copied unchanged, with no _power scaling, unlike EffortAction.
            int damage = GetParameter((int)CardActionParam.Rage);
            _parameters[(int)ChangeRageParam.Rage] = damage;
        }

        protected override int GetMaxParameter()
        {
            return (int)ChangeRageParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return 0;
        }
    }
}
