/*
 * A response that carries only the GetCoolDown operation code.
 */
namespace SelroVan.Operations
{
  public class GetCoolDownResponse : AbstractResponse
  {
    public GetCoolDownResponse() : base(OperationCodes.GetCoolDown)
    {
    }
  }
}
