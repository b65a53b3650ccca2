using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class CraftCardResponse : AbstractResponse
  {
    /// <summary>The crafted card, or 0 when the craft failed.</summary>
    [Data(code = 0)]
    public int cardId;

    public CraftCardResponse() : base(OperationCodes.CraftCards)
    {
    }

    public CraftCardResponse(int cardId) : this()
    {
      this.cardId = cardId;
    }
  }
}
