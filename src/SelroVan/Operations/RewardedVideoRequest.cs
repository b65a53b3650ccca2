/*
 * Rewarded video request: it asks for the state or reports one watched video, with no local
 * execution.
 */
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class RewardedVideoRequest : AbstractOperation
  {
    public enum Action
    {
      GetState,
      NotifyOneVideoWatched
    }

    [Data(code = 0)]
    public Action action;

    public RewardedVideoRequest() : base(OperationCodes.RewardedVideo)
    {
    }
  }
}
