using System;
using Photon;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;
using UnityEngine;

/// <summary>
/// Controller of the connection scene: logs in on the login server at <see cref="serverConnectionAdress"/>, moves to
/// the game server the login answer names, authorizes there and opens the tutorial, the daily reward or the lobby.
/// It then stays across scenes: it drives <see cref="ServerRequest.Update"/> and, while it is the client's listener
/// (a battle's GameLogic takes over until it ends), reconnects once after a dropped connection.
/// </summary>
public class ConnectionLogic : MonoBehaviour, IPhotonListener
{
    /// <summary>The victory screen's first tutorial: it is completed only at the end of the tutorial battle.</summary>
    private const string TUTORIAL_PASSED_ID = "Skulls";
    /// <summary>Launch argument of the Mail.Ru games center, carrying the player's token for authorization.</summary>
    private const string MAIL_RU_TOKEN_ARGUMENT = "-mailru_token=";
    private const float RECONNECT_DELAY = 1f;

    public static string serverConnectionAdress;
    /// <summary>Shows the connection's state and errors; the retry button shows after a failed connection.</summary>
    public UILabel statusLabel;
    public GameObject retryButton;
    /// <summary>The next connection starts without the account held from before.</summary>
    public static bool shouldClearAccount;

    private static string _mailRuToken;

    private static ConnectionLogic _instance;

    private string _gameServerAdress;
    private string _authorizedServerAdress;
    private bool _isGameServer;
    private bool _isReconnecting;
    private string _lastAdress;
    /// <summary>The connection was still authorized as this scene started (after the tutorial battle, or a progress reset's
    /// disconnect not reported yet): the login waits for its disconnect.</summary>
    private bool _loginOnDisconnect;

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

    /// <summary>
    /// Joins the daily reward scene's wheel (called by the scene as it opens): it spins while the server draws
    /// today's reward, which is granted to the account and where the wheel stops.
    /// </summary>
    public static void ShowDailyReward(DailyRewardsListUI rewards)
    {
        rewards.Init(ServerRequest.account);
        rewards.RunAnimation();
        ServerRequest.GetDailyReward(response =>
        {
            int rewardId = ((GetDailyRewardResponse)response).rewardId;
            ServerRequest.account.AddCash(DailyRewardsDB.Get(rewardId).ToCashArray());
            rewards.StopOnReward(rewardId);
        });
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
        if (_instance != null && _instance != this)
        {
            Destroy(_instance.gameObject);
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        if (shouldClearAccount)
        {
            shouldClearAccount = false;
            ServerRequest.account = null;
        }
        if (Constants.IS_OFFLINE_BUILD)
        {
            // no server to reach (a reset of progress comes here): the lobby again, on the local account, as the
            // offline launch goes on once the tutorial is passed
            SceneLoaderLogic.LoadScene(LobbyLogic.SCENE_NAME);
            return;
        }
        ServerRequest.isOfflinePlay = false;
        GetParams();
        _loginOnDisconnect = ServerRequest.GetConnectionState() == PhotonClientState.Authorized;
        if (_loginOnDisconnect)
        {
            ServerRequest.Disconnect();
        }
        Connect(serverConnectionAdress, false);
    }

    public void Update()
    {
        ServerRequest.Update();
    }

    /// <summary>The retry button's action: connects to the login server again.</summary>
    public void Retry()
    {
        UIUtils.SetActive(retryButton, false);
        Connect(serverConnectionAdress, false);
    }

    private void Reconnect()
    {
        Connect(_authorizedServerAdress, true);
    }

    private void ShowStatus(string textId, bool canRetry)
    {
        if (statusLabel != null)
        {
            statusLabel.text = LocalizationUtils.LocalizeText(textId);
        }
        UIUtils.SetActive(retryButton, canRetry);
    }

    private void Connect(string adress, bool isGameServer)
    {
        ShowStatus("label_status_connecting", false);
        _isGameServer = isGameServer;
        _lastAdress = adress;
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
            ServerRequest.Authorize(deviceId, deviceId, SystemInfo.deviceName, _isReconnecting, _mailRuToken);
            _isReconnecting = false;
        }
        else if (state == PhotonClientState.Disconnected && _gameServerAdress != null)
        {
            Connect(_gameServerAdress, true);
            _gameServerAdress = null;
        }
        else if (state == PhotonClientState.Disconnected && _loginOnDisconnect)
        {
            _loginOnDisconnect = false;
            Connect(serverConnectionAdress, false);
        }
        else if (state == PhotonClientState.ConnectionError && _authorizedServerAdress != null && !_isReconnecting)
        {
            // A dropped connection after authorization: one reconnect a moment later (once the client has reported
            // the loss), which replays the held request.
            _isReconnecting = true;
            Invoke("Reconnect", RECONNECT_DELAY);
        }
        else if (state == PhotonClientState.ConnectionError && _authorizedServerAdress != null)
        {
            _isReconnecting = false;
            _authorizedServerAdress = null;
            ApplicationWrapper.LoadLevel("ConnectionScene");
        }
        else if (state == PhotonClientState.ConnectionError)
        {
            ShowStatus("label_connection_error", true);
        }
    }

    public void OnServerResponse(AbstractResponse response)
    {
        if (response.code == OperationCodes.Login)
        {
            SelroVan.Operations.LoginResponse login = (SelroVan.Operations.LoginResponse)response;
            if (login.error != SelroVan.Operations.LoginResponse.LoginError.None)
            {
                ServerRequest.Disconnect();
                ShowStatus(login.error == SelroVan.Operations.LoginResponse.LoginError.ClientOutdated ? "label_client_outdated" : "label_server_maintenance",
                    login.error == SelroVan.Operations.LoginResponse.LoginError.Maintenance);
                return;
            }
            // The login server only names the game server: leave it, then connect there.
            _gameServerAdress = login.gameServerAdress;
            ServerRequest.Disconnect();
        }
        else if (response.code == OperationCodes.Authorize)
        {
            _authorizedServerAdress = _lastAdress;
            if (!IsTutorialPassed())
            {
                LoadTutorial();
            }
            else if (((AuthorizationResponse)response).isDailyRewardAvailable)
            {
                ApplicationWrapper.LoadLevel("DailyRewardScene");
            }
            else
            {
                SceneLoaderLogic.LoadScene(LobbyLogic.SCENE_NAME);
            }
        }
    }

    public void OnServerEvent(AbstractEvent e)
    {
    }
}
