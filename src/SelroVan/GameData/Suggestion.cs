using System.Linq;

namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "suggestions" table: a special offer, named by strId (its texts are strId + "_title"
    /// and strId + "_message"), sold as an in-app product with a discount in percent.
    /// </summary>
    public class Suggestion : AbstractData
    {
        [Data(code = 1, name = "str_id")] public string strId;
        [Data(code = 2, name = "product")] public InappData.Product product;
        [Data(code = 3, name = "discount")] public int discount;
        [Data(code = 4, name = "reward_id")] public int rewardId;

        public InappData.Product GetProduct()
        {
            return product;
        }
    }

    /// <summary>
    /// An offer made to the account, as the server sends it.
    /// </summary>
    [SendableClass]
    public class SuggestionState
    {
        [Data(code = 0)] public string strId;
        [Data(code = 1)] public int expirationTimeSec;
        [Data(code = 2)] public int impressDelaySec;
        [Data(code = 3)] public int rewardId;
        [Data(code = 4, isOptional = true)] public bool canShowImmediately;
    }

    public class SuggestionsDB : AbstractDB<SuggestionsDB, Suggestion>
    {
        public override string GetTableName()
        {
            return "suggestions";
        }

        public static Suggestion TryGetByStrId(string strId)
        {
            return Iterator().FirstOrDefault(s => s.strId == strId);
        }

        /// <summary>
        /// No items for a null suggestion.
        /// </summary>
        public static RewardItemData[] TryGetRewards(Suggestion suggestion)
        {
            return suggestion == null ? new RewardItemData[0] : RewardsDB.TryGetRewards(suggestion.rewardId);
        }
    }
}
