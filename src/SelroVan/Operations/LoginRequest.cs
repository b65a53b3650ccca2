/*
 * Login request with a required login and tutorial flag, plus an optional client version and
 * device id; it adds no local execution.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class LoginRequest : AbstractOperation
  {
    [Data(code = 0)]
    public string login;

    [Data(code = 1)]
    public bool isTutorialStarting;

    [Data(code = 2, isOptional = true)]
    public string clientVersion;

    /// <summary>
    /// серийник устройства
    /// </summary>
    [Data(code = 3, isOptional = true)]
    public string deviceId;

    public LoginRequest() : base(OperationCodes.Login)
    {
    }
  }
}
