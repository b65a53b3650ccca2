using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  /// <summary>Unlocks an upgrade slot (the client has already applied AccountUtils.UnlockUpgradeSlot).</summary>
  public class UnlockUpgradeSlotRequest : AbstractOperation
  {
    [Data(code = 0)]
    public int slotIndex;

    [Data(code = 1)]
    public UpgradeData.TargetType targetType;

    [Data(code = 2)]
    public int upgradeId;

    public UnlockUpgradeSlotRequest() : base(OperationCodes.UnlockUpgradeSlot)
    {
    }
  }
}
