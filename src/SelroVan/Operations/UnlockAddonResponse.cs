/*
 * Addon unlock response with an optional CashAndCardsReward, null unless set.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class UnlockAddonResponse : AbstractResponse
  {
    [Data(code = 0, isOptional = true)]
    public GameUtils.CashAndCardsReward reward;

    public UnlockAddonResponse() : base(OperationCodes.UnlockAddon)
    {
    }
  }
}
