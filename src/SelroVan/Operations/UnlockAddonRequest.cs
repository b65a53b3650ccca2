/*
 * A local run grants a fixed reward: three card ids plus a cash array from OperationsCalculator,
 * the same as the promo code reward.
 */
using SelroVan.Utils;
using SelroVan.GameData;

namespace SelroVan.Operations
{
  public class UnlockAddonRequest : AbstractOperation
  {
    public UnlockAddonRequest() : base(OperationCodes.UnlockAddon)
    {
    }

    protected override void ExecuteImpl()
    {
      response = new UnlockAddonResponse()
      {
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
