/*
 * Request to unlock one armor type; it adds no local execution.
 */
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class UnlockArmorRequest : AbstractOperation
  {
    [Data(code = 0)]
    public AccountData.ArmorType armorType;

    public UnlockArmorRequest() : base(OperationCodes.UnlockArmor)
    {
    }
  }
}
