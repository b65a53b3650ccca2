using SelroVan.Utils;

namespace SelroVan.Operations
{
  /// <summary>The game server's answer to an authorization: whether today's daily reward is waiting.</summary>
  public class AuthorizationResponse : AbstractResponse
  {
    [Data(code = 0, isOptional = true)]
    public bool isDailyRewardAvailable;

    public AuthorizationResponse() : base(OperationCodes.Authorize)
    {
    }
  }
}
