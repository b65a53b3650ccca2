/// <summary>
/// Walks the player through a fixed chain of menu clicks, one TutorialPhase per confirmed click.
/// PrepareCurrentPhase points UICamera.fixedInputHandler at the phase's button and shows the
/// message whose index equals the phase number. OnClick records a click only when it reaches that
/// handler, and OnProcess advances once the click has happened and the screen it opens is active.
/// Reaching EndTutorial ends the tutorial, and OnEnd clears both UICamera handlers.
/// </summary>
public class GotoMissionTutorial : AbstractTutorial
{
	public UnityEngine.GameObject playButton;
	public UnityEngine.GameObject openMapButton;
	public UnityEngine.GameObject openMissionConfigButton;
	public UnityEngine.GameObject playDialog;
	public UnityEngine.GameObject chaptersAndMapScreen;
	public MissionInfoUI missionInfo;
	public MissionConfigScreenUI configScreen;

	/// <summary>
	/// Order matters: GetNextPhase adds one to the value and ShowMessage uses the ordinal, so
	/// message N must belong to phase N.
	/// </summary>
	private enum TutorialPhase
	{
		OpenPlayDialog,
		OpenMap,
		OpenMissionInfo,
		OpenMatesScreen,
		StartMission,
		EndTutorial,
	};

	TutorialPhase _currentPhase;
	bool _buttonClicked;

	protected override bool NeedStartTutorial()
	{
		if (!base.NeedStartTutorial())
		{
			return false;
		}
		return playButton.activeInHierarchy;
	}

	protected override void OnPrepare()
	{
		UICamera.genericEventHandler = gameObject;
		UICamera.fixedInputHandler = gameObject;

		PrepareCurrentPhase();
	}

	protected override void OnProcess()
	{
		bool buttonCanBeClicked = false;

		switch (_currentPhase)
		{
			case TutorialPhase.OpenPlayDialog:
				// Requires both the click and the dialog it opens, so a click that fails to open
				// it keeps the current phase.
				if (_buttonClicked && playDialog.gameObject.activeSelf)
				{
					buttonCanBeClicked = true;
				}
				break;
			case TutorialPhase.OpenMap:
				if (_buttonClicked && chaptersAndMapScreen.gameObject.activeSelf)
				{
					buttonCanBeClicked = true;
				}
				break;
			case TutorialPhase.OpenMissionInfo:
				if (_buttonClicked && missionInfo.gameObject.activeSelf)
				{
					buttonCanBeClicked = true;
				}
				break;
			case TutorialPhase.OpenMatesScreen:
				if (_buttonClicked && configScreen.gameObject.activeSelf)
				{
					buttonCanBeClicked = true;
				}
				break;
			// This last step needs only the click, with no screen check.
			case TutorialPhase.StartMission:
				UpdateWaitButtonClick();
				break;
		}

		if (buttonCanBeClicked)
		{
			_currentPhase = GetNextPhase();
			PrepareCurrentPhase();
		}
	}

	protected void UpdateWaitButtonClick(bool additionalConditionResult = true)
	{
		if (_buttonClicked && additionalConditionResult)
		{
			_currentPhase = GetNextPhase();
			PrepareCurrentPhase();
		}
	}

	protected override bool NeedEndTutorial()
	{
		return (_currentPhase == TutorialPhase.EndTutorial);
	}

	protected override void OnEnd()
	{
		UICamera.genericEventHandler = null;
		UICamera.fixedInputHandler = null;
	}

	void OnClick()
	{
		// Counts only clicks delivered to the current target handler. HideCurrentMessage closes
		// the prompt right away.
		if (UICamera.lastObjectThatReceivedMessage == UICamera.fixedInputHandler)
		{
			_buttonClicked = true;
			HideCurrentMessage();
		}
	}

	void PrepareCurrentPhase()
	{
		switch (_currentPhase)
		{
			case TutorialPhase.OpenPlayDialog:
				UICamera.fixedInputHandler = GetButtonGameObject(playButton);
				break;
			case TutorialPhase.OpenMap:
				UICamera.fixedInputHandler = GetButtonGameObject(openMapButton);
				break;
			case TutorialPhase.OpenMissionInfo:
				UICamera.fixedInputHandler = GetButtonGameObject(openMissionConfigButton);
				break;
			// Leaves fixedInputHandler as it was set for OpenMissionInfo.
			case TutorialPhase.OpenMatesScreen:
				break;
			case TutorialPhase.StartMission:
				UICamera.fixedInputHandler = GetButtonGameObject(configScreen.GetFrameInstance().rightButton.gameObject);
				break;
			case TutorialPhase.EndTutorial:
				UICamera.fixedInputHandler = gameObject;
				break;
		}
		if (_currentPhase != TutorialPhase.EndTutorial)
		{
			ShowMessage((int)_currentPhase);
		}
		// Cleared on every phase change so an earlier click cannot advance the new phase.
		_buttonClicked = false;
	}

	TutorialPhase GetNextPhase()
	{
		// After StartMission this yields EndTutorial, which makes NeedEndTutorial true.
		var nextPhase = _currentPhase + 1;
		return nextPhase;
	}
}
