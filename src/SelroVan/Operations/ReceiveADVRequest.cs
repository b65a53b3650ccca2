/*
 * Ad request reporting the mode and the outcome; a local run always answers show true with a
 * 300-second minimum period.
 */
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class ReceiveADVRequest : AbstractOperation
  {
    [Data(code = 0)]
    public bool isPvp;

    [Data(code = 1)]
    public bool isUserWin;

    public ReceiveADVRequest() : base(OperationCodes.ReceiveADV)
    {
    }

    protected override void ExecuteImpl()
    {
      response = new ReceiveADVResponse(true, 300);
    }
  }
}
