/*
 * Authorization request, the only operation whose base constructor does not attach changed account
 * prefs, because the base checks for OperationCodes.Authorize. Only login, isRecconecting and
 * continueMatchMaking are required; the other fields are optional. It defines no ExecuteImpl, so a
 * local run returns the base response carrying just its requestUID.
 */
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class AuthorizationRequest : AbstractOperation
  {
    [Data(code = 0)]
    public string login;

    [Data(code = 1, isOptional = true)]
    public string userName;

    [Data(code = 2, isOptional = true)]
    public Dictionary<string, byte[]> dataHashes;

    [Data(code = 3)]
    public bool isRecconecting;

    [Data(code = 4)]
    public bool continueMatchMaking;

    [Data(code = 5, isOptional = true)]
    public long lastAuthorizationTime;

    [Data(code = 6, isOptional = true)]
    public string deviceId;

    [Data(code = 7, isOptional = true)]
    public string deviceModel;

    [Data(code = 8, isOptional = true)]
    public Store provider;

    [Data(code = 9, isOptional = true)]
    public string buildType;

    [Data(code = 10, isOptional = true)]
    public string mailRuToken;

    [Data(code = 11, isOptional = true)]
    public List<string> dlcList;

    public AuthorizationRequest() : base(OperationCodes.Authorize)
    {
    }
  }
}
