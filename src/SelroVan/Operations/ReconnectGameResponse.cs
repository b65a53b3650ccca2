/*
 * Reconnect data: saved game bytes, the PvP flag, the turn index and the remaining time.
 */
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class ReconnectGameResponse : AbstractResponse
  {
    [Data(code = 0)]
    public byte[] savedGame;

    [Data(code = 1)]
    public bool isPvp;

    [Data(code = 2)]
    public int turnIndex;

    [Data(code = 3)]
    public int timeRemaining;

    public ReconnectGameResponse() : base(OperationCodes.ReconnectGame)
    {
    }
  }
}
