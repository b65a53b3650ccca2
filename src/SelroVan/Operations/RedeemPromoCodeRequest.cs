/*
 * A local run accepts any promo type and code, answering valid with three fixed card ids and a
 * cash array built by OperationsCalculator.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class RedeemPromoCodeRequest : AbstractOperation
  {
    /// <summary>
    /// Values are serialized, so PromoCode is 0 and also the default when promoType is absent.
    /// </summary>
    public enum PromoType
    {
      PromoCode,
      Facebook,
      Twitter
    }

    [Data(code = 0, isOptional = true)]
    public PromoType promoType;

    [Data(code = 1, isOptional = true)]
    public string promoCode;

    public RedeemPromoCodeRequest() : base(OperationCodes.RedeemPromoCode)
    {
    }

    protected override void ExecuteImpl()
    {
      response = new RedeemPromoCodeResponse()
      {
        isValid = true,
        reward = new GameUtils.CashAndCardsReward()
        {
          cards = new[]
          {
            5600, 5610, 5620
          },
          cash = OperationsCalculator.CreateCashArray(500, 100, 2, 1, 0)
        }
      };
    }
  }
}
