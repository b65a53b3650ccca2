/*
 * Gives the unit on the target cell extra action points, computed as the card's first parameter
 * times the action's power and stored in slot 4 after the common ones; dead or missing units are
 * skipped.
 */
using SelroVan.GameData;
using SelroVan.GameEvents;

namespace SelroVan.Actions
{
    public class AddActionPointsAction : Action
    {
        public AddActionPointsAction()
        {
        }

        protected override void OnUse()
        {
            ServerUnit unit = _level.FindUnit(_target);
            if (unit == null || unit.IsDead())
            {
                return;
            }
            unit.AddActionPoints(_parameters[(int)AddActionPointsParam.ActionPoints]);
            PlayEffectOn(unit);
        }

        protected override void OnSetData()
        {
        }

        /// <summary>
        /// E.g. 2 points at power 3 stores 6.
        /// </summary>
        protected override void OnCalculate()
        {
            int actionPoints = GetParameter((int)CardActionParam.ActionPoints);
            _parameters[(int)AddActionPointsParam.ActionPoints] = actionPoints * _power;
        }

        protected override int GetMaxParameter()
        {
            return (int)AddActionPointsParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return (int)CardActionParam.ActionPoints;
        }

        private enum AddActionPointsParam
        {
            /// <summary>
            /// Starts at 4 to follow the four common slots.
            /// </summary>
            ActionPoints = 4,
            MaxParam
        }

        public enum CardActionParam
        {
            ActionPoints
        }
    }
}
