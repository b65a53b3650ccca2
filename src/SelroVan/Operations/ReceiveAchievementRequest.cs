/*
 * Request reporting a new value for the achievement named by strId; it adds no local execution.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class ReceiveAchievementRequest : AbstractOperation
  {
    [Data(code = 0)]
    public string strId;

    [Data(code = 1)]
    public int newValue;

    public ReceiveAchievementRequest() : base(OperationCodes.ReceiveAchievement)
    {
    }
  }
}
