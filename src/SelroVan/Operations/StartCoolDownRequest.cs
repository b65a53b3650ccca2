/*
 * Request to start the cool-down named by key; it adds no local execution.
 */
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class StartCoolDownRequest : AbstractOperation
  {
    [Data(code = 0)]
    public string key;

    public StartCoolDownRequest() : base(OperationCodes.StartCoolDown)
    {
    }
  }
}
