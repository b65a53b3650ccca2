using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class ResetAccountProgressRequest : AbstractOperation
  {
    public ResetAccountProgressRequest() : base(OperationCodes.ResetAccountProgress)
    {
    }

    protected override void ExecuteImpl()
    {
      response = new ResetAccountProgressResponse(true);
    }
  }
}
