/*
 * Runs tutorial sequences, each a list of tutorials played in order, with per-phase and
 * per-sequence progress stored through Utils. Init is retried every Update until it succeeds; it
 * restores each sequence's position, marks finished or outdated ones complete and drops them.
 * Update then processes every sequence until the first whose opening tutorial gets prepared, and
 * from then on only that one until it finishes. Start and end are reported to analytics, and the
 * hardware button tutorial flag is set meanwhile. It also owns the shared hint window and
 * highlight widget.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	[System.Serializable]
	public class TutorialSequence
	{
		/// <summary>
		/// Values are cast to int as the sequence key in every Utils progress call. None turns
		/// saving off.
		/// </summary>
		public enum TutorialIndex
		{
			None = -1,
			Effort = 0,
			EquipDefenceAndChain = 1,
			Disassemble = 2,
			ForgePart1 = 3,
			ForgePart2 = 4,
			Evolve = 5,
			DeckEditor = 6,
			ArmorUpgrade = 7,
			StartMission = 8,
			ThisIsYourDeck = 9,
			TapCardToPutItIntoDeck = 10,
		}
		public TutorialIndex index = TutorialIndex.None;

		public List<AbstractTutorial> tutorials = new List<AbstractTutorial>();
		/// <summary>
		/// Index into tutorials. A value equal to the count means the sequence is finished.
		/// </summary>
		int _currentTutorial;

		public void Init(TutorialManager manager)
		{
			foreach (var tutor in tutorials)
			{
				tutor.Init(manager);
			}
			_currentTutorial = 0;
			if (index != TutorialIndex.None)
			{
				bool isSequenceStarting = true;
				for (int i = 0; i < tutorials.Count; ++i)
				{
					// Counts completed phases rather than a leading run: with phases 0 and 2 done
					// out of 3, _currentTutorial becomes 2.
					bool phaseComplete = Utils.IsTutorialPhaseCompleted((int)index, i);
					// True only if every phase is complete, and also for an empty list.
					isSequenceStarting &= phaseComplete;
					if (phaseComplete)
					{
						++_currentTutorial;
					}
				}
				if (!Utils.IsTutorialCompleted((int)index) && isSequenceStarting)
				{
					Utils.SetTutorialCompleted((int)index);
				}

				// Inside a game, a sequence tied to a mission through lastMissionId is marked
				// complete when the account's last mission differs.
				if (ServerRequest.account != null &&
					SingletonOneScene<GameLogic>.IsExists() &&
					!Utils.IsTutorialCompleted((int)index) &&
					tutorials.Count > 0 &&
					tutorials[0].lastMissionId != -1 &&
					Utils.FindLastMission(ServerRequest.account) != tutorials[0].lastMissionId)
				{
					Utils.SetTutorialCompleted((int)index);
				}

				if (Utils.IsTutorialCompleted((int)index))
				{
					// Forces IsComplete so TutorialManager.Init removes the sequence.
					_currentTutorial = tutorials.Count;
				}
				else if (SingletonOneScene<GameLogic>.IsExists() && !SingletonOneScene<GameLogic>.Instance().IsGameFromSave())
				{
					// A fresh game restarts the sequence from its first tutorial and discards
					// saved phases. A game loaded from save keeps the restored count.
					for (int i = 0; i < tutorials.Count; ++i)
					{
						Utils.SetTutorialPhaseCompleted((int)index, i, false);
					}
					_currentTutorial = 0;
				}
			}
		}

		public void Process()
		{
			if (_currentTutorial >= tutorials.Count)
			{
				return;
			}
			var tutor = tutorials[_currentTutorial];
			tutor.Process();
			// A phase is saved as done as soon as its tutorial is prepared, not when it finishes.
			if (index != TutorialIndex.None && tutor.isPrepared && !Utils.IsTutorialPhaseCompleted((int)index, _currentTutorial))
			{
				Utils.SetTutorialPhaseCompleted((int)index, _currentTutorial, true);
			}
			if (tutor.IsComplete())
			{
				++_currentTutorial;
				if (index != TutorialIndex.None && IsComplete())
				{
					Utils.SetTutorialCompleted((int)index);
					Log.Debug("Tutorial saved: " + index);
				}
				// The next tutorial gets its first Process call in the same frame.
				if (_currentTutorial < tutorials.Count)
				{
					tutorials[_currentTutorial].Process();
				}
			}
		}

		public bool IsComplete()
		{
			return _currentTutorial >= tutorials.Count;
		}

		public bool IsStarted()
		{
			// False for an empty list.
			return tutorials.Count > 0 && tutorials[0].isPrepared;
		}
	}

	public List<TutorialSequence> tutorialSequences = new List<TutorialSequence>();
	public HintUI hintWindowPrefab;
	public GameObject hintWindowRoot;
	public UIWidget highlightPrefab;

	TutorialSequence _currentSequence;
	HintUI _hintWindowInstance;
	UIWidget _highlightInstance;
	bool _isInit;

	void Awake()
	{
		// Created once and shared with all tutorials through GetHintWindow and GetHighlight.
		_hintWindowInstance = Utils.InstatiateAndParent(hintWindowPrefab, hintWindowRoot.transform);
		_highlightInstance = Utils.InstatiateAndParent(highlightPrefab, hintWindowRoot.transform);
	}

	void Start()
	{
		Init();
	}

	void Update()
	{
		// In the lobby, Init stays pending until the account exists.
		Init();
		if (!_isInit)
		{ 
			return;
		}
		if (tutorialSequences.Count == 0)
		{
			enabled = false;
			return;
		}
		if (_currentSequence != null)
		{
			_currentSequence.Process();
			if (_currentSequence.IsComplete())
			{
				// The index is read before removal, so it matches the sequence's list position
				// during the run.
				SingletonCrossScene<AnalyticsHelper>.Instance().OnTutorialComplete(_currentSequence.index, tutorialSequences.IndexOf(_currentSequence));
				SingletonCrossScene<HardwareButtonController>.Instance().isTutorial = false;
				tutorialSequences.Remove(_currentSequence);
				_currentSequence = null;
			}
		}
		else
		{
			// List order decides which sequence wins when several could start in the same frame.
			foreach (var sequence in tutorialSequences)
			{
				sequence.Process();
				if (sequence.IsStarted())
				{
					_currentSequence = sequence;
					SingletonCrossScene<AnalyticsHelper>.Instance().OnTutorialStart(_currentSequence.index, tutorialSequences.IndexOf(_currentSequence));
					SingletonCrossScene<HardwareButtonController>.Instance().isTutorial = true;
					break;
				}
			}
		}
	}

	public HintUI GetHintWindow()
	{
		return _hintWindowInstance;
	}

	public UIWidget GetHighlight()
	{
		return _highlightInstance;
	}

	public TutorialSequence GetTutorialSequence(AbstractTutorial tutorial)
	{
		// Returns the first sequence that lists the tutorial, or null.
		return tutorialSequences.Find(sequence => null != sequence.tutorials.Find(t => t == tutorial));
	}

	void Init()
	{
		if (_isInit)
		{
			return;
		}
		if (SingletonOneScene<LobbyUI>.IsExists() && ServerRequest.account == null)
		{
			return;
		}
		foreach (TutorialSequence sequence in tutorialSequences)
		{
			sequence.Init(this);
		}
		// Completed sequences are dropped here once and never processed.
		tutorialSequences.RemoveAll(o => o.IsComplete());

		_isInit = true;
	}

	bool TutorialContainText(string checkText)
	{
		// Needs _currentSequence to be set.
		var textTutorial = _currentSequence.tutorials.Find(tutor => tutor.messages.Find(m => m.textKey == checkText) != null);
		return textTutorial != null;
	}
}
