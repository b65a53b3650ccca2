using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class AbortMatchMakingResponse : AbstractResponse
  {
    /// <summary>False when the match was already made and the search could not be stopped.</summary>
    [Data(code = 0)]
    public bool isAborted;

    public AbortMatchMakingResponse() : base(OperationCodes.AbortMatchMaking)
    {
    }
  }
}
