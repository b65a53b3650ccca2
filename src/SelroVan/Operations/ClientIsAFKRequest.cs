/*
 * AFK notice; its local run only replaces the base response with a ClientIsAFKResponse.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class ClientIsAFKRequest : AbstractOperation
  {
    public ClientIsAFKRequest() : base(OperationCodes.ClientIsAFK)
    {
    }

    protected override void ExecuteImpl()
    {
      response = new ClientIsAFKResponse();
    }
  }
}
