/*
 * In-game pause menu whose mission tabs each switch to one screen in switchableScreens, with
 * nested tab sets for settings (graphics, sound) and help (controls, cards). Enum values are used
 * directly as indices into the screen arrays and tab controllers, so each array must be filled in
 * enum order. Enabling the menu always opens settings on the graphics tab and writes the version
 * label. Resume and abort go to the GameUI given to Init, so Init must be called before those
 * buttons are used. Restart goes to ServerRequest.RestartGame, and quit closes the application.
 */
using UnityEngine;

public class IngameMenu : MonoBehaviour {
	enum IngameMenuControlTab {
		RestartMission,
		AbortMission,
		Settings,
        Difficulty,
		Help,
		QuitGame,
	}
	
	enum IngameSettingsTab {
		Graphics,
		Sound,
	}

    enum IngameHelpTab {
        Controls,
        Cards,
    }
	
	
	[SerializeField]
	private GameObject tabsGameObject;
	
	[SerializeField]
	private GameObject[] switchableScreens = new GameObject[(int)IngameMenuControlTab.QuitGame + 1];
	
	[SerializeField]
	private TabsControllerUI tabsController;
	
	[SerializeField]
	private UIGrid missionButtonsGrid;
	
	/// <summary>
	/// Two slots by default: graphics, then sound.
	/// </summary>
	[SerializeField]
	private GameObject[] settingsScreens = new GameObject[(int)IngameSettingsTab.Sound + 1];
	
	[SerializeField]
	private TabsControllerUI settingsTabsController;
	
	[SerializeField]
	private UILabel gameVersionLabel;

    [SerializeField]
    private GameObject[] helpScreens = new GameObject[(int)IngameHelpTab.Cards + 1];

    [SerializeField]
    private TabsControllerUI helpTabsController;
	
	private GameUI _gameUI;
	
	public void Init(GameUI gameUI) {
		_gameUI = gameUI;
	}
	
	public void OnEnable() {
		OnSettingsClick ();
		OnSettingsGraphicsClick ();
		
		gameVersionLabel.text = "Ver. 1.0.0";
	}
	
	public void SetRestartAvailable(bool value) {
		// Enabling or disabling a tab changes the button layout, so the grid is repositioned after
		// each change.
		tabsController.EnableTab ((int)IngameMenuControlTab.RestartMission, value);
		missionButtonsGrid.Reposition ();
	}
	
	public void SetAbortAvailable(bool value) {
		tabsController.EnableTab ((int)IngameMenuControlTab.AbortMission, value);
		missionButtonsGrid.Reposition ();
	}

    public void SetDifficultyAvailable(bool value)
    {
        tabsController.EnableTab((int)IngameMenuControlTab.Difficulty, value);
        missionButtonsGrid.Reposition();
    }
	
	public void OnResumeGameClick() {
		_gameUI.OnResumeClick ();
	}
	
	public void OnRestartMissionClick() {
		ActivateSwitchableScreen (IngameMenuControlTab.RestartMission);
	}
	
	public void OnAbortMissionClick() {
		ActivateSwitchableScreen (IngameMenuControlTab.AbortMission);
	}
	
	public void OnSettingsClick() {
		ActivateSwitchableScreen (IngameMenuControlTab.Settings);
	}

    public void OnDifficultyClick()
    {
        ActivateSwitchableScreen(IngameMenuControlTab.Difficulty);

        DifficultyScreen difficultyScreen = switchableScreens[(int)IngameMenuControlTab.Difficulty].GetComponent<DifficultyScreen>();
        if (difficultyScreen != null)
        {
            // Calling OnActivated directly after activation makes the difficulty screen refresh on
            // every opening.
            difficultyScreen.OnActivated();
        }
    }
	
	public void OnHelpClick() {
		ActivateSwitchableScreen (IngameMenuControlTab.Help);
		// Opening help always starts on the controls page.
		OnControlsHelpTabClick ();
	}

    public void OnControlsHelpTabClick()
    {
        ActivateHelpScreen(IngameHelpTab.Controls);
    }

    public void OnCardsHelpClick()
    {
        ActivateHelpScreen(IngameHelpTab.Cards);
    }

    private void ActivateHelpScreen(IngameHelpTab tab)
    {
        int tabIndex = (int)tab;

        helpTabsController.OnTabClick(tabIndex);

        for (int i = 0; i < helpScreens.Length; i++)
        {
            UIUtils.SetActive(helpScreens[i], i == tabIndex);
        }
    }
	
	public void OnQuitGameClick() {
		ActivateSwitchableScreen (IngameMenuControlTab.QuitGame);
	}
	
	private void ActivateSwitchableScreen(IngameMenuControlTab tab) {
		int tabInt = (int)tab;
		
		tabsController.OnTabClick (tabInt);
		
		for (int i = 0; i < switchableScreens.Length; i++) {
			UIUtils.SetActive (switchableScreens [i], i == tabInt);
		}
		
		// The tab column's tweens are played with a last argument of 1 for Help and 2 for every
		// other tab.
		UIUtils.PlayTweens (tabsGameObject, true, false, false, tab == IngameMenuControlTab.Help ? 1 : 2);
	}
	
	public void OnAbortMissionConfirmed() {
		_gameUI.OnAbortConfirmed ();
	}
	
	public void OnRestartMissionConfirmed() {
        ServerRequest.RestartGame(-1);
	}
	
	public void OnQuitGameConfirmed() {
		Application.Quit ();
	}
	
	public void OnSettingsGraphicsClick() {
		ActivateSettingsTab(IngameSettingsTab.Graphics);
	}
	
	public void OnSettingsSoundClick() {
		ActivateSettingsTab(IngameSettingsTab.Sound);
	}
	
	private void ActivateSettingsTab(IngameSettingsTab tab) {
		int tabInt = (int)tab;
		
		settingsTabsController.OnTabClick (tabInt);
		
		for (int i = 0; i < settingsScreens.Length; i++) {
			// Empty slots in settingsScreens are skipped.
			if(settingsScreens[i] == null) {
				continue;
			}
			UIUtils.SetActive (settingsScreens [i], i == tabInt);
		}
	}
}
