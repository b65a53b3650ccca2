/*
 * Shows missions grouped into chapters and lets the player pick one. Prepare reads the account,
 * works out the newest unlocked chapter from its last mission and opens that chapter.
 * ActivateChapter swaps chapters through SetChapterActive, which configures the chapter's mission
 * buttons and auto-selects one through OnMissionClick, filling the info panel.
 * OnMissionSelectClick then hands the shown mission id to the config screen. _currentChapterIndex
 * is the shared state, with -1 meaning no chapter is open.
 */
using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameData;

public class MissionsMapScreenUI : SwitchableScreen
{
	private AccountData _account;

	public GameButtonUI[] chapterButtons;

	public GameObject[] chapterScreens;

	public GameObject mapScreen;

	public MissionInfoUI missionInfoScreen;

	public MissionConfigScreenUI missionConfigScreen;

	public GameObject missionInfoHelp;

	public GameObject chapterUnavailable;

	public GameObject missionButtonsRoot;

	/// <summary>
	/// Zero-based index of the open chapter, or -1 until ActivateChapter first runs; OnActivated
	/// checks for -1.
	/// </summary>
	private int _currentChapterIndex = -1;

	/// <summary>
	/// A one-based chapter number, so index _lastAvailableChapter - 1 is the newest unlocked
	/// chapter button.
	/// </summary>
	private int _lastAvailableChapter;

	private List<GameButtonUI> _currentChapterMissions = new List<GameButtonUI>();

	protected override void Prepare()
	{
		Log.Debug("Chapters buttons length = " + chapterButtons.Length);
		for (int i = 0; i < chapterButtons.Length; i++)
		{
			SetChapterActive(i, false);
		}
		_account = ServerRequest.account;
		int lastMissionId = Utils.FindLastMission(_account);
		// A mission id of 0 means there is no last mission, so only chapter 1 opens. A last
		// mission in chapter 3 enables buttons 0 to 2 and opens index 2 below.
		_lastAvailableChapter = ((lastMissionId != 0) ? AbstractDB<MissionsDB, MissionData>.Get(lastMissionId).chapter : 1);
		for (int j = 0; j < chapterButtons.Length; j++)
		{
			chapterButtons[j].SetEnabled(j < _lastAvailableChapter);
			if (j == _lastAvailableChapter - 1)
			{
				OnChapterClick(chapterButtons[j].gameObject);
			}
		}
	}

	private void DragFinished()
	{
	}

	protected override void OnActivated()
	{
		base.OnActivated();
		if (_currentChapterIndex == -1)
		{
			ActivateChapter(_lastAvailableChapter - 1);
		}
	}

	public void OnMissionClick(GameObject levelButton)
	{
		// Button names must be numeric mission ids, because int.Parse throws otherwise.
		int missionId = int.Parse(levelButton.name);
		missionInfoScreen.Setup(missionId);
		GameButtonUI clickedButton = levelButton.GetComponent<GameButtonUI>();
		foreach (GameButtonUI missionButton in _currentChapterMissions)
		{
			missionButton.SetHighlight(missionButton == clickedButton);
		}
	}

	public void OnStubMissionClick(GameObject levelButton)
	{
	}

	public void OnMissionSelectClick()
	{
		missionConfigScreen.Setup(missionInfoScreen.missionId, true);
		ActivateScreen(missionConfigScreen);
	}

	public void OnChapterClick(GameObject chapterButton)
	{
		int chapterIndex = 0;
		GameButtonUI clickedButton = chapterButton.GetComponent<GameButtonUI>();
		for (int i = 0; i < chapterButtons.Length; i++)
		{
			if (chapterButtons[i] == clickedButton)
			{
				chapterIndex = i;
				clickedButton.SetHighlight(true);
			}
			else
			{
				clickedButton.SetHighlight(false);
			}
		}
		ActivateChapter(chapterIndex);
	}

	private void SetChapterActive(int chapterIndex, bool isActive)
	{
		GameButtonUI chapterButton = chapterButtons[chapterIndex];
		chapterButton.SetHighlight(isActive);
		// Panel visibility follows whether the chapter button is enabled, not isActive. A locked
		// chapter shows only the unavailable notice and returns before its screen or mission list
		// is touched.
		bool isEnabled = chapterButton.IsEnabled();
		UIUtils.SetActive(missionButtonsRoot, isEnabled, false);
		UIUtils.SetActive(missionInfoScreen.gameObject, isEnabled, false);
		UIUtils.SetActive(chapterUnavailable, !isEnabled, false);
		if (!isEnabled)
		{
			return;
		}
		GameObject chapterScreen = chapterScreens[chapterIndex];
		UIUtils.SetActive(chapterScreen, isActive, false);
		_currentChapterMissions.Clear();
		if (!isActive)
		{
			return;
		}
		// Each child adds exactly one list entry, so the child index equals the list index. The
		// last child with an active button becomes the default pick, and index 0 is used if none
		// is active.
		int lastVisibleIndex = 0;
		Transform screenTransform = chapterScreen.transform;
		for (int i = 0; i < screenTransform.childCount; i++)
		{
			Transform child = screenTransform.GetChild(i);
			ButtonReference buttonReference = child.GetComponent<ButtonReference>();
			int missionId = int.Parse(child.name);
			buttonReference.instance.GetComponent<MissionButtonUI>().Configure(_account, missionId, true);
			_currentChapterMissions.Add(buttonReference.instance);
			if (buttonReference.instance.gameObject.activeSelf)
			{
				lastVisibleIndex = i;
			}
		}
		if (_currentChapterMissions.Count > 0)
		{
			OnMissionClick(_currentChapterMissions[lastVisibleIndex].gameObject);
		}
	}

	private bool ActivateChapter(int chapterId)
	{
		// Reselecting the open chapter only restores its highlight and returns false, so its
		// mission buttons are not reconfigured.
		if (_currentChapterIndex == chapterId)
		{
			GameButtonUI chapterButton = chapterButtons[chapterId];
			chapterButton.SetHighlight(true);
			return false;
		}
		if (_currentChapterIndex != -1)
		{
			SetChapterActive(_currentChapterIndex, false);
		}
		_currentChapterIndex = chapterId;
		if (_currentChapterIndex != -1)
		{
			SetChapterActive(_currentChapterIndex, true);
		}
		return true;
	}
}
