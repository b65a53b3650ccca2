using SelroVan.Utils;

namespace SelroVan.Operations
{
  /// <summary>Evolves 2 * count copies of the card (the client has already applied AccountUtils.UpgradeCard2).</summary>
  public class UpgradeCardsRequest : AbstractOperation
  {
    [Data(code = 0)]
    public int cardId;

    [Data(code = 1)]
    public int count;

    public UpgradeCardsRequest() : base(OperationCodes.UpgradeCards)
    {
    }
  }
}
