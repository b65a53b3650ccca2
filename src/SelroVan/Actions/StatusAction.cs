/*
 * Puts a status on a living, movable target when used. The status takes its card, power and
 * duration straight from the card parameters and records the user's id and team. Its type is
 * UnitStartTurn unless the action type is StatusUnitUseCard, which gives UnitUseCard. Nothing is
 * calculated or stored in slots.
 */
using System;

using SelroVan.GameData;
using SelroVan.Statuses;

namespace SelroVan.Actions
{
    public class StatusAction : Action
    {
        public enum CardActionParam
        {
            CardId,
            Power,
            Duration
        }

        public StatusAction()
            : base()
        {

        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead() || !targetUnit.IsMovable())
                return;

            Status status = new Status();

            Status.Type statusType = Status.Type.UnitStartTurn;

            if (actionType == CardData.ActionType.StatusUnitUseCard)
            {
                statusType = Status.Type.UnitUseCard;
            }

            // Power and duration come from the card as they are; _power does not scale them here.
            status.SetData(statusType, CardsDB.Get(GetParameter((int)CardActionParam.CardId)), GetParameter((int)CardActionParam.Power), GetParameter((int)CardActionParam.Duration));

            status.userId = _user.id;
            status.userTeam = _user.team;

            targetUnit.AddStatus(status);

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
