/*
 * Adds defence to the unit on the target cell. At calculation time it picks a normal or an
 * alternative amount by strictly comparing the unit's hand size or health percent against a card
 * threshold.
 */
using SelroVan.GameData;
using SelroVan.GameEvents;

namespace SelroVan.Actions
{
    public class AddDefenceIfMoreLessParamAction : Action
    {
        private Operation _operation;
        private UnitParam _unitParam;

        /// <summary>
        /// The default constructor leaves the comparison at CardsNum and Less, the first members of
        /// each enum.
        /// </summary>
        public AddDefenceIfMoreLessParamAction()
        {
        }

        public AddDefenceIfMoreLessParamAction(UnitParam unitParam, Operation operation)
        {
            _unitParam = unitParam;
            _operation = operation;
        }

        protected override void OnUse()
        {
            ServerUnit unit = _level.FindUnit(_target);
            if (unit == null || unit.IsDead())
            {
                return;
            }
            
            int defence = _parameters[(int) ActionParam.DefencePoints];
            // The amount was fixed in OnCalculate, so changes to the unit after that point do not
            // affect it.
            unit.IncreaseDefence(defence, true);
            PlayEffectOn(unit);
        }

        protected override void OnSetData()
        {
        }

        /// <summary>
        /// Starts from DefencePoints and switches to AltDefencePoints when the comparison holds; a
        /// missing or dead unit keeps the normal amount. E.g. with HealthPercent, More and a
        /// threshold of 50, health 60 gets the alternative amount and exactly 50 does not.
        /// </summary>
        protected override void OnCalculate()
        {
            _parameters[(int) ActionParam.DefencePoints] = GetParameter((int) CardActionParam.DefencePoints);
            var unit = _level.FindUnit(_target);
            if (unit != null && !unit.IsDead())
            {
                var unitCalcParam = 0;
                var cardParameter = GetParameter((int) CardActionParam.Value);
                switch (_unitParam)
                {
                    case UnitParam.CardsNum:
                        unitCalcParam = unit.GetHand().Count;
                        break;
                    case UnitParam.HealthPercent:
                        unitCalcParam = unit.healthPercent;
                        break;
                }
                if ((_operation == Operation.Less && unitCalcParam < cardParameter) ||
                    (_operation == Operation.More && unitCalcParam > cardParameter))
                {
                    _parameters[(int) ActionParam.DefencePoints] = GetParameter((int) CardActionParam.AltDefencePoints);
                }
            }
        }

        protected override int GetMaxParameter()
        {
            return (int) ActionParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return (int) CardActionParam.DefencePoints;
        }

        private enum ActionParam
        {
            DefencePoints = 4,
            MaxParam
        }

        /// <summary>
        /// Card parameter indices: the threshold, the normal defence and the alternative defence.
        /// </summary>
        public enum CardActionParam
        {
            Value = 0,
            DefencePoints = 1,
            AltDefencePoints = 2
        }

        public enum Operation
        {
            Less,
            More
        }

        public enum UnitParam
        {
            CardsNum,
            HealthPercent
        }
    }
}
