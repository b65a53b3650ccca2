/*
 * Response for paid operations; alreadyProcessed is optional and defaults to false.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class PaidOperationResponse : AbstractResponse
  {
    [Data(code = 0, isOptional = true)]
    public bool alreadyProcessed;

    public PaidOperationResponse(OperationCodes code) : base(code)
    {
    }
  }
}
