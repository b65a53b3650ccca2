/*
 * Screen that sets up a mission before play: squad and armor selection, mission info, and an
 * optional difficulty choice. Setup loads the mission and reads its quest data to decide whether
 * the difficulty button replaces the start button; the difficulty picked later is kept in
 * _difficulty. Play asks the squad config for the selection, then either asks the server to start
 * the game or loads the tutorial locally. While the screen is active it listens for the lobby's
 * game-ready event and loads the mission scene the server reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;

public class MissionConfigScreenUI : SwitchableScreen
{
    /// <summary>
    /// Passed to squadConfig in Prepare and, together with matesSavePrefix, on each activation.
    /// </summary>
    [SerializeField]
    private bool allowNoneMate = true;
    [SerializeField]
    private string matesSavePrefix = string.Empty;
    public GameObject loadingScreen;

    [SerializeField]
    protected SquadConfigScreen squadConfig;
    [SerializeField]
    private MissionInfoUI missionInfoScreen;
    [SerializeField]
    private GameObject goBackButton;
    [SerializeField]
    private GameObject startGameButton;
    [SerializeField]
    private GameObject difficultyButton;
    [SerializeField]
    private DifficultyScreen difficultyScreen;

    protected int _missionId;
    protected MissionData _missionData;
    protected AccountData _account;
    /// <summary>
    /// Reset to Normal on every Setup, changed through SetDifficultyLevel, and sent as an int when
    /// the game starts.
    /// </summary>
    private LevelData.Difficulty _difficulty;
    private bool _isSupportDifficulty;

    protected override void Prepare()
    {
        _account = SingletonOneScene<LobbyLogic>.Instance().GetUserAccount();
        squadConfig.Prepare(allowNoneMate);

        if (difficultyScreen != null)
        {
            difficultyScreen.Init(this);
        }
    }

    public virtual void Setup(int missionId, bool showGoBackButton = true)
    {
        _missionId = missionId;
        _missionData = AbstractDB<MissionsDB, MissionData>.Get(missionId);

        if (squadConfig != null)
        {
            squadConfig.Setup(missionId);
        }

        if (missionInfoScreen != null)
        {
            missionInfoScreen.Setup(missionId);
        }

        UIUtils.SetActive(goBackButton, showGoBackButton);
        // Difficulty support comes from the mission's quest data; with no quest stream the mission
        // counts as not supporting it. The stream is closed right after loading.
        _isSupportDifficulty = false;
        SelroVan.QuestEvents.QuestEventManager questEventManager = new SelroVan.QuestEvents.QuestEventManager();
        System.IO.Stream questStream = Utils.GetMissionQuestData(_missionData.sceneName);
        if (questStream != null)
        {
            questEventManager.Load(questStream);
            questStream.Close();
            _isSupportDifficulty = questEventManager.IsSupportDifficulty();
        }
        ShowDifficultyButton(_isSupportDifficulty);
        _difficulty = LevelData.Difficulty.Normal;
    }

    private void ShowDifficultyButton(bool show)
    {
        // The two buttons are exclusive: with difficulty support the player goes through the
        // difficulty button, otherwise straight to start.
        UIUtils.SetActive(difficultyButton, show);
        UIUtils.SetActive(startGameButton, !show);
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // Registered here and cleared in OnDeactivated, so game-ready events load a scene only
        // while this screen is active.
        SingletonOneScene<LobbyLogic>.Instance().SetGameReadyListener(OnGameReadyEvent);

        if (squadConfig != null)
        {
            UIUtils.SetActive(squadConfig.gameObject, true);
            squadConfig.OnActivated(allowNoneMate, matesSavePrefix);
        }

        if (difficultyScreen != null)
        {
            // Each activation starts on the squad view with the difficulty screen closed.
            UIUtils.SetActive(difficultyScreen.gameObject, false);
        }

        if (missionInfoScreen != null)
        {
            missionInfoScreen.OnActivated();
        }
    }

    protected override void OnDeactivated()
    {
        SingletonOneScene<LobbyLogic>.Instance().SetGameReadyListener(null);
        if (squadConfig != null)
        {
            UIUtils.SetActive(squadConfig.gameObject, false);
            squadConfig.OnDeactivated();
        }

        if (difficultyScreen != null)
        {
            UIUtils.SetActive(difficultyScreen.gameObject, false);
        }
    }

    public void OnDifficultyButtonClick()
    {
        // Swaps the squad view for the difficulty screen and shows the start button in place of
        // the difficulty button.
        UIUtils.SetActive(difficultyScreen.gameObject, true);
        difficultyScreen.OnActivated();
        UIUtils.SetActive(squadConfig.gameObject, false);
        ShowDifficultyButton(false);
    }

    public override void OnBackClick()
    {
        // Back first leaves the difficulty screen, restoring the squad view and the difficulty
        // button; only a second back leaves this screen.
        if (difficultyScreen != null && difficultyScreen.isActiveAndEnabled)
        {
            UIUtils.SetActive(difficultyScreen.gameObject, false);
            UIUtils.SetActive(squadConfig.gameObject, true);
            ShowDifficultyButton(true);
        }
        else
        {
            base.OnBackClick();
        }
    }

    public void SetDifficultyLevel(LevelData.Difficulty difficulty)
    {
        _difficulty = difficulty;
    }

    public LevelData.Difficulty GetDifficultyLevel()
    {
        return _difficulty;
    }

    public virtual void OnPlayClick()
    {
        List<AccountData.PlayerUnits> selectedMates = null;
        AccountData.ArmorType selectedArmor;

        // The game starts only when the squad config accepts the selection and returns the mates
        // and armor.
        if (squadConfig != null && squadConfig.PrepareToPlay(out selectedMates, out selectedArmor))
        {
            OnStartGame(_missionId, selectedMates, selectedArmor, (int)_difficulty);
        }
    }

    protected virtual void OnStartGame(int missionId, List<AccountData.PlayerUnits> selectedMates, AccountData.ArmorType selectedArmor, int difficulty = 0)
    {
        UIUtils.SetActive(loadingScreen, true);

        // Normal missions go to the server with an empty callback, and the scene loads later from
        // OnGameReadyEvent. The tutorial mission drops the server connection and loads locally,
        // ignoring mates, armor and difficulty.
        if (missionId != GameParameters.tutorialMissionId)
        {
            ServerRequest.StartGame(missionId, difficulty, selectedMates.ToArray(), selectedArmor, false, delegate(AbstractResponse response)
            {

            });
        }
        else
        {
            ServerRequest.Disconnect();
            ConnectionLogic.LoadTutorial();
        }
    }

    private void OnGameReadyEvent(GameReadyEvent e)
    {
        // Loads the scene of the mission the server reports, not _missionData; nothing happens if
        // the server has none.
        if (ServerRequest.missionData != null)
        {
            SceneLoaderLogic.LoadScene(ServerRequest.missionData.sceneName);
        }
    }

    private void AbortMatchMaking()
    {
        ServerRequest.AbortMatchMaking(false, OnAbortMatchMakingResponse);
    }

    private void OnAbortMatchMakingResponse(AbstractResponse response)
    {
        // The response is cast to AbortMatchMakingResponse, and the message box is hidden only
        // when the abort succeeded.
        if (((AbortMatchMakingResponse)response).isAborted)
        {
            MessageBox.HideMessage();
        }
    }
}
