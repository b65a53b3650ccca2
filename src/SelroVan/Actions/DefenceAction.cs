/*
 * Raises, lowers or wipes out a target's defence points. OnCalculate stores the card's
 * DefencePoints times _power in the slot after the common ones, or for Destroy the target's whole
 * current defence. OnUse reads the operation and the buff-check flag from the card parameters and
 * applies the stored count.
 */
using SelroVan.Actions;

namespace SelroVan.Actions
{
    public class DefenceAction : Action
    {
        public enum CardActionParam
        {
            Operation,
            DefencePoints,
            DontCheckBuffs
        }

        public enum OperationType
        {
            Increase,
            Decrease,
            Destroy
        }

        private enum DefenceParam
        {
            DefencePoints = MaxCommonParamsCount,

            MaxParam
        }

        public DefenceAction()
            : base()
        {
            
        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead())
                return;

            // A DontCheckBuffs value of zero means buffs are checked; any nonzero value skips
            // them.
            bool checkBuffs = GetParameter((int)CardActionParam.DontCheckBuffs) == 0;

            int defencePoints = _parameters[(int)DefenceParam.DefencePoints];

            // Operation is read from the card, not from _parameters. An unlisted value changes
            // nothing, but the effect still plays.
            switch ((OperationType)GetParameter((int) CardActionParam.Operation))
            {
                case OperationType.Increase:
                    targetUnit.IncreaseDefence(defencePoints, checkBuffs);
                    break;
                case OperationType.Decrease:
                    targetUnit.DecreaseDefence(defencePoints, checkBuffs);
                    break;
                // Destroy uses the same decrease call; what differs is the count, which
                // OnCalculate sets to all of the target's points.
                case OperationType.Destroy:
                    targetUnit.DecreaseDefence(defencePoints, checkBuffs);
                    break;
            }

            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {
            
        }

        protected override void OnCalculate()
        {
            // Example: DefencePoints 2 with _power 3 stores 6.
            _parameters[(int) DefenceParam.DefencePoints] = GetParameter((int) CardActionParam.DefencePoints)*_power;

            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit != null)
            {
                // With no target found, the scaled count stays in place even for Destroy.
                if (GetParameter((int) CardActionParam.Operation) == (int) OperationType.Destroy)
                {
                    _parameters[(int)DefenceParam.DefencePoints] = targetUnit.defencePoints;
                }
            }
        }

        protected override int GetMaxParameter()
        {
            return (int)DefenceParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            // Index 1 is DefencePoints in CardActionParam.
            return 1;
        }
    }
}
