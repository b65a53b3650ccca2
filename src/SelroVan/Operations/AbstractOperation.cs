/*
 * Base for every request: each instance takes a unique request id, attaches the account prefs
 * unless it is an authorization, and can either be serialized into a Photon OperationRequest or
 * run locally. Running locally goes ExecuteLocal, then Execute, then the subclass's ExecuteImpl,
 * which may replace the protected response field.
 */
using ExitGames.Client.Photon;
using SelroVan.GameData;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public abstract class AbstractOperation
  {
    public const byte KEY_SERVER_TIMESTAMP_UTC = 249;
    public const byte KEY_REQUEST_UID = 250;
    public const byte KEY_TRIGGERED_EVENTS = 251;
    public const byte KEY_ACCOUNT_PREFS = 252;
    public const byte KEY_UNIT_TURN_INDEX = 253;

    public readonly OperationCodes operationCode;

    [Data(code = 250, isOptional = true)]
    public long requestUID = GetNextUniqueRequestUID();

    [Data(code = 252, isOptional = true)]
    public byte[] accountPrefs;

    protected AbstractResponse response;

    private static long _gRequestCounter = 0;
    private static readonly object _gRequestCounterLock = new object();
    protected AccountData account { get { return ServerRequest.account; } }

    public AbstractOperation(OperationCodes operationCode)
    {
      this.operationCode = operationCode;
      // Authorization skips prefs; other requests send them only when GetPrefsIfChanged returns
      // non-null.
      if (operationCode != OperationCodes.Authorize)
      {
        if (ServerRequest.account != null)
        {
          accountPrefs = ServerRequest.account.GetPrefsIfChanged();
          if (accountPrefs != null)
          {
            // Cloned so that later edits to the account's array do not alter what this request
            // sends.
            accountPrefs = (byte[])accountPrefs.Clone();
          }
        }
      }
    }

    protected virtual void ExecuteImpl()
    {
    }

    public AbstractResponse ExecuteLocal()
    {
      return Execute();
    }

    public OperationRequest ToClientRequest()
    {
      return new OperationRequest()
      {
        OperationCode = (byte)operationCode,
        Parameters = Serializer.ToData(this)
      };
    }

    protected virtual AbstractResponse Execute()
    {
      response = new AbstractResponse(operationCode);
      response.requestUID = this.requestUID;

      ExecuteImpl();
      // Set again because ExecuteImpl may have swapped in a new response object.
      response.requestUID = this.requestUID;

      return response;
    }

    private static long GetNextUniqueRequestUID()
    {
      lock (_gRequestCounterLock)
      {
        _gRequestCounter++;
        return _gRequestCounter;
      }
    }
  }
}
