/*
 * Lets the player pick Easy, Normal or Hard; each tab index equals the difficulty's integer value.
 * On activation it reads the running level's difficulty if GameLogic has a level, else the mission
 * config screen's; -1 means neither gave one. During a running level, the restart dialog shows
 * only when the choice differs from the level's. Confirming restarts with the choice; cancelling
 * re-reads the level's difficulty and hides the dialog.
 */
using UnityEngine;
using SelroVan.GameData;
using WarhammerCommon.Network.Messages;

public class DifficultyScreen : MonoBehaviour {
	[SerializeField]
	private TabsControllerUI tabsController;
	[SerializeField]
	private GameObject restartGameDialog;

	private MissionConfigScreenUI _missionConfigScreen;

	private int _currentDifficulty = -1;

	public void Init(MissionConfigScreenUI missionConfigScreen) {
		_missionConfigScreen = missionConfigScreen;
	}

	public void OnActivated() {
		_currentDifficulty = -1;
		if(SingletonOneScene<GameLogic>.IsExists() && SingletonOneScene<GameLogic>.Instance().GetLevel() != null) {
			_currentDifficulty = (int)SingletonOneScene<GameLogic>.Instance().GetLevel().GetDifficultyLevel();
		}
		else if (_missionConfigScreen != null) {
			_currentDifficulty = (int)_missionConfigScreen.GetDifficultyLevel();
		}

		if(_currentDifficulty >= 0 && tabsController != null) {
			tabsController.OnTabClick(_currentDifficulty);
		}
		UIUtils.SetActive(restartGameDialog, false);
	}

	public void OnEasyClick() {
		ApplyDifficulty(LevelData.Difficulty.Easy);
	}

	public void OnNormalClick() {
		ApplyDifficulty(LevelData.Difficulty.Normal);
	}

	public void OnHardClick() {
		ApplyDifficulty(LevelData.Difficulty.Hard);
	}

	private void ApplyDifficulty(LevelData.Difficulty difficulty) {
		_currentDifficulty = (int)difficulty;
		if(tabsController != null) {
			tabsController.OnTabClick(_currentDifficulty);
		}

		if(_missionConfigScreen != null) {
			_missionConfigScreen.SetDifficultyLevel(difficulty);
		}

		// Outside a running level the dialog is left as it is, and the choice goes only to the
		// mission config screen.
		if(SingletonOneScene<GameLogic>.IsExists() && SingletonOneScene<GameLogic>.Instance().GetLevel() != null && restartGameDialog != null) {
			UIUtils.SetActive(restartGameDialog, SingletonOneScene<GameLogic>.Instance().GetLevel().GetDifficultyLevel() != difficulty);
		}
	}

	public void OnRestartLevelClick() {
		ServerRequest.RestartGame(_currentDifficulty);
	}

	public void OnRestartLevelCancel() {
		OnActivated();
	}
}
