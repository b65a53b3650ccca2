/*
 * Response giving the current turn timer in milliseconds alongside a client time value.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class PlayerReadyForTurnResponse : AbstractResponse
  {
    [Data(code = 0)]
    public long currentTimerValueMs;

    [Data(code = 1)]
    public long clientTime;

    public PlayerReadyForTurnResponse() : base(OperationCodes.PlayerReadyForTurn)
    {
    }
  }
}
