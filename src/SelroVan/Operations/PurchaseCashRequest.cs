/*
 * Purchase of a cash product, carrying the paid fields of its base class.
 */
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class PurchaseCashRequest : AbstractPaidOperation
  {
    [Data(code = 0)]
    public InappData.Product selectedProduct;

    public PurchaseCashRequest() : base(OperationCodes.PurchaseCash)
    {
    }

    /// <summary>
    /// Returns the productId stored in the InappsDB entry for the given product.
    /// </summary>
    public string GetPurchaseStoreId(InappData.Product product)
    {
      InappData inappData = InappsDB.Get(product);
      string appStoreId = inappData.productId;
      return appStoreId;
    }
  }
}
