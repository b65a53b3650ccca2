using System.Linq;

namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "rewards" table: one item of the reward rewardId. Cash items may give a random
    /// amount from value to valueMax; items with a probability weight are drawn, one per reward
    /// (see RewardManager). valueMax and probabilityWeight hold a RewardValueState when not a number:
    /// Undefined (no range, no draw) or Precalculated (already resolved).
    /// </summary>
    [SendableClass]
    public partial class RewardItemData : AbstractData
    {
        [Data(code = 1, name = "reward_id")] public int rewardId;
        [Data(code = 2, name = "type")] public RewardType type;
        [Data(code = 3, name = "value")] public int value;
        [Data(code = 4, name = "value_max", isOptional = true)] public int valueMax = (int) RewardValueState.Undefined;
        [Data(code = 5, name = "probability_weight", isOptional = true)] public int probabilityWeight = (int) RewardValueState.Undefined;
        [Data(code = 6, name = "quest_id", isOptional = true)] public string questId = "";

        public RewardItemData Clone()
        {
            return (RewardItemData) MemberwiseClone();
        }

        public bool IsCard()
        {
            return type == RewardType.RandomCard || type == RewardType.SpecificCard;
        }

        public bool IsCredits()
        {
            return type == RewardType.Credits;
        }

        public bool IsParts()
        {
            return type == RewardType.Parts;
        }

        public bool IsReviveRunes()
        {
            return type == RewardType.ReviveRunes;
        }

        public bool IsCraftRunes()
        {
            return type == RewardType.CraftRunes;
        }

        public bool IsBoosters()
        {
            return type == RewardType.Boosters;
        }

        public bool IsCash()
        {
            return GetCashIndex() >= 0;
        }

        public bool IsCashFromRange()
        {
            return IsCash() && valueMax >= (int) RewardValueState.Defined;
        }

        public bool IsHaveProbabity()
        {
            return probabilityWeight != (int) RewardValueState.Undefined;
        }

        public bool IsPrecalculatedRandom()
        {
            return probabilityWeight == (int) RewardValueState.Precalculated;
        }

        public int GetProbabilityWeight()
        {
            return probabilityWeight;
        }

        /// <summary>
        /// Index in the account's cash array: credits, parts, revive runes, craft runes, boosters;
        /// -1 for an item that is not cash.
        /// </summary>
        public int GetCashIndex()
        {
            switch (type)
            {
                case RewardType.Credits: return 0;
                case RewardType.Parts: return 1;
                case RewardType.ReviveRunes: return 2;
                case RewardType.CraftRunes: return 3;
                case RewardType.Boosters: return 4;
                default: return -1;
            }
        }
    }

    public class RewardsDB : AbstractDB<RewardsDB, RewardItemData>
    {
        public override string GetTableName()
        {
            return "rewards";
        }

        /// <summary>
        /// The items of a reward; logs an unknown reward and returns no items.
        /// </summary>
        public static RewardItemData[] GetRewards(int rewardId)
        {
            RewardItemData[] items = TryGetRewards(rewardId);
            if (items.Length == 0)
                Log.Error("Requested reward not found: " + rewardId);
            return items;
        }

        public static RewardItemData[] TryGetRewards(int rewardId)
        {
            return Iterator().Where(r => r.rewardId == rewardId).ToArray();
        }
    }
}
