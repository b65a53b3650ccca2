/*
 * Request to finish one mate's rest, paid with an integer array; it adds no local execution.
 */
using SelroVan.Utils;
using SelroVan.GameData;

namespace SelroVan.Operations
{
  public class FinishMateRestRequest : AbstractOperation
  {
    [Data(code = 0)]
    public AccountData.PlayerUnits mate;

    [Data(code = 1)]
    public int[] userPrice;

    public FinishMateRestRequest() : base(OperationCodes.FinishMateRest)
    {
    }
  }
}
