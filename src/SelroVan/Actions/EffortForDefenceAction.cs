/*
 * Grants effort in proportion to the target's current defence points. OnCalculate multiplies them
 * by the card's EffortPerDefence into the slot after the common ones. OnUse adds that effort to
 * the living target and plays the effect.
 */
using System;

namespace SelroVan.Actions
{
    public class EffortForDefenceAction : Action
    {
        public enum CardActionParam
        {
            EffortPerDefence
        }

        private enum EffortParam
        {
            Effort = MaxCommonParamsCount,

            MaxParam
        }

        public EffortForDefenceAction()
            : base()
        {

        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead())
                return;

            targetUnit.AddEffort(_parameters[(int)EffortParam.Effort]);

            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            int effortPointsPerDefence = GetParameter((int)CardActionParam.EffortPerDefence);

            int effortToAdd = 0;

            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit != null && !targetUnit.IsDead())
            {
                // Example: 3 defence points at 2 effort each stores 6. Defence is read at
                // calculation time and is not removed, and _power does not scale the result.
                effortToAdd = targetUnit.defencePoints * effortPointsPerDefence;
            }
            
            _parameters[(int)EffortParam.Effort] = effortToAdd;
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
