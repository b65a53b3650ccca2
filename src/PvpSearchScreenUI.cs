/*
 * Runs the matchmaking screen. On activation it registers for the game ready event, shows the
 * player's avatar, hides the enemy's and starts the searching effect. After START_SEARCHING_DELAY
 * it sends StartGame through the Update timer. The StartGame response enables aborting: back then
 * sends one abort request and leaves the screen only if the server confirms. A game ready event
 * shows the opponent, swaps the effects and loads the PvP scene after AFTER_SEARCH_END_DELAY when
 * mission data is present. Setup must provide mates before each activation, since OnDeactivated
 * clears them and StartSearching calls ToArray on them.
 */
using UnityEngine;
using System.Collections;
using SelroVan.Model;
using SelroVan.GameData;
using System.Collections.Generic;

public class PvpSearchScreenUI : SwitchableScreen {
    public PvpRatingAvatar playerAvatar;
    public PvpRatingAvatar enemyAvatar;
    public GameObject searchingEffect;
    public GameObject searchingSuccessEffect;
    
    private const float START_SEARCHING_DELAY = 1f;
    private const float AFTER_SEARCH_END_DELAY = 3f;

    private AccountData _account;
    private List<AccountData.PlayerUnits> _selectedMates;
    private AccountData.ArmorType _selectedArmor;
    private bool _startSearching = false;
    /// <summary>
    /// Starts true, but OnBackClick acts only after _startSearching has been set.
    /// </summary>
    private bool _canAbortMatchmaking = true;

    /// <summary>
    /// _timer and _action form a single-slot timer that Update runs once when _timer reaches zero.
    /// </summary>
    private float _timer;
    private System.Action _action;

    void Update()
    {
        if (_action != null)
        {
            _timer -= Time.deltaTime;
            // The slot is cleared only after the action returns, so a CallWithDelay made from
            // inside the action is refused.
            if (_timer <= 0f)
            {
                _action();
                _action = null;
                _timer = 0f;
            }
        }
    }

    protected override void Prepare() {
        // The account is fetched once here and reused for the player avatar on each activation.
        _account = SingletonOneScene<LobbyLogic>.Instance().GetUserAccount();
    }

    public void Setup(List<AccountData.PlayerUnits> selectedMates, AccountData.ArmorType selectedArmor) {
        _selectedMates = selectedMates;
        _selectedArmor = selectedArmor;
    }
    
    protected override void OnActivated() {
        base.OnActivated();
        SingletonOneScene<LobbyLogic>.Instance().SetGameReadyListener(OnGameReadyEvent);
        // Until the StartGame response arrives, back does nothing.
        _startSearching = false;
        playerAvatar.Setup(_account);
        UIUtils.SetActive(enemyAvatar.gameObject, false);
        searchingEffect.gameObject.SetActive(true);
        CallWithDelay(StartSearching, START_SEARCHING_DELAY);
    }

    protected override void OnDeactivated() {
        SingletonOneScene<LobbyLogic>.Instance().SetGameReadyListener(null);
        _selectedMates = null;

        // Clearing the timer cancels a pending StartSearching if the screen closes during the
        // delay.
        _action = null;
        _timer = 0f;
    }

    public override void OnBackClick() {
        if (!_canAbortMatchmaking) {
            return;
        }
        // Clearing _canAbortMatchmaking blocks repeated clicks while the abort is pending; it
        // stays cleared if the server reports no abort.
        if (_startSearching) {
            _startSearching = false;
            _canAbortMatchmaking = false;
            ServerRequest.AbortMatchMaking(false, OnAbortMatchMakingResponse);
        }
    }
    
    void OnAbortMatchMakingResponse(SelroVan.Operations.AbstractResponse response) {
        // Only a confirmed abort leaves the screen through the base back handler.
        if (((SelroVan.Operations.AbortMatchMakingResponse)response).isAborted) {
            Log.Debug(string.Empty);
            base.OnBackClick();
        }
    }
    
    private void OnStartGameResponse(SelroVan.Operations.AbstractResponse response) {
        // The response contents are not checked; any reply marks searching as started.
        _canAbortMatchmaking = true;
        _startSearching = true;
    }
    
    private void OnGameReadyEvent(SelroVan.Events.GameReadyEvent e) {
        Log.Debug("OnGameReadyEvent");
        // Once an opponent is found, back can no longer abort.
        _canAbortMatchmaking = false;
        enemyAvatar.Setup(e.opponentData);
        UIUtils.SetActive(enemyAvatar.gameObject, true);
        searchingEffect.gameObject.SetActive(false);
        searchingSuccessEffect.gameObject.SetActive(true);
        StartCoroutine(LoadScene());
    }
    
    private void StartSearching() {
        Log.Debug("StartSearching...");
        ServerRequest.StartGame(-1, 0, _selectedMates.ToArray(), _selectedArmor, true, OnStartGameResponse);
    }
    
    private IEnumerator LoadScene() {
        Log.Debug("Run Load Scene missionData: " + !(ServerRequest.missionData == null));
        // Without mission data the coroutine ends and no scene is loaded.
        if (ServerRequest.missionData != null) {
            Log.Debug("LoadScene...");
            yield return new WaitForSeconds(AFTER_SEARCH_END_DELAY);
            SceneLoaderLogic.LoadPvpScene(ServerRequest.missionData.sceneName);
        }
    }
    
    /// <summary>
    /// Refuses a new action while one is pending, and the new one is dropped.
    /// </summary>
    private void CallWithDelay(System.Action action, float time)
    {
        if (_action != null)
        {
            Log.Debug("Already has function on timer");
            return;
        }
        _action = action;
        _timer = time;
    }

    private void OnPlayWithBot(GameObject obj)
    {
        // Does nothing until the StartGame response has set _startSearching; the abort reply is
        // ignored.
        if (!_startSearching)
        {
            return;
        }

        ServerRequest.AbortMatchMaking(true, (response) => { });

        if (obj != null)
        {
            obj.gameObject.SetActive(false);
        }
    }
}
