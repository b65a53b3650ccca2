/*
 * Strips defence points from a living target and heals it for each point actually removed.
 * OnCalculate stores the requested point count and the resulting health in the slots after the
 * common ones. OnUse removes the defence first and then heals with those values.
 */
using System;

namespace SelroVan.Actions
{
    public class DecreaseDefenceReceiveHealthAction : Action
    {
        public enum CardActionParam
        {
            DefencePoints,

            HealthPerDefence
        }

        private enum DefenceParam
        {
            DefencePoints = MaxCommonParamsCount,
            Health,

            MaxParam
        }

        public DecreaseDefenceReceiveHealthAction()
            : base()
        {
           
        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead())
                return;

            targetUnit.DecreaseDefence(_parameters[(int)DefenceParam.DefencePoints], true);
            targetUnit.Heal(_parameters[(int)DefenceParam.Health], _user, _card, false);

            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            int defencePointsToRemove = GetParameter((int)CardActionParam.DefencePoints);
            // The full requested count is kept for OnUse even when the target has fewer points.
            _parameters[(int)DefenceParam.DefencePoints] = defencePointsToRemove;

            int health = 0;

            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit != null && !targetUnit.IsDead())
            {
                // Healing counts only the points the target has: asking for 3 against 2 defence
                // with 4 health per point heals 2 * 4 = 8. A missing or dead target heals 0.
                int actualDefence = targetUnit.defencePoints >= defencePointsToRemove ? defencePointsToRemove : targetUnit.defencePoints;

                health = actualDefence * GetParameter((int)CardActionParam.HealthPerDefence);
            }

            _parameters[(int)DefenceParam.Health] = health;
        }

        protected override int GetMaxParameter()
        {
            return (int)DefenceParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            // Index 1 is HealthPerDefence in CardActionParam.
            return 1;
        }
    }
}
