/*
 * Login result: an error code and an optional game server address.
 */
namespace SelroVan.Operations
{
  public class LoginResponse : AbstractResponse
  {
    [Data(code = 0)]
    public LoginError error;
    [Data(code = 1, isOptional = true)]
    public string gameServerAdress;

    public LoginResponse() : base(OperationCodes.Login)
    {
    }

    /// <summary>
    /// None is 0, the default, so a response whose error is never set reports no error.
    /// </summary>
    public enum LoginError
    {
      None,
      ClientOutdated,
      Maintenance
    }
  }
}
