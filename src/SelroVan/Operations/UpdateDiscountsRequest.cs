using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class UpdateDiscountsRequest : AbstractOperation
  {
    [Data(code = 0)]
    public Store clientStore;

    public UpdateDiscountsRequest() : base(OperationCodes.UpdateDiscounts)
    {
    }

    /// <summary>The offline game runs no sales: the answer carries no discounts.</summary>
    protected override void ExecuteImpl()
    {
      response = new UpdateDiscountsResponse();
    }
  }
}
