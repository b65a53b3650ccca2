/*
 * Request for cool-down state; it has no fields and no local execution.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
    public class GetCoolDownRequest : AbstractOperation
  {
    public GetCoolDownRequest() : base(OperationCodes.GetCoolDown)
    {
    }
  }
}
