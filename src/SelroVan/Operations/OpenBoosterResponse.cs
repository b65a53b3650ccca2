/*
 * Response holding the opened card ids; the parameterless constructor leaves cardIds null.
 */
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class OpenBoosterResponse : AbstractResponse
  {
    [Data(code = 0)]
    public int[] cardIds;

    public OpenBoosterResponse(int[] cardIds)
        : base(OperationCodes.OpenBooster)
    {
      this.cardIds = cardIds;
    }

    public OpenBoosterResponse()
        : base(OperationCodes.OpenBooster)
    {
    }
  }
}
