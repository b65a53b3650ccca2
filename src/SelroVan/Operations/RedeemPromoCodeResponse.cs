/*
 * Promo outcome; reward and redeemError are optional, and redeemError defaults to None.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class RedeemPromoCodeResponse : AbstractResponse
  {
    public enum RedeemError { None, CodeIsInvalid, CodeAlreadyUsed }

    [Data(code = 0)]
    public bool isValid;

    [Data(code = 1, isOptional = true)]
    public GameUtils.CashAndCardsReward reward;

    [Data(code = 2, isOptional = true)]
    public RedeemError redeemError;

    public RedeemPromoCodeResponse() : base(OperationCodes.RedeemPromoCode)
    {
    }
  }
}
