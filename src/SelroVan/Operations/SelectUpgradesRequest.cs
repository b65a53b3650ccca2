/*
 * Request naming the upgrade ids to select; it adds no local execution.
 */
using SelroVan.Utils;
using SelroVan.GameData;

namespace SelroVan.Operations
{
  public class SelectUpgradesRequest : AbstractOperation
  {
    [Data(code = 0)]
    public int[] upgradesIds;

    public SelectUpgradesRequest() : base(OperationCodes.SelectUpgrades)
    {
    }
  }
}
