/*
 * Heals the unit on the target cell by its effort times the card's health-per-effort parameter.
 */
using SelroVan.GameData;
using SelroVan.GameEvents;

namespace SelroVan.Actions
{
    public class AddHealthForEffortAction : Action
    {
        public AddHealthForEffortAction()
        {
        }

        protected override void OnUse()
        {
            ServerUnit unit = _level.FindUnit(_target);
            if (unit == null || unit.IsDead())
            {
                return;
            }
            // A zero amount still reaches Heal; only a missing or dead unit is skipped.
            unit.Heal(_parameters[(int)ActionParam.Health], _user, _card, false);
            PlayEffectOn(unit);
        }

        protected override void OnSetData()
        {
        }

        /// <summary>
        /// Effort is read at calculation time and power is not applied; a missing or dead unit
        /// gives 0. E.g. effort 4 at 3 per effort heals 12.
        /// </summary>
        protected override void OnCalculate()
        {
            var healthPerEffort = GetParameter((int) CardActionParam.HealthPerEffort);
            var addedHealth = 0;

            var unit = _level.FindUnit(_target);

            if (unit != null && !unit.IsDead())
                addedHealth = unit.GetEffort()*healthPerEffort;

            _parameters[(int) ActionParam.Health] = addedHealth;
        }

        protected override int GetMaxParameter()
        {
            return (int)ActionParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return (int)CardActionParam.HealthPerEffort;
        }

        private enum ActionParam
        {
            Health = 4,
            MaxParam
        }

        public enum CardActionParam
        {
            HealthPerEffort = 0
        }
    }
}
