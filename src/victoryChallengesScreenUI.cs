/*
 * Runs the post-battle results screen as a state machine that moves from challenge results to
 * reward cards, then to special cards, then to a fade-out exit. Init builds the challenge plates
 * or the PvP rating avatar, works out where the XP bar starts and takes a copy of the account
 * cash. Show then starts a chain in which each finished challenge animation calls
 * OnChallengeAnimationFinished for the next completed challenge. Once the challenge queue is
 * empty, the XP skull bar is enabled and fills level by level through SetupCurrentXpBarPercent and
 * OnXpBarValueChange; in PvP it ends with the rating animation. OnContinueClick advances the
 * state, and each cards screen reveals its cards one at a time through OnCardAnimationFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VictoryChallengesScreenUI : MonoBehaviour, CardUI.IListener
{
	public float backgroundAlpha = 0.6f;
	public float challengeAppearDelayIncrement = 0.05f;
	public float challengePlateHeight = 145f;

	public Frame frame;
	public GameObject victoryTopLabel;

	public VictoryChallengeUI challengePrefab;
	public Transform challengesParent;
	public UIScrollView challengesScrollView;

	public UIGridCentered xpSkullGrid;
	public GameObject[] xpSkulls;
	public SmoothValue xpSkullProgressController;
	public GameObject xpSkullEffectPrefab;
	public LevelUpUI levelUp;
	public UILabel levelLabel;

	public UIWidget background;

	public UILabel[] cashLabels = { };

	public CardUI cardPrefab;
	public GameObject cardsWindow;
	public GameObject cardContainer;
	public GameObject boosterContainer;
	public GameObject cardsScrollViewPrefab;

	private UIGridCentered cardsGrid;

	public GameObject skullsTutorial;

	public GameObject fadePanel;

	public GameObject pvpRatingParent;
	public GameObject pvpRatingHolder;
	public PvpRatingAvatar pvpAvatarPrefab;
	private PvpRatingAvatar _pvpAvatar;

	public UILabel pvpRewardLabel;
	public GameObject pvpRewardEffectPrefab;

	public GameObject pvpHitLowLeagueLabel;

	public GameObject screenUiBackPrefab;
	public GameObject screenUiBackEffectPrefab;
	public Vector3 screenUiBackEffectOffset;
	
	public UILabel headerLabel;

	private Queue<VictoryChallengeUI> _challenges = new Queue<VictoryChallengeUI>();
	private SelroVan.QuestEvents.QuestEventManager _questEventManager;
	
	/// <summary>
	/// Element indexes above this value scroll the list by one step; indexes 0 to 3 are shown
	/// without scrolling.
	/// </summary>
	private int _autoScrollElementIndex = 3;
	
	private int _startLevel;
	private int _startXp;
	private int _earnedXp;

	/// <summary>
	/// Index of the last revealed plate or card; it is reset to -1 before each reveal sequence so
	/// the first element becomes 0.
	/// </summary>
	private int _currentScrollElement = 0;

	private Queue<GameObject> _cards = new Queue<GameObject>();
	
	private readonly string SKULLS_TUTORIAL_ID = "Skulls";
	private readonly string CHALLENGES_TUTORIAL_ID = "Challenges";
	private readonly string CARDS_TUTORIAL_ID = "Cards";

	/// <summary>
	/// Copy of the account cash taken in Init before the reward is charged; SetCash writes it back
	/// on continue and after the PvP rating animation.
	/// </summary>
	private int[] _accountCash;
	/// <summary>
	/// Set when a skull segment has nothing to fill, so the end of the skull animation fires at the
	/// next point where the bar is enabled.
	/// </summary>
	private bool _needTriggerEndSkullsAnim = false;
	private int _pvpOldRating;
	private bool _pvpRatingAnimStarted;

	private VictoryChallengesScreenState _state;
	private List<SelroVan.GameData.CardData> _rewardCards;
	private List<SelroVan.GameData.CardData> _randomRewardCards;

    /// <summary>
    /// OnContinueClick moves through these values in declaration order; Exit is final.
    /// </summary>
    public enum VictoryChallengesScreenState
    {
        Challenges,
        Cards,
        SpecialCards,
        Exit
    }

	private string GetTutorialMessage(string tutorialId)
	{
		return string.Concat("VictoryScreen:", tutorialId);
	}

	private void Awake()
	{
		UIUtils.SetActive(challengePrefab.gameObject, false, false);

		// Keeps the single skull from the prefab and clones it up to a fixed ten, the most skulls
		// one level segment can show.
		GameObject originalSkull = xpSkulls[0];
		xpSkulls = new GameObject[10];
		xpSkulls[0] = originalSkull;
		for (int i = 1; i < xpSkulls.Length; i++)
		{
			xpSkulls[i] = UnityEngine.Object.Instantiate<GameObject>(originalSkull);

			// Scale is saved and restored around reparenting so the clones keep the original skull
			// size.
			Vector3 preservedScale = xpSkulls[i].transform.localScale;
			Utils.ParentTo(xpSkulls[i], xpSkullGrid.transform);
			xpSkulls[i].transform.localScale = preservedScale;
		}

		xpSkullGrid.Reposition();


		// Ten pooled effects, one per skull, since SetXpSkullVisible spawns one each time a skull
		// appears.
		SingletonOneScene<SpawnObjectManager>.Instance().CreateObjectsPool(xpSkullEffectPrefab, 10);

		if (IsPvp())
		{
			// Created here because Init sets up this avatar in its PvP branch.
			_pvpAvatar = Utils.InstatiateAndParent<PvpRatingAvatar>(pvpAvatarPrefab, pvpRatingHolder.transform, true);
		}
	}

	public void Init(SelroVan.QuestEvents.QuestEventManager questEventManager, bool isMainMission)
	{
		_questEventManager = questEventManager;

		SelroVan.GameData.AccountData account = ServerRequest.account;
		var reward = _questEventManager.GetReward();

		// The object is activated for the setup below and set inactive again afterwards if it
		// started that way.
		bool enableGoByAwakeFlag = gameObject.activeSelf;
		UIUtils.SetActive(gameObject, true, false);

		if (IsPvp() == false)
		{
			headerLabel.text = LocalizationUtils.LocalizeText("label_mission_objectives");

			var eventsToShow = Utils.GrabQuestEventsWithChallenges(questEventManager, account, true);

			_currentScrollElement = -1;

			Vector3 pos = Vector3.zero;

			int count = 0;
			foreach (var evt in eventsToShow)
			{
				// In a skulls arena every completed event is listed but only the first incomplete
				// one; count grows only for incomplete events.
				if (questEventManager.IsSkullsArena())
				{
					if (!evt.IsComplete())
					{
						if (count++ > 0)
						{
							continue;
						}
					}
				}

				VictoryChallengeUI challenge = UnityEngine.Object.Instantiate<VictoryChallengeUI>(challengePrefab);
				Utils.ParentTo(challenge.gameObject, challengesParent);

				UIUtils.SetActive(challenge.gameObject, true, false);

				challenge.transform.localPosition = pos;
				// Plates are stacked downward, one plate height apart.
				pos.y -= challengePlateHeight;


				// The last argument is true only for the first three plates queued.
				challenge.Init(_questEventManager, evt, isMainMission, _challenges.Count < 3);

				_challenges.Enqueue(challenge);
			}
		}
		else
		{
			_pvpOldRating = account.pvpRating;
			if (reward != null)
			{
				// The rating before the battle is rebuilt by subtracting the reward change, e.g.
				// rating 1020 with change +20 gives 1000, so the avatar can animate from it.
				_pvpOldRating = account.pvpRating - reward.ratingChange;
			}
			int oldPvpPlace = account.legendaryLadderPlace;
			if (SingletonOneScene<GameLogic>.IsExists())
			{
				if (SingletonOneScene<GameLogic>.Instance().pvpOldLegendaryLadderPlace > 0)
				{
					oldPvpPlace = SingletonOneScene<GameLogic>.Instance().pvpOldLegendaryLadderPlace;
				}
			}

			_pvpAvatar.Setup(account.name, _pvpOldRating, oldPvpPlace);
			_pvpAvatar.SetNameVisible(false);
			_pvpAvatar.InitEffects();
			_pvpAvatar.gameObject.SetActive(false);

			pvpRewardLabel.gameObject.SetActive(false);
			// The field now holds the instantiated effect, which OnEndSkullsAnim later activates.
			pvpRewardEffectPrefab = Utils.InstatiateAndParentGO(pvpRewardEffectPrefab, pvpRewardLabel.transform, false);

			if (SingletonOneScene<GameLogic>.IsExists())
			{
				headerLabel.text = LocalizationUtils.LocalizeText(SingletonOneScene<GameLogic>.Instance().IsPlayerWinner() ? "label_victory_fx" : "label_defeat_fx");
			}
		}

		if (enableGoByAwakeFlag == false)
		{
			UIUtils.SetActive(gameObject, false, false);
		}

		challengesScrollView.ResetPosition();

		challengesParent.gameObject.SetActive(false);

		if (!IsPvp())
		{
			float delay = 0.0f;
			foreach (VictoryChallengeUI challenge in _challenges)
			{
				// The laid-out position becomes the tween end point, and each plate starts later
				// than the one before it by challengeAppearDelayIncrement, e.g. 0, 0.05, 0.1 s.
				TweenPosition tweenPosition = challenge.GetComponent<TweenPosition>();
				tweenPosition.SetEndToCurrentValue();
				tweenPosition.ResetToBeginning();
				tweenPosition.delay = delay;
				delay += challengeAppearDelayIncrement;

				// Only the last plate's tween starts the completion chain, after every plate has
				// appeared.
				if (challenge == _challenges.Last())
				{
					tweenPosition.AddOnFinished(new EventDelegate(this, "OnChallengeAnimationFinished"));
				}
			}
		}

		InitXpBar();

		// The copy is taken before ChargeCash, so it holds the cash as it was on entering the
		// screen.
		_accountCash = new int[account.cash.Length];

		Array.Copy(account.cash, _accountCash, _accountCash.Length);

		if (reward != null && reward.cash != null)
		{
			account.ChargeCash(reward.cash);
			if (IsPvp())
			{
				pvpRewardLabel.text = Utils.CashToString(reward.cash);
			}
		}
		else
		{
			// An empty reward text later tells OnEndSkullsAnim not to show the PvP reward.
			pvpRewardLabel.text = string.Empty;
		}

		UpdateCash();

		_state = VictoryChallengesScreenState.Challenges;
	}

	public void UpdateCash(bool withEffect = false)
	{
		int[] accountCash = ServerRequest.account.cash;
		// The label index is used as the cash type index, so there must not be more labels than
		// cash entries.
		for(int i = 0; i < cashLabels.Length; i++)
		{
			UIUtils.UpdateCashLabel(cashLabels[i], accountCash[i], withEffect, i);
		}
	}

	public void Show()
	{
		UIUtils.SetActive(gameObject, true, false);

		// Calls the frame-finished handler directly instead of waiting for an animation.
		OnFrameAnimationFinished();
		
		if (SingletonOneScene<GameLogic>.IsExists())
		{
			SingletonOneScene<GameLogic>.Instance().SetUnitsStatsVisible(false);
			SingletonOneScene<GameLogic>.Instance().gameUi.SetRageProgressVisible(false);
		}

	}

	// use this method for both child and parent buttons
	public void OnContinueClick(GameObject sender)
	{
		// from skulls tutorial
		if (skullsTutorial != null && skullsTutorial.activeSelf)
		{
			// remove tutorial
			UIUtils.SetActive(skullsTutorial, false, false);

			// analytics
			SingletonCrossScene<AnalyticsHelper>.Instance().OnTutorialComplete(GetTutorialMessage(SKULLS_TUTORIAL_ID));
			SingletonCrossScene<AnalyticsHelper>.Instance().OnTutorialStart(GetTutorialMessage(CHALLENGES_TUTORIAL_ID));

			Utils.SetTutorialComplete(SKULLS_TUTORIAL_ID);
		}
		else if (NeedCompleteTutorial(SKULLS_TUTORIAL_ID))
		{
			// While the skulls tutorial is required but its panel is not yet shown, continuing is
			// blocked.
			return;
		}

		// charge unclaimed cash
		ServerRequest.account.SetCash(_accountCash);

		// goto cards screen, if we are on challenges screen
		if (_state == VictoryChallengesScreenState.Challenges)
		{
			// Cleared first so GetRewardCards fills fresh lists.
			_rewardCards = null;
			_randomRewardCards = null;

			// obtain cards from data as a list
			_questEventManager.GetRewardCards(ref _rewardCards, ref _randomRewardCards);

			// go next state
			_state = VictoryChallengesScreenState.Cards;

			// With no cards, InitCardsScreen calls back into this method, so an empty card list
			// skips straight to the next state, possibly all the way to Exit.
			InitCardsScreen(_rewardCards, false);

			if (!Utils.IsTutorialComplete(CHALLENGES_TUTORIAL_ID))
			{
				// analytics
				SingletonCrossScene<AnalyticsHelper>.Instance().OnTutorialComplete(GetTutorialMessage(CHALLENGES_TUTORIAL_ID));
				SingletonCrossScene<AnalyticsHelper>.Instance().OnTutorialStart(GetTutorialMessage(CARDS_TUTORIAL_ID));

				Utils.SetTutorialComplete(CHALLENGES_TUTORIAL_ID);
			}

			return;
		}

		// goto special cards from usual
		if (_state == VictoryChallengesScreenState.Cards)
		{
			_state = VictoryChallengesScreenState.SpecialCards;

			// Special cards use the booster container and get rage fire for legendary cards.
			InitCardsScreen(_randomRewardCards, true);
			if (!Utils.IsTutorialComplete(CARDS_TUTORIAL_ID))
			{
				SingletonCrossScene<AnalyticsHelper>.Instance().OnTutorialComplete(GetTutorialMessage(CARDS_TUTORIAL_ID));
				Utils.SetTutorialComplete(CARDS_TUTORIAL_ID);
			}

			return;
		}

		// "cards" screen done.
		_state = VictoryChallengesScreenState.Exit;
		
		// show fade panel
		UIUtils.SetActive(fadePanel, true, false);

		// The avatar exists only in PvP.
		if (_pvpAvatar != null)
		{
			_pvpAvatar.SetEffectsVisible(false);
		}
	}

	public void OnFadeAnimationFinished()
	{
		// A finished tutorial battle leaves the game scene: online builds clear the account and go
		// through the connection scene, while offline builds load the lobby.
		if (ServerRequest.isTutorial)
		{
			ServerRequest.isTutorial = false;

			// do not reconnect here!
			if (Constants.IS_OFFLINE_BUILD == false)
			{
				ConnectionLogic.shouldClearAccount = true;
				ApplicationWrapper.LoadLevel("ConnectionScene");
			}
			else
			{
				SceneLoaderLogic.LoadScene("Lobby");
			}

			return;
		}

		// Otherwise the battle either exits to the lobby or restarts, depending on where it was
		// started from.
		if (ServerRequest.isPlayingFromLobby)
		{
			SingletonOneScene<GameLogic>.Instance().gameUi.OnExitClick();
		}
		else
		{
			SingletonOneScene<GameLogic>.Instance().gameUi.OnRestartClick();
		}

	}

	public void OnFrameAnimationFinished()
	{
		if (IsPvp() == false)
		{
			challengesParent.gameObject.SetActive(true);
		}
		else
		{
			// PvP has no plates, so it goes straight to the empty-queue branch, which enables the
			// XP bar.
			OnChallengeAppearFinished();
		}
	}

	public void OnChallengeAppearFinished()
	{		
		OnChallengeAnimationFinished();
	}
	
	public void OnChallengeAnimationFinished()
	{
		// Queue empty: the XP bar may now run, any pending end-of-skulls event fires, and the
		// skulls tutorial shows if it is needed.
		if (_challenges.Count == 0)
		{
			xpSkullProgressController.enabled = true;

			if (_needTriggerEndSkullsAnim)
			{
				OnEndSkullsAnim();
				_needTriggerEndSkullsAnim = false;
			}

			if(NeedCompleteTutorial(SKULLS_TUTORIAL_ID))
			{
				UIUtils.SetActive(skullsTutorial, true, false);

				SingletonCrossScene<AnalyticsHelper>.Instance().OnTutorialStart(GetTutorialMessage(SKULLS_TUTORIAL_ID));
				if (!ServerRequest.isOfflinePlay)
				{
					ServerRequest.isTutorial = false;
				}
			}

			return;
		}

		VictoryChallengeUI challenge = null;

		int prevScrollElement = _currentScrollElement;

		// Plates not completed in this battle are skipped but still counted as scroll elements.
		while (_challenges.Count != 0)
		{
			challenge = _challenges.Dequeue();

			_currentScrollElement++;

			if (challenge.isCompleteNow)
			{
				break;
			}
			else
			{
				challenge = null;
			}
		}

		// The loop ends with a null challenge only when the queue is empty, so this recursion
		// lands in the empty-queue branch above.
		if (challenge == null && _challenges.Count == 0)
		{
			OnChallengeAnimationFinished();
			return;
		}


		// Each completed challenge adds its cash reward now, and the labels update with an effect.
		int[] cashReward = _questEventManager.GetCashRewardForQuestEvent(challenge.questEvent);
		if (cashReward != null)
		{
			ServerRequest.account.AddCash(cashReward, AccountUtils.CashOperationType.CompleteMission);
			UpdateCash(true);
		}

		// Passing this method as the callback chains the next completed plate after this
		// animation.
		challenge.StartCompleteAnimation(OnChallengeAnimationFinished);

		// Scrolling moves one plate height, taking 0.1 s per element passed. When the jump started
		// below index 3, only the elements beyond it count, e.g. from 1 to 5 gives 4, trimmed to
		// 2, so 0.2 s.
		int scrollCount = _currentScrollElement - prevScrollElement;

		if (_currentScrollElement > _autoScrollElementIndex)
		{
			if (scrollCount > 1 && prevScrollElement < _autoScrollElementIndex)
			{
				prevScrollElement = _autoScrollElementIndex;
				scrollCount = _currentScrollElement - prevScrollElement;
			}

			challengesScrollView.MoveRelative(new Vector3(0f, challengePlateHeight, 0f), 0.1f * scrollCount);
		}
	}

	public void OnCardAnimationFinished()
	{
		if (_cards.Count == 0)
		{
			return;
		}

		// Called once directly by InitCardsScreen and then at the end of each card's tween, so the
		// cards appear one after another.
		_currentScrollElement++;

		GameObject card = _cards.Dequeue();
		card.gameObject.SetActive(true);

		if (_currentScrollElement > _autoScrollElementIndex)
		{
			
			UIScrollView scrollView = cardsGrid.transform.parent.gameObject.GetComponent<UIScrollView>();
			
			if (scrollView == null)
			{
				return;
			}

			// From the fifth card on, the view shifts left by one grid cell per card.
			float scrollDelta = cardsGrid.cellWidth;
			scrollView.MoveRelative(new Vector3(-scrollDelta, 0f, 0f), 0.2f);
		}
	}

	private void InitXpBar()
	{
		if (_questEventManager.GetReward() == null)
		{
			return;
		}

		SelroVan.GameData.AccountData account = ServerRequest.account;

		// The account already holds the reward, so the start point is found by walking back. E.g.
		// level 5 with 2 XP and 7 earned, with 6 XP needed at level 4: 2 - 7 < 0 gives level 4, 5
		// left to remove and a start of 6; 6 - 5 = 1, so the bar starts at level 4 with 1 XP.
		_startLevel = account.level;
		_startXp = account.heroExperience;
		_earnedXp = _questEventManager.GetReward().xp;

		//correct starting level after quest completion
		while (_startXp - _earnedXp < 0)
		{
			--_startLevel;
			_earnedXp -= _startXp;
			_startXp = OperationsCalculator.GetHeroXpToNextLevel(_startLevel);
		}

		_startXp -= _earnedXp;
		// Earned XP is set back to the full reward for the animation.
		_earnedXp = _questEventManager.GetReward().xp;

		// At max level with no level gained in this battle, the bar starts at the previous level's
		// requirement and gains nothing.
		if (account.IsHeroReachedMaxLevel() && _startLevel == account.level)
		{
			_startXp = OperationsCalculator.GetHeroXpToNextLevel(_startLevel - 1);

			_startLevel = account.level;
			_earnedXp = 0;
		}

        xpSkullProgressController.Init(OnXpBarValueChange);
		xpSkullProgressController.Reset();

		// Passing true leaves the controller disabled until the challenge chain finishes.
		SetupCurrentXpBarPercent(true);
	}

	private void SetupCurrentXpBarPercent(bool disable = false)
	{
		// Negative earned XP means the previous segment did not reach a level-up, so the skull
		// animation ends here.
		if (_earnedXp < 0)
		{
			OnEndSkullsAnim();
			return;
		}

		// Each call fills one level. Continuing the example: level 4, start 1, earned 7 and 6
		// needed gives a target of 6 with 2 left over; the next call at level 5, needing 8,
		// targets 2 and leaves -6, which ends the sequence.
		int xpMaxValue = OperationsCalculator.GetHeroXpToNextLevel(_startLevel);

		int xpSkullsCount = xpSkulls.Length;
		for (int i = 0; i < xpSkullsCount; i++)
		{
			// Only as many skulls as the level needs are active, up to ten.
			xpSkulls[i].SetActive(i < xpMaxValue);
			
			SetXpSkullVisible(xpSkulls[i], false);
		}

		xpSkullGrid.Reposition();
		xpSkullProgressController.Reset();
		xpSkullProgressController.SetStartValue(_startXp);

		int newXpValue = _startXp + _earnedXp;
		newXpValue = Mathf.Clamp(newXpValue, 0, xpMaxValue);

		if (newXpValue != _startXp)
		{
			xpSkullProgressController.SetTargetValue(newXpValue);
		}
		else
		{
			// If the value does not move, the value callback never reaches the target, so the end
			// event is deferred.
			_needTriggerEndSkullsAnim = true;
		}

		levelLabel.text = _startLevel.ToString();

		// XP left over after finishing this level; it is negative when the bar stops partway
		// through the level.
		_earnedXp -= xpMaxValue - _startXp;

		_startXp = 0;
		_startLevel++;

		// Always called with true, so the bar pauses until OnChallengeAnimationFinished or
		// OnLevelUpAnimEnd enables it.
		xpSkullProgressController.enabled = !disable;
	}

	private void OnXpBarValueChange(float value)
	{
		for (int i = 0; i < xpSkulls.Length; i++)
		{
			SetXpSkullVisible(xpSkulls[i], i < value);
		}

		// When the bar reaches a nonzero target the segment is done; a non-negative remainder
		// means a level was gained.
		if ((int)value == (int)xpSkullProgressController.GetTargetValue() && (int)xpSkullProgressController.GetTargetValue() != 0)
		{
			if (_earnedXp >= 0)
			{
				levelUp.Show(_startLevel, OnLevelUpAnimEnd);
			}

			SetupCurrentXpBarPercent(true);
		}
	}

	private void InitCardsScreen(List<SelroVan.GameData.CardData> cards, bool isSpecial)
	{
		// An empty or missing list advances the state through OnContinueClick.
		if (cards == null || cards.Count == 0)
		{
			OnContinueClick(null);
			return;
		}

		challengesParent.gameObject.SetActive(false);
		cardsWindow.SetActive(true);

		// The previous screen's scroll view, which is the grid's parent, is destroyed before a new
		// one is built.
		if (cardsGrid != null)
		{
			UnityEngine.Object.Destroy(cardsGrid.transform.parent.gameObject);
			cardsGrid = null;
			_cards.Clear();
		}

		Transform scrollViewGo = UnityEngine.Object.Instantiate<GameObject>(cardsScrollViewPrefab).transform;
		Utils.ParentTo(scrollViewGo.gameObject, cardsScrollViewPrefab.transform.parent);

		scrollViewGo.gameObject.SetActive(true);
		cardsGrid = scrollViewGo.GetChild(0).GetComponent<UIGridCentered>();

		// Each card is drawn one depth step above the one before it, starting above the
		// background.
		int depth = background.depth;
		float inBoosterCardsDepthDt = 0.5f;

		foreach (SelroVan.GameData.CardData card in cards)
		{
			GameObject wrapper = UnityEngine.Object.Instantiate<GameObject>(isSpecial ? boosterContainer : cardContainer);
			wrapper.SetActive(true);

			CardUI cardUI = UnityEngine.Object.Instantiate<CardUI>(cardPrefab);
			Utils.ParentTo(cardUI.gameObject, wrapper.transform);
			Utils.ParentTo(wrapper, cardsGrid.gameObject.transform);

			cardUI.gameObject.AddComponent<UIDragScrollView>();

			cardUI.SetCard(card);
			cardUI.listener = this;
			if (isSpecial && card.craftGroup == CardManager.CardGroup.Legendary)
			{
				cardUI.SetRageFireVisible(true);
			}

			BoosterCardUI boosterCardUI = wrapper.GetComponent<BoosterCardUI>();
			if (boosterCardUI)
			{
				boosterCardUI.Init();
				// The value passed to Show grows by 0.5 for each booster card.
				boosterCardUI.Show(inBoosterCardsDepthDt, false);
				inBoosterCardsDepthDt += 0.5f;
			}

			UIUtils.SetFixedFontScaleRecursively(cardUI.gameObject);
			UIUtils.IncreaseWidgetDepth(cardUI.gameObject, ++depth);

			_cards.Enqueue(wrapper);
		}

		cardsGrid.RepositionForce();		

		headerLabel.text = LocalizationUtils.LocalizeText("label_victory_receive_cards", cards.Count);

		foreach (GameObject cardGO in _cards)
		{
			// End positions are taken after the forced reposition; the cards start hidden, and the
			// end of each tween reveals the next card.
			TweenPosition tweenPosition = cardGO.GetComponent<TweenPosition>();
			tweenPosition.SetEndToCurrentValue();
			tweenPosition.AddOnFinished(new EventDelegate(this, "OnCardAnimationFinished"));
			cardGO.SetActive(false);
		}

		_currentScrollElement = -1;

		OnCardAnimationFinished();
	}

	public void OnCardClick(CardUI cardUI)
	{
		// Clicking any card acts like the continue button.
		OnContinueClick(cardUI.gameObject);
	}

	private void KillCardsGrid(Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform node = t.GetChild(i);
			UnityEngine.Object.Destroy(node.gameObject);
		}

		t.DetachChildren();
	}

	private void SetXpSkullVisible(GameObject skull, bool visible)
	{
		if (skull == null)
		{
			return;
		}

		Transform skullTransform = skull.transform.FindChild("Skull");

		// Acts only when the state changes, so repeated calls from the per-tick value callback
		// play the tween and spawn an effect once per skull.
		if (skullTransform != null && skullTransform.gameObject.activeSelf != visible)
		{
			UIUtils.SetActive(skullTransform.gameObject, visible, false);

			if (visible)
			{
				UIUtils.PlayTweens(skullTransform.gameObject, true);

				GameObject wrapper = SingletonOneScene<SpawnObjectManager>.Instance().Spawn(xpSkullEffectPrefab);
				Utils.ParentTo(wrapper, skull.transform);
			}
		}
	}

	private void OnLevelUpAnimEnd()
	{
		// Resumes the bar that was paused during the level-up popup.
		xpSkullProgressController.enabled = true;

		if (_needTriggerEndSkullsAnim)
		{
			OnEndSkullsAnim();
			_needTriggerEndSkullsAnim = false;
		}
	}

	private void OnEndSkullsAnim()
	{
		// Runs once in PvP; in PvE it does nothing.
		if (IsPvp() && _pvpRatingAnimStarted == false)
		{
			pvpRatingParent.SetActive(true);

			if (pvpHitLowLeagueLabel != null)
			{
				// The low-league label shows only when the rating did not change and is in the low
				// group.
				if (ServerRequest.account.pvpRating == _pvpOldRating)
				{
					if (SelroVan.GameData.AccountData.IsLowPvpGroup(ServerRequest.account.pvpRating))
					{
						UIUtils.SetActive(pvpHitLowLeagueLabel, true, false);
					}
				}
			}

			UIUtils.SetActive(_pvpAvatar.gameObject, true, false);

			_pvpAvatar.SetRatingWithAnimation(ServerRequest.account.pvpRating, ServerRequest.account.legendaryLadderPlace, delegate
			{
				// After the rating animation, the reward shows only if Init set a reward text, and
				// the cash copy is written back.
				if (!string.IsNullOrEmpty(pvpRewardLabel.text))
				{
					UIUtils.SetActive(pvpRewardLabel.gameObject, true);
					UIUtils.PlayTweens(pvpRewardLabel.gameObject, true);

					pvpRewardEffectPrefab.SetActive(true);

					// charge unclaimed cash
					ServerRequest.account.SetCash(_accountCash);

					UpdateCash(true);
				}
			});

			_pvpRatingAnimStarted = true;
		}
	}

	private bool NeedCompleteTutorial(string tutorialId)
	{
		return ServerRequest.isTutorial && !Utils.IsTutorialComplete(tutorialId);
	}

	private bool IsPvp()
	{
		return ServerRequest.isPvp;
	}

    public void Update()
    {
        // Escape acts like the continue button.
        if (Input.GetKeyDown(KeyCode.Escape))
            OnContinueClick(gameObject);
    }
}
