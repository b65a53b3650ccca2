/*
 * Ad response; the parameterless constructor leaves show false and the period 0, and the other
 * sets both from its arguments.
 */
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class ReceiveADVResponse : AbstractResponse
  {
    [Data(code = 0)]
    public bool show;

    [Data(code = 1)]
    public int minADVPeriodSeconds;

    public ReceiveADVResponse() : base(OperationCodes.ReceiveADV)
    {
    }

    public ReceiveADVResponse(bool showFlag, int minADVPeriodSeconds) : base(OperationCodes.ReceiveADV)
    {
      show = showFlag;
      this.minADVPeriodSeconds = minADVPeriodSeconds;
    }
  }
}
