/*
 * Reports that a reward was collected. OnCalculate copies the card's RewardId into the slot after
 * the common ones. When a unit stands at _target, OnUse sends a RewardCollected event with that id
 * and -1, then plays the effect on that unit.
 */
using System;

using SelroVan.GameEvents;

namespace SelroVan.Actions
{
    public class RewardAction : Action
    {
        public enum RewardActionParam
        {
            RewardId
        }

        private enum RewardParam
        {
            Reward = MaxCommonParamsCount,
            MaxParam
        }

        public RewardAction()
            : base()
        {
            
        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            // The target may be dead; only a missing unit stops the reward.
            if (targetUnit == null)
                return;

            int rewardId = _parameters[(int)RewardParam.Reward];

            _level.SendGameEvent(new GameRewardEvent(GameEventType.RewardCollected, rewardId, -1));

            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            int rewardId = GetParameter((int)RewardActionParam.RewardId);

            _parameters[(int)RewardParam.Reward] = rewardId;
        }

        protected override int GetMaxParameter()
        {
            return (int)RewardParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return -1;
        }
    }
}
