/*
 * Scene controller for the lobby. On Start it sends the player to the connection scene when not
 * connected and not staying offline. Otherwise it shows the loading screen, makes sure game data
 * and the account are loaded, and starts loading Lobby_0 additively. Update calls
 * ServerRequest.LocalUpdate every frame. Once loading finishes, SceneLoaded moves the named
 * objects from that scene under this scene's containers and enables the lobby UI. The class also
 * holds cash-change listeners and one game-ready callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SelroVan;
using SelroVan.Events;
using SelroVan.GameData;

public class LobbyLogic : SingletonOneScene<LobbyLogic>
{
    public const string SCENE_NAME = "Lobby";
    public static int lobbySceneIndex = 0;
    public static bool connectionError = false;

    public bool stayOffline;
    public string serverAdress;

    public bool connectToLocalServer;
    public string localServerAdress;

    public Transform lobbySceneContainer;
    public Transform squadSceneContainer;
    public Transform starterPackSceneContainer;
    public Transform specialOfferSceneContainer;
    public Transform skullsSceneContainer;
    public GameObject allGuiContainer;
    public GameObject loadingScreen;

    public string externalLobbySceneName;
    public string externalSquadSceneName;
    public string externalStarterPackScemeName;
    public string externalSpecialOfferSceneName;
    public string externalSkullsSceneName;

    private AsyncOperation _sceneLoadingOperation = null;
    private List<System.Action> _cashChangedCallbacks = null;
    private System.Action<GameReadyEvent> _gameReadyCallback = null;

    public void Awake()
    {
        SettingsUI.LoadMuteState();
    }

    public void Start()
    {
        if (!ServerRequest.IsConnected())
        {
            // Offline mode only sets the global flag and continues into the lobby without a
            // connection.
            if (stayOffline)
            {
                Constants.IS_OFFLINE_BUILD = true;
            }
            else
            {
                if (connectToLocalServer)
                {
                    // The local address replaces serverAdress itself, so it is what gets passed on
                    // below when non-empty.
                    serverAdress = localServerAdress;
                }

                // An empty address leaves ConnectionLogic's current address as it is.
                if (!string.IsNullOrEmpty(serverAdress))
                {
                    ConnectionLogic.serverConnectionAdress = serverAdress;
                }

                ApplicationWrapper.LoadLevel("ConnectionScene");

                // Returning here skips the loading screen and the lobby scene load.
                return;
            }
        }

        loadingScreen.SetActive(true);

        GameDataManager.CheckDataIsLoaded();
        // The account is loaded from storage only if none is set yet.
        if (ServerRequest.account == null)
        {
            ServerRequest.account = Utils.LoadAccount();
        }

        Utils.UpdateTargetFPS();
        ServerRequest.isPlayingFromLobby = true;

        var lastMission = Utils.FindLastMission(ServerRequest.account);
        Debug.Log("LastMission=" + lastMission);

        _sceneLoadingOperation = ApplicationWrapper.LoadLevelAdditiveAsync("Lobby_0");
    }

    private void Update()
    {
        ServerRequest.LocalUpdate();

        // The operation is cleared before SceneLoaded so the setup runs once.
        if (_sceneLoadingOperation != null && _sceneLoadingOperation.isDone)
        {
            _sceneLoadingOperation = null;
            SceneLoaded();
        }
    }

    private void SceneLoaded()
    {
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Lobby_0"));
        var lobbyScene = GameObject.Find(externalLobbySceneName);
        // Lobby and squad objects are required: if either is missing an error is logged and the
        // rest of setup, including the UI, is skipped.
        if (lobbyScene == null)
        {
            Debug.LogError("Not found lobby scene object in loaded scene, object name=" +
                           lobbySceneContainer.name);

            return;
        }

        // The container takes the found object's local position before the object is parented into
        // it.
        lobbySceneContainer.localPosition = lobbyScene.transform.localPosition;
        Utils.ParentTo(lobbyScene, lobbySceneContainer);

        var squadScene = GameObject.Find(externalSquadSceneName);
        if (squadScene == null)
        {
            Debug.LogError("Not found squad scene object in loaded scene, object name=" +
                           squadSceneContainer.name);

            return;
        }

        squadSceneContainer.localPosition = squadScene.transform.localPosition;
        Utils.ParentTo(squadScene, squadSceneContainer);

        var starterPackScene = GameObject.Find(externalStarterPackScemeName);
        // Starter pack, special offer and skulls objects are optional and are moved only when
        // found.
        if (starterPackScene != null)
        {
            starterPackSceneContainer.localPosition = starterPackScene.transform.localPosition;
            Utils.ParentTo(starterPackScene, starterPackSceneContainer);
        }

        var specialOfferScene = GameObject.Find(externalSpecialOfferSceneName);
        if (specialOfferScene != null)
        {
            specialOfferSceneContainer.localPosition = specialOfferScene.transform.localPosition;
            Utils.ParentTo(specialOfferScene, specialOfferSceneContainer);
        }

        var skullsScene = GameObject.Find(externalSkullsSceneName);
        if (skullsScene != null)
        {
            skullsSceneContainer.localPosition = skullsScene.transform.localPosition;
            Utils.ParentTo(skullsScene, skullsSceneContainer);
        }

        var lobbyUi = allGuiContainer.GetComponent<LobbyUI>();
        lobbyUi.Init(loadingScreen.GetComponent<SwitchableScreen>());
        lobbyUi.enabled = true;

        InAppsManager.Init();

        SingletonOneScene<LobbyUI>.Instance().SetStatusText(ServerRequest.IsConnected() ? "Online" : "Offline");
        Resources.UnloadUnusedAssets();
    }

    public AccountData GetUserAccount()
    {
        return ServerRequest.account;
    }

    public void AddCashChangeListener(System.Action cashChangedCallback)
    {
        if (_cashChangedCallbacks == null)
        {
            _cashChangedCallbacks = new List<System.Action>();
        }

        // Duplicates are allowed, so a callback added twice runs twice.
        _cashChangedCallbacks.Add(cashChangedCallback);
    }

    public void FireAccountCashChanged()
    {
        if (_cashChangedCallbacks == null) return;

        // Callbacks run in the order added; a callback that changes this list during the loop
        // makes the foreach throw.
        foreach (var cb in _cashChangedCallbacks)
        {
            cb();
        }
    }

    public void SetGameReadyListener(System.Action<GameReadyEvent> gameReadyCallback)
    {
        // Only one callback is kept; a new one replaces the old, and null restores the default
        // mission scene load.
        _gameReadyCallback = gameReadyCallback;
    }

    public void OnGameReady(GameReadyEvent e)
    {
        // With no listener the mission scene from ServerRequest.missionData is loaded; if that is
        // null too, nothing happens.
        if (_gameReadyCallback != null)
        {
            _gameReadyCallback(e);
        }
        else if (ServerRequest.missionData != null)
        {
            SceneLoaderLogic.LoadScene(ServerRequest.missionData.sceneName);
        }
    }

    public void LoadLobbyByType()
    {
    }
}
