/*
 * Adds effort to a living, movable target. OnCalculate multiplies the card's Effort parameter by
 * _power into the slot after the common ones, and OnUse passes that value to AddEffort and plays
 * the effect.
 */
using System;

namespace SelroVan.Actions
{
    public class EffortAction : Action
    {
        public enum CardActionParam
        {
            Effort
        }

        private enum EffortParam
        {
            Effort = MaxCommonParamsCount,

            MaxParam
        }

        public EffortAction()
            : base()
        {

        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            // A target that is not movable gets no effort and no effect.
            if (targetUnit == null || targetUnit.IsDead() || !targetUnit.IsMovable())
                return;

            targetUnit.AddEffort(_parameters[(int)EffortParam.Effort]);

            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            int damage = GetParameter((int)CardActionParam.Effort);
            // Example: Effort 2 with _power 3 stores 6.
            _parameters[(int) EffortParam.Effort] = damage * _power;
        }

        protected override int GetMaxParameter()
        {
            return (int)EffortParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return 0;
        }
    }
}
