/*
 * Kills every living pet on one side, judged against the user's team. A Team value of 0 picks the
 * user's own team, and any other value picks all other teams. OnCalculate copies Team into its
 * slot; OnUse scans every level unit and plays the effect on each matching pet before killing it.
 */
using System;

namespace SelroVan.Actions
{
    public class KillPetsAction : Action
    {
        public enum CardActionParam
        {
            Team
        }

        private enum KillPetsParam
        {
            Team = MaxCommonParamsCount,
            MaxParam
        }

        public KillPetsAction()
            : base()
        {

        }

        protected override void OnUse()
        {
            bool killOwnTeam = _parameters[(int)KillPetsParam.Team] == 0;

            foreach (ServerUnit targetUnit in _level.units)
            {
                // Null, dead and non-pet units are skipped; _target is not used at all.
                if (targetUnit == null || targetUnit.IsDead() || targetUnit.GetUnitType() != ServerUnit.UnitType.Pet)
                    continue;

                if ((killOwnTeam && targetUnit.team == _user.team) || (!killOwnTeam && targetUnit.team != _user.team))
                {
                    PlayEffectOn(targetUnit);

                    targetUnit.Kill(null);
                }
            }
        }

        protected override void OnCalculate()
        {
            int team = GetParameter((int)CardActionParam.Team);
            
            _parameters[(int)KillPetsParam.Team] = team;
        }

        protected override void OnSetData()
        {
            
        }

        protected override int GetMaxParameter()
        {
            return (int)KillPetsParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return -1;
        }
    }
}
