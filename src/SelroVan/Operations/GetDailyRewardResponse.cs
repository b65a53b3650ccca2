/*
 * The response to a daily reward request, which carries the id of the reward row the server drew.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class GetDailyRewardResponse : AbstractResponse
  {
    /// <summary>The daily_rewards row drawn.</summary>
    [Data(code = 0)]
    public int rewardId;

    public GetDailyRewardResponse() : base(OperationCodes.GetDailyReward)
    {
    }
  }
}
