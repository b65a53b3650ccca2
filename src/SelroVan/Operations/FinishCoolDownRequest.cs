/*
 * Request to finish the cool-down named by key at the given price; it adds no local execution.
 */
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class FinishCoolDownRequest : AbstractOperation
  {
    [Data(code = 0)]
    public string key;

    [Data(code = 1)]
    public int price;

    public FinishCoolDownRequest() : base(OperationCodes.FinishCoolDown)
    {
    }
  }
}
