/*
 * Destroys the equipment of a living target found at _target and plays the effect. It needs no
 * parameters of its own, so its array holds only the common slots and nothing is calculated
 * beforehand.
 */
using System;

namespace SelroVan.Actions
{
    public class DestroyEquipmentAction : Action
    {
        public DestroyEquipmentAction()
            : base()
        {

        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead())
                return;

            targetUnit.DestroyEquipment();

            PlayEffectOn(targetUnit);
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
