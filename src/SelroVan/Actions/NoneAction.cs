/*
 * An action that does nothing when calculated or used. It has no slots beyond the common ones and
 * returns -1 as its status-power index, as other parameterless actions do.
 */
using System;

namespace SelroVan.Actions
{
    public class NoneAction : Action
    {
        public NoneAction()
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

        }

        protected override int GetMaxParameter()
        {
            return MaxCommonParamsCount;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return -1;
        }
    }
}
