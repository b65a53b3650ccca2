/*
 * Rewarded video state: the videos left, the cool-down in seconds and an optional cash array.
 */
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class RewardedVideoResponse : AbstractResponse
  {
    [Data(code = 0)]
    public int videosAvailableToWatch;

    [Data(code = 1)]
    public int coolDownSeconds;

    [Data(code = 2, isOptional = true)]
    public int[] cash;

    public RewardedVideoResponse() : base(OperationCodes.RewardedVideo)
    {
    }

    /// <summary>
    /// cash defaults to null, so callers that grant nothing can omit it.
    /// </summary>
    public RewardedVideoResponse(int videosAvailableToWatch, int coolDownSeconds, int[] cash = null) : base(OperationCodes.RewardedVideo)
    {
      this.videosAvailableToWatch = videosAvailableToWatch;
      this.coolDownSeconds = coolDownSeconds;
      this.cash = cash;
    }
  }
}
