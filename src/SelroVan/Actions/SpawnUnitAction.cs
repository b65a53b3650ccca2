/*
 * Spawns a unit during calculation and announces it on use. OnCalculate faces the new unit along
 * the direction from the user's cell toward _target and spawns it for the user's team. It then
 * optionally gives it a death card with a modifier value, stores its id, and runs the level's
 * spawn checks. OnUse only sends the spawn event with that id.
 */
using System;

using SelroVan.GameData;
using SelroVan.GameEvents;

namespace SelroVan.Actions
{
    public class SpawnUnitAction : Action
    {
        public enum CardActionParam
        {
            UnitDataId,

            DeathCardId,
            ModifierVal
        }

        private enum SpawnParam
        {
            UnitId = MaxCommonParamsCount,
            MaxParam
        }

        public SpawnUnitAction()
            : base()
        {
            
        }

        protected override void OnUse()
        {
            int unitID = _parameters[(int)SpawnParam.UnitId];

            _level.SendGameEvent(new GameUnitSpawnEvent(unitID));
        }

        protected override void OnSetData()
        {
            
        }

        protected override void OnCalculate()
        {
            var direction = GameUtils.GetDirection(_user.GetCell(), _target);
            int unitToSpawn = GetParameter((int) CardActionParam.UnitDataId);

            // The unit is created here, in OnCalculate, not in OnUse.
            ServerUnit unit = _level.SpawnUnit(_user, unitToSpawn, _user.team, _target, direction, 1);

            int deathCardId = GetParameter((int)CardActionParam.DeathCardId);

            // A DeathCardId of 0 means the unit gets no death card.
            if (deathCardId != 0)
            {
                unit.SetDeathCard(CardsDB.Get(deathCardId), GetParameter((int) CardActionParam.ModifierVal));
            }

            _parameters[(int)SpawnParam.UnitId] = unit.id;

            _level.CheckAndApplySpawnUnit(_user, unit);
        }

        protected override int GetMaxParameter()
        {
            return (int)SpawnParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return -1;
        }
    }
}
