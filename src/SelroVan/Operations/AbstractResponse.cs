using SelroVan.Utils;

namespace SelroVan.Operations
{
  /// <summary>
  /// The answer to an operation: its code, and the request UID that routes it to the caller's
  /// one-time listener (ServerRequest). Subclasses add the [Data] fields their callers read.
  /// </summary>
  public class AbstractResponse
  {
    public readonly OperationCodes code;

    [Data(code = 250, isOptional = true)] // AbstractOperation.KEY_REQUEST_UID
    public long requestUID = -1;

    public AbstractResponse(OperationCodes code)
    {
      this.code = code;
    }
  }
}
