using System;
using Photon;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;
using UnityEngine;

/// <summary>
/// Controller of the connection scene: logs in on the login server at <see cref="serverConnectionAdress"/>, moves to
/// the game server the login answer names, authorizes there and opens the lobby. Failed connections with a retry,
/// the login errors, the daily reward and the tutorial start are the online build's remaining work.
/// </summary>
public class ConnectionLogic : MonoBehaviour, IPhotonListener
{
    /// <summary>The victory screen's first tutorial: it is completed only at the end of the tutorial battle.</summary>
    private const string TUTORIAL_PASSED_ID = "Skulls";
    /// <summary>Launch argument of the Mail.Ru games center, carrying the player's token for authorization.</summary>
    private const string MAIL_RU_TOKEN_ARGUMENT = "-mailru_token=";

    public static string serverConnectionAdress;
    /// <summary>The next connection starts without the account held from before.</summary>
    public static bool shouldClearAccount;

    private static string _mailRuToken;

    private string _gameServerAdress;
    private bool _isGameServer;

    public static bool IsTutorialPassed()
    {
        return Utils.IsTutorialComplete(TUTORIAL_PASSED_ID);
    }

    /// <summary>Plays the tutorial battle locally on a new account, as the offline build's first start does.</summary>
    public static void LoadTutorial()
    {
        GameDataManager.CheckDataIsLoaded();
        ServerRequest.isOfflinePlay = true;
        ServerRequest.isTutorial = true;
        ServerRequest.account = Utils.LoadAccount();
        SceneLoaderLogic.LoadScene(MissionsDB.Get(GameParameters.tutorialMissionId).sceneName);
    }

    /// <summary>Reads the launch arguments; true when the game was started by the Mail.Ru games center (not Steam).</summary>
    public static bool GetParams()
    {
        foreach (string argument in Environment.GetCommandLineArgs())
        {
            if (argument.StartsWith(MAIL_RU_TOKEN_ARGUMENT, StringComparison.Ordinal))
            {
                _mailRuToken = argument.Substring(MAIL_RU_TOKEN_ARGUMENT.Length);
            }
        }
        return _mailRuToken != null;
    }

    public void Start()
    {
        if (shouldClearAccount)
        {
            shouldClearAccount = false;
            ServerRequest.account = null;
        }
        ServerRequest.isOfflinePlay = false;
        GetParams();
        Connect(serverConnectionAdress, false);
    }

    public void Update()
    {
        ServerRequest.Update();
    }

    private void Connect(string adress, bool isGameServer)
    {
        _isGameServer = isGameServer;
        ServerRequest.ConnectToServer(adress, this, isGameServer);
    }

    public void OnPhotonStateChanged(PhotonClientState state)
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        if (state == PhotonClientState.EncryptionEstablished && !_isGameServer)
        {
            ServerRequest.Login(deviceId, deviceId, !IsTutorialPassed());
        }
        else if (state == PhotonClientState.EncryptionEstablished)
        {
            ServerRequest.Authorize(deviceId, deviceId, SystemInfo.deviceName, false, _mailRuToken);
        }
        else if (state == PhotonClientState.Disconnected && _gameServerAdress != null)
        {
            Connect(_gameServerAdress, true);
            _gameServerAdress = null;
        }
    }

    public void OnServerResponse(AbstractResponse response)
    {
        if (response.code == OperationCodes.Login)
        {
            // The login server only names the game server: leave it, then connect there.
            _gameServerAdress = ((SelroVan.Operations.LoginResponse)response).gameServerAdress;
            ServerRequest.Disconnect();
        }
        else if (response.code == OperationCodes.Authorize)
        {
            SceneLoaderLogic.LoadScene(LobbyLogic.SCENE_NAME);
        }
    }

    public void OnServerEvent(AbstractEvent e)
    {
    }
}
