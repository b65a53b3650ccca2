/*
 * Changes a card's working accuracy or one of its first three action parameters. It can add,
 * subtract, add or subtract a percent of the starting value, or replace the value. All of the work
 * happens in OnCalculate on the CardActionMutableData held in _cardMutableData, and OnUse does
 * nothing. CreateParameters builds the three-value card parameter array this action reads.
 */
using SelroVan.Actions;

namespace SelroVan.Actions
{
    public class ModifyParamAction : Action
    {
        public enum CardActionParam
        {
            Param,
            Modifier,
            Val
        }

        /// <summary>
        /// Param1 to Param3 map to indices 0 to 2 of the mutable parameters array.
        /// </summary>
        public enum ParamName
        {
            Accuracy,
            Param1,
            Param2,
            Param3,
        }

        public enum ModifierType
        {
            Add,
            Sub,
            AddPercent,
            SubPercent,
            Replace
        }

        public ModifyParamAction()
            : base()
        {
            
        }

        protected override void OnUse()
        {
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            // Without mutable card data there is nothing to change.
            if (_cardMutableData == null)
                return;

            ParamName paramName = (ParamName) GetParameter((int) CardActionParam.Param);
            
            switch (paramName)
            {
                case ParamName.Accuracy:
                    _cardMutableData.accuracy = ModifyValue(_cardMutableData.accuracy, ref _cardMutableData.initialAccuracy);

                    // Accuracy is kept at zero or above; parameters get no such bound.
                    _cardMutableData.accuracy = GameUtils.Clamp(_cardMutableData.accuracy, 0, int.MaxValue);
                    break;

                case ParamName.Param1:
                case ParamName.Param2:
                case ParamName.Param3:
                    
                    // Param1 is 1, so the index is 0; Param3 needs the mutable arrays to hold at
                    // least three values.
                    int index = (int) paramName - 1;

                    _cardMutableData.parameters[index] = ModifyValue(_cardMutableData.parameters[index], ref _cardMutableData.initialParameters[index]); 
                    break;
            }
        }

        protected override int GetMaxParameter()
        {
            return MaxCommonParamsCount;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return -1;
        }

        private int ModifyValue(int val, ref int initialVal)
        {
            float newVal = val;

            // Val is scaled by _power before any modifier applies.
            float modValue = (float)GetParameter((int)CardActionParam.Val) * (float)_power;

            switch ((ModifierType)GetParameter((int)CardActionParam.Modifier))
            {
                case ModifierType.Add:
                    newVal = newVal + modValue;
                    break;
                case ModifierType.Sub:
                    newVal = newVal - modValue;
                    break;
                case ModifierType.AddPercent:
                    // Percent changes use the initial value, so repeated +10% on an initial 50
                    // adds 5 each time: 50, 55, 60.
                    newVal = newVal + initialVal * (modValue / 100.0f);
                    break;
                case ModifierType.SubPercent:
                    newVal = newVal - initialVal * (modValue / 100.0f);
                    break;
                case ModifierType.Replace:
                    newVal = modValue;
                    // Replace also resets the initial value, so later percent changes are measured
                    // from the new value.
                    initialVal = (int) newVal;
                    break;
            }

            // The float result is truncated toward zero, so 55.9 becomes 55.
            return (int)newVal;
        }

        public static int[] CreateParameters(ParamName param, ModifierType modifier, int val)
        {
            // The length is Val + 1, enough for the three card parameters in CardActionParam
            // order.
            int[] parameters = new int[(int)CardActionParam.Val + 1];

            parameters[(int) CardActionParam.Param] = (int) param;
            parameters[(int) CardActionParam.Modifier] = (int) modifier;
            parameters[(int) CardActionParam.Val] = val;

            return parameters;
        }
    }
}
