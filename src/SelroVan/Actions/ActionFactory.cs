/*
 * Turns a card action type into a new Action subclass instance and stamps the type on it. Several
 * types share one class and differ only by constructor arguments. Four defence types combine hand
 * size or health percent with less or more, and four draw types combine health percent or effort
 * with less or more. Jump is matched but produces no action, and an unlisted type raises an
 * exception. A caller therefore gets an action, null for Jump, or an exception.
 */
using System;
using SelroVan.GameData;

namespace SelroVan.Actions
{
    public class ActionFactory
    {
        public ActionFactory()
        {
        }

        /// <summary>
        /// Each call builds a new instance, so no action object is shared between uses.
        /// </summary>
        public static Action Create(CardData.ActionType type, LevelData level)
        {
            Action action = null;

            switch (type)
            {
                case CardData.ActionType.None:
                    {
                        action = new NoneAction();
                        break;
                    }
                case CardData.ActionType.Damage:
                    {
                        action = new DamageAction();
                        break;
                    }
                case CardData.ActionType.Effort:
                    {
                        action = new EffortAction();
                        break;
                    }
                // Jump leaves the action null, and Create returns null for it.
                case CardData.ActionType.Jump:
                    {
                        break;
                    }
                case CardData.ActionType.Heal:
                    {
                        action = new HealAction();
                        break;
                    }
                case CardData.ActionType.ModifyParam:
                    {
                        action = new ModifyParamAction();
                        break;
                    }
                case CardData.ActionType.DropCardsFromHand:
                    {
                        action = new DropCardsFromHand();
                        break;
                    }
                case CardData.ActionType.DrawCards:
                    {
                        action = new DrawCardsAction();
                        break;
                    }
                case CardData.ActionType.DestroyEquipment:
                    {
                        action = new DestroyEquipmentAction();
                        break;
                    }
                // Both status timings share StatusAction and are told apart only by the actionType
                // stamped below.
                case CardData.ActionType.StatusUnitStartTurn:
                case CardData.ActionType.StatusUnitUseCard:
                    {
                        action = new StatusAction();
                        break;
                    }
                case CardData.ActionType.SpawnUnit:
                    {
                        action = new SpawnUnitAction();
                        break;
                    }
                case CardData.ActionType.ChanceDamage:
                    {
                        action = new ChanceDamageAction();
                        break;
                    }
                case CardData.ActionType.ChangeRage:
                    {
                        action = new ChangeRageAction();
                        break;
                    }
                case CardData.ActionType.AddActionPoints:
                    {
                        action = new AddActionPointsAction();
                        break;
                    }
                case CardData.ActionType.Defence:
                    {
                        action = new DefenceAction();
                        break;
                    }
                case CardData.ActionType.AddHealthForEffort:
                    {
                        action = new AddHealthForEffortAction();
                        break;
                    }
                case CardData.ActionType.EffortForDefence:
                    {
                        action = new EffortForDefenceAction();
                        break;
                    }
                case CardData.ActionType.DecreaseDefenceReceiveHealth:
                    {
                        action = new DecreaseDefenceReceiveHealthAction();
                        break;
                    }
                // These comparisons are strict, e.g. AddDefenceIfLessCards with a threshold of 3
                // switches to the alternative defence only when the hand holds fewer than 3 cards.
                case CardData.ActionType.AddDefenceIfLessCards:
                    {
                        action = new AddDefenceIfMoreLessParamAction(AddDefenceIfMoreLessParamAction.UnitParam.CardsNum, AddDefenceIfMoreLessParamAction.Operation.Less);
                        break;
                    }
                case CardData.ActionType.AddDefenceIfMoreCards:
                    {
                        action = new AddDefenceIfMoreLessParamAction(AddDefenceIfMoreLessParamAction.UnitParam.CardsNum, AddDefenceIfMoreLessParamAction.Operation.More);
                        break;
                    }
                case CardData.ActionType.AddDefenceIfLessHealthPercent:
                    {
                        action = new AddDefenceIfMoreLessParamAction(AddDefenceIfMoreLessParamAction.UnitParam.HealthPercent, AddDefenceIfMoreLessParamAction.Operation.Less);
                        break;
                    }
                case CardData.ActionType.AddDefenceIfMoreHealthPercent:
                    {
                        action = new AddDefenceIfMoreLessParamAction(AddDefenceIfMoreLessParamAction.UnitParam.HealthPercent, AddDefenceIfMoreLessParamAction.Operation.More);
                        break;
                    }
                // The conditional draw types reuse DrawCardsAction with a unit parameter and a
                // comparison; plain DrawCards uses its default constructor.
                case CardData.ActionType.DrawCardsIfLessHealthPercent:
                    {
                        action = new DrawCardsAction(DrawCardsAction.UnitParam.HealthPercent, DrawCardsAction.Operation.Less);
                        break;
                    }
                case CardData.ActionType.DrawCardsIfMoreHealthPercent:
                    {
                        action = new DrawCardsAction(DrawCardsAction.UnitParam.HealthPercent, DrawCardsAction.Operation.More);
                        break;
                    }
                case CardData.ActionType.DrawCardsIfLessEffort:
                    {
                        action = new DrawCardsAction(DrawCardsAction.UnitParam.Effort, DrawCardsAction.Operation.Less);
                        break;
                    }
                case CardData.ActionType.DrawCardsIfMoreEffort:
                    {
                        action = new DrawCardsAction(DrawCardsAction.UnitParam.Effort, DrawCardsAction.Operation.More);
                        break;
                    }
                case CardData.ActionType.Reward:
                    {
                        action = new RewardAction();
                        break;
                    }
                case CardData.ActionType.KillPets:
                    {
                        action = new KillPetsAction();
                        break;
                    }
                // Throws for any type not listed above, naming the type in the message.
                default:
                    throw new Exception("Unhandled action type: " + type);
            }
            // Stamping the type is what IsChangeMutableData, and through it NeedSend and
            // SetCardActionMutableData, rely on when they test for ModifyParam.
            if (action != null)
            {
                action.actionType = type;
            }
            return action;
        }
    }
}
