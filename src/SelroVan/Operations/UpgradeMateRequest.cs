using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  /// <summary>Levels a mate up (the client has already applied AccountUtils.LevelUpMate).</summary>
  public class UpgradeMateRequest : AbstractOperation
  {
    [Data(code = 0)]
    public AccountData.Mate mate;

    [Data(code = 1)]
    public int upgradeId;

    public UpgradeMateRequest() : base(OperationCodes.UpgradeMate)
    {
    }
  }
}
