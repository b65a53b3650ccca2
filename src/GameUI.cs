/*
 * Runs the in-battle HUD. Awake builds a fixed row of hand-card widgets and the popups. After
 * that, player clicks and key presses become GameLogic calls (use, move, equip, reload, drop
 * cards, end turn), and the hand is redrawn from the current Unit after each one. Selection state
 * is held in _cardIndex, _equipmentSlotIndex and the equip, reload and drop flags, and ResetUnitUI
 * clears the indexes. Update polls the PvP turn timer, the reward popup queue and the keyboard
 * shortcuts every frame. Input is locked by disabling the UICamera while cards animate. Level end,
 * revive, abort and lobby navigation branch on PvP, PvE arena and skulls arena modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SelroVan;
using SelroVan.GameData;
using SelroVan.GameEvents;
using SelroVan.QuestEvents;
using static SelroVan.ServerUnit;

public class GameUI : MonoBehaviour, QuestEventManager.IQuestListener
{
	/// <summary>
	/// Start time handed in from outside before a turn. StartTimer uses it once, minus its delta,
	/// and then zeroes it, so only the next StartTimer call sees it.
	/// </summary>
	public static long timerStartTime;
	public MessageBox messageBox;
	public ProgressDialogUI progressDialog;
	public PopupMessageUI popupMessage;
	public PopupRewardMessageUI popupRewardMessage;

	public GameObject unitControls;
	public GameObject bigCardContainer;
	/// <summary>
	/// Single enlarged card with action buttons, created in Awake. It shows either the selected
	/// hand card or the selected equipped card.
	/// </summary>
	private CardUI _bigCardWithActions;
	public GameObject bigCardButtonClose;
	public GameObject bigCardBackDescription;
	public UILabel bigCardBackDescriptionLabel;
	public GameObject moveButton;
	public GameObject useButton;
	public GameObject equipButton;
	public GameObject reloadButton;
	public GameObject cancelButton;
	public GameObject currentUseCardContainer;
	public UILabel currentUseCardType;
	public GameObject currentUseCardPanel;
	public GameObject currentUseCardCancel;
	/// <summary>
	/// Copy of the card whose use, move, equip or reload is in progress. It is shown in
	/// currentUseCardPanel until the action ends or is cancelled.
	/// </summary>
	private CardUI _currentUseCard;
	public Transform cardsPanel;
	public Transform unitUICardsRoot;
	public GameObject endTurn;
	public GameObject dropCardsButton;
	public GameObject dropCardsConfirmDialog;
	public GameObject dropCardsHintDialog;
	public GameObject endTurnConfirmDialog;
	public GameObject equipConfirmDialog;
	public GameObject reloadHintDialog;
	public GameObject equipHintDialog;
	public GameObject helpDialog;
	public IngameMenu menuDialog;
	public GameObject waitingOpponentAndTimerDialog;
	public Transform popupsRoot;
	public UILabel waitingOpponentAndTimerLabel;
	public EquipSlotUI[] equipSlots;
	public TargetSelectionUI[] targetsIcons;
	public CardUI cardPrefab;
	public SmallCardContainer smallCardContainerPrefab;
	public GameObject defeatDialog;
	public GameObject useReviveRuneDialog;
	public PopupFxUI popupDefeatFx;
	public GameObject reviveButton;
	public GameObject restartButton;
	public GameObject abandonButton;
	public GameObject rewardButton;
	public GameObject difficultyButton;
	public GameObject victoryDialog;
	public PopupFxUI popupVictoryFx;
	public DifficultyScreen difficultyDialog;
	public float victoryScreenShowDuration = 2f;
	public UISprite actionsLeft;
	public UISprite actionsTotal;
	public UILabel actionsLeftLabel;
	public GameObject endTurnButton;
	public GameObject endTurnNormal;
	public GameObject endTurnHighlight;
	public UILabel mainQuestLabel;
	public GameObject mainQuestContainer;
	public GameMessagesManager gameMessage;
	public RageBarUI rageBar;
	public PopupFxUI popupRageFx;
	public PopupFxUI popupOverwatchFx;
	public PopupFxUI popupYourTurnFx;
	public PopupFxUI popupEnemyTurnFx;
	public VictoryChallengesScreenUI victoryChallengeScreen;
	public UsedCardsUI usedCardsUI;
	public UsedCardsUI enemyUsedCardsUI;
	public GameObject gameSpeedButton;
	private GameButtonUI gameSpeedButtonGlow;
	public GameSpeed gameSpeedController;
	public MissionObjectivesUI missinObjectives;
	public GameObject missionObjectivesButton;
	public GameObject settingsMenu;
	public GameObject smallMoveHint;
	public GameObject timerPanel;
	public UILabel timerLabel;
	public UILabel pvpPlayerName;
	public UILabel pvpPlayerEnemyName;
	public UILabel gameSpeedLabel;
	public GameObject skullsPanel;
	public UILabel skullsCounter;
	public GameObject enemyKilledPanel;
	public UILabel enemyKilledCounter;
	/// <summary>
	/// Panel 1 is the unit queue: the next/prev unit keys and the queue methods all read it.
	/// </summary>
	public UnitsInfoPanel[] unitsInfoPanels = new UnitsInfoPanel[2];
	public UnitInfoUI currentUnitUI;
	public GameObject controlPanelRoot;
	public AudioSource onSceneEnd;
	public GameObject unitsInfoRoot;

	
	/// <summary>
	/// Turn timer origin, in the units of GameUtils.CurrentTime. Remaining time is pvpTurnTime
	/// minus the time passed since this value, so moving it forward grants extra time.
	/// </summary>
	private long _timerStart;
	private bool _isAfk;
	
	private QuestEventManager _questManager;

	private UICamera _uiCamera;
	/// <summary>
	/// One container per hand slot, maxHandSize long, reused for the whole battle. Slots beyond the
	/// current hand size are hidden, not destroyed.
	/// </summary>
	private SmallCardContainer[] _cards;
	/// <summary>
	/// Index of the selected hand card, or -1 when none is selected. With -1, SetBigCardVisible and
	/// SetCurrentUseCardVisible treat _equipmentSlotIndex as the selected card instead.
	/// </summary>
	private int _cardIndex = -1;
	private int _equipmentSlotIndex = -1;
	private Unit _unit;
	/// <summary>
	/// True while the player picks a slot for an equip or a reload. _isReloadEquip narrows this to
	/// the reload case.
	/// </summary>
	private bool _isEquipState;
	private bool _isReloadEquip;
	/// <summary>
	/// True while the player picks the two hand cards to drop.
	/// </summary>
	private bool _isDropCardsState;
	private List<int> _selectedCards;
	private bool _isTimerTweenActivated;
	/// <summary>
	/// Receives the index of a clicked target icon, from OnTargetClick.
	/// </summary>
	private UnitSelectLogic _targetsCallback;
	private bool _gameEnded;
	private bool _isVictory;
	/// <summary>
	/// First-in first-out queue of pending game events. ShowGameMessages takes them from index 0.
	/// </summary>
	private List<GameEvent> _gameMessages;
	/// <summary>
	/// Passed to gameMessage.Show for the first message of a batch. It is reset once the queue runs
	/// dry.
	/// </summary>
	private bool _isFirstGameMessage = true;
	/// <summary>
	/// Set when StartTimer is called while the waiting dialog is open. The start countdown calls
	/// StartTimer again when it ends.
	/// </summary>
	private bool _needEnableTimer;
	/// <summary>
	/// Local x positions of the hand slots, filled in Awake. The array holds six entries, so
	/// maxHandSize is expected to be at most six.
	/// </summary>
	private Vector3[] _cardPositions = new Vector3[ 6 ];
	/// <summary>
	/// While true, Update keeps input locked until every card container reports that its animation
	/// has ended.
	/// </summary>
	private bool _waitEndCardsAnim;
	private bool _isWaitingGhostCard;
	/// <summary>
	/// Reward ids wait here until the reward popup is free. UpdateRewardPopupMessage shows them one
	/// at a time.
	/// </summary>
	private Queue<int> popupRewardMessagesQueue = new Queue<int>();
	private bool _pvpStartTimerWasActivated;
	private bool _wantsToSkipGame;

	/// <summary>
	/// Cached result of Utils.FindLastMission, filled on the first NeedShowMoveHint call. It is -1
	/// until then.
	/// </summary>
	private int _lastMissionId = -1;
	
	/// <summary>
	/// Last speed chosen through ChangeSpeed.
	/// </summary>
	private GameSpeed.GameSpeedState _userDefinedGameSpeed;
	private UIGridCentered _actionButtonsGrid;
	
	/// <summary>
	/// Team whose turn popup was shown last. Repeated calls for the same team show nothing.
	/// </summary>
	private int _lastTeamPopupFx = -1;
	
	public float smallCardWidth = 280.0f;
	public float smallCardMoveOffset = 90.0f;
	
	public void Awake()
	{
		_wantsToSkipGame = false;
		// SetLockInput toggles this camera's enabled flag.
		_uiCamera = FindObjectOfType( typeof( UICamera )) as UICamera;
		_bigCardWithActions = UnityEngine.Object.Instantiate( cardPrefab ) as CardUI;
		_bigCardWithActions.transform.parent = bigCardContainer.transform;
		_bigCardWithActions.transform.localPosition = Vector3.zero;
		_bigCardWithActions.transform.localScale = Vector3.one;
		_actionButtonsGrid = useButton.GetComponentInParent<UIGridCentered>();
		// Centres the row on cardsPanel. Example with width 280 and six slots: startOffset = 840,
		// slot 0 sits at 140 - 840 = -700 and slot 5 at 1540 - 840 = 700.
		float startOffset = smallCardWidth * GameParameters.maxHandSize * 0.5f;
		for( int i = 0; i < GameParameters.maxHandSize; i++ )
		{
			_cardPositions[i] = new Vector3(smallCardWidth * (0.5f + i) - startOffset, 0,0);
		}
		_cards = new SmallCardContainer[ GameParameters.maxHandSize ];
		for( int i = 0; i < GameParameters.maxHandSize; i++ )
		{
			// Each container gets a back reference to this UI and its own CardUI instance,
			// parented under cardHolder.
			_cards[i] = UnityEngine.Object.Instantiate( smallCardContainerPrefab ) as SmallCardContainer;
			_cards[i].gameUI = this;
			var trans = _cards[i].transform;
			trans.parent = cardsPanel;
			trans.localScale = Vector3.one;
			trans.localPosition = _cardPositions[ i ];
			_cards[i].card = UnityEngine.Object.Instantiate( cardPrefab ) as CardUI;
			var transform1 = _cards[i].card.transform;
			transform1.parent = _cards[i].cardHolder;
			transform1.localPosition = Vector3.zero;
			transform1.localScale = Vector3.one;
			_cards[i].card.SetUseBigHeader( true );
			_cards[i].card.SetRageFireVisible( false );
			_cards[i].card.DisableDescriptionHints( false );
		}
		_selectedCards = new List<int>();
		_currentUseCard = UnityEngine.Object.Instantiate(cardPrefab) as CardUI;

		Utils.ParentTo( _currentUseCard.gameObject, currentUseCardContainer.transform );
		_gameMessages = new List<GameEvent>();
		// The victory dialog's OK and restart buttons start hidden.
		victoryDialog.transform.FindChild( "OkButton" ).gameObject.SetActive( false );
		victoryDialog.transform.FindChild( "RestartButton" ).gameObject.SetActive( false );
		menuDialog.Init( this );

		// The prefab fields are replaced by instances under popupsRoot. MessageBox and
		// ProgressDialogUI are also registered as their static instances.
		messageBox = Utils.InstatiateAndParent<MessageBox>( messageBox, popupsRoot, false);
		MessageBox.SetInstance( messageBox );
		progressDialog = Utils.InstatiateAndParent<ProgressDialogUI>( progressDialog, popupsRoot, false);
		ProgressDialogUI.SetInstance( progressDialog );
		popupMessage = Utils.InstatiateAndParent<PopupMessageUI>( popupMessage, popupsRoot, false);
		popupRewardMessage = Utils.InstatiateAndParent<PopupRewardMessageUI>( popupRewardMessage, popupsRoot, false);

		// The optional effect popups are only instantiated when assigned. When they are null,
		// ShowPopupRageFx and ShowPopupOverwatchFx call their callback directly, and
		// ShowPopupTeamTurnFx does nothing.
		if (popupRageFx != null)
			popupRageFx = Utils.InstatiateAndParent<PopupFxUI>( popupRageFx, popupsRoot, false);
		if (popupOverwatchFx != null)
			popupOverwatchFx = Utils.InstatiateAndParent<PopupFxUI>( popupOverwatchFx, popupsRoot, false);
		if (popupYourTurnFx != null)
			popupYourTurnFx = Utils.InstatiateAndParent<PopupFxUI>( popupYourTurnFx, popupsRoot, false);
		if (popupEnemyTurnFx != null)
			popupEnemyTurnFx = Utils.InstatiateAndParent<PopupFxUI>( popupEnemyTurnFx, popupsRoot, false);
		// The victory and defeat effects are parented inside their own dialogs, so they show and
		// hide with them.
		popupVictoryFx = Utils.InstatiateAndParent<PopupFxUI>( popupVictoryFx, victoryDialog.transform, true );
		popupDefeatFx = Utils.InstatiateAndParent<PopupFxUI>( popupDefeatFx, defeatDialog.transform, true );
	}
	
	public void Start()
	{
		// Must come before the mode checks below: IsPveArena and IsSkullsArena return false while
		// _questManager is null.
		_questManager = GameLogic.Instance().GetLevel().questEventManager;
		_questManager.SetListener( this );

		if( skullsPanel != null )
		{
			UIUtils.SetActive( skullsPanel, IsSkullsArena(), false );
		}
		// The enemy-kill counter appears only in ordinary missions, not in PvP or either arena.
		UIUtils.SetActive( enemyKilledPanel, !IsSkullsArena() && !IsPvp() && !IsPveArena(), false );
		QuestChanged();
		
		currentUseCardPanel.SetActive( false );
		
		if( IsPvp() && ServerRequest.account != null && ServerRequest.opponentData != null )
		{
			pvpPlayerName.text = ServerRequest.account.name;
			pvpPlayerEnemyName.text = ServerRequest.opponentData.name;
		}
		
		bool isNotTutorial = !ServerRequest.isTutorial;
		// Abort is offered only when playing from the lobby and outside the tutorial.
		menuDialog.SetAbortAvailable( ServerRequest.isPlayingFromLobby && isNotTutorial );
		
		menuDialog.SetRestartAvailable( !IsPvp() && !IsPveArena() && !IsSkullsArena() );
		menuDialog.SetDifficultyAvailable( !IsPvp() && !IsPveArena() && !IsSkullsArena() );
		
		abandonButton.SetActive( !ServerRequest.isTutorial && ServerRequest.isPlayingFromLobby && !IsPvp() && !IsPveArena() && !IsSkullsArena() );
		restartButton.SetActive( !IsPvp() && !IsPveArena() && !IsSkullsArena() );
		
		if( rewardButton )
		{
			rewardButton.SetActive( IsPveArena() || IsSkullsArena() );
		}
		
		// The difficulty button is also hidden when the level is already on Easy.
		bool hasDifficultyButton = !IsPvp() && !IsPveArena() && !IsSkullsArena();
		if( hasDifficultyButton )
		{
			LevelData.Difficulty difficulty = GameLogic.Instance().GetLevel().GetDifficultyLevel();
			hasDifficultyButton = difficulty != LevelData.Difficulty.Easy;
		}
		UIUtils.SetActive( difficultyButton, hasDifficultyButton, false );

		UIUtils.SetActive( pvpPlayerName.gameObject, IsPvp(), true );
		UIUtils.SetActive( pvpPlayerEnemyName.gameObject, IsPvp(), true );
		
		SingletonCrossScene<HardwareButtonController>.Instance().Reset();

		// Without gameMessage the error is logged, and ShowGameMessages later returns false
		// without showing anything.
		if( gameMessage != null )
		{
			gameMessage.Init( _questManager );
		}
		else
		{
			Debug.LogError( "GameUI: gameMessage == null!" );
		}

		if (gameSpeedController != null)
		{
			gameSpeedController.ResetSpeed();
		}

	}
	
	public void Update()
	{
		// Input unlocks only after the camera is disabled and every small card has finished
		// animating. CardsAdded, CardRemoved, CardsRemoved and SetControlsVisible set the waiting
		// flag.
		if(_waitEndCardsAnim && _uiCamera.enabled == false && IsCardAnimationEnd())
		{
			SetLockInput(false);
			_waitEndCardsAnim = false;
		}
		
		if (timerPanel.activeSelf)
		{
			// Example with pvpTurnTime 30000 and 21000 passed: remains is 9000, below the warning
			// threshold of 10000, so the label tween starts. A negative result is clamped to zero
			// for display.
			long passed = GameUtils.CurrentTime() - _timerStart;
			long remains = GameParameters.pvpTurnTime - passed;
			if (remains < 0)
			{
				remains = 0;
			}
			// While 1000 or less remains, AbortLogic is started to stop whatever logic the unit is
			// running.
			if (!IsUnitAbleToRotate())
			{
				StartCoroutine(AbortLogic());
			}
			timerLabel.text = UIUtils.CreateTimeLabel(remains);

			int timerWarning = GameParameters.pvpTurnTime / 3;
			if (!_isTimerTweenActivated && remains < timerWarning)
			{
				_isTimerTweenActivated = true;
				UIUtils.PlayTweens(timerLabel.gameObject, true);
			}
			// If UnitRecievedActionPoints moves the start forward and lifts the remaining time
			// back above a third, the warning tween is reset.
			if (_isTimerTweenActivated && remains > timerWarning)
			{
				_isTimerTweenActivated = false;
				UIUtils.ResetTweens(timerLabel.gameObject, addActiveCheck: false);
			}
		}
		
		UpdateRewardPopupMessage();
		
		KeyboardManager km = KeyboardManager.Instance();
		// Right click and the cancel keys cancel only while the current-use card is showing.
		if (InputManager.Instance().GetRightMouseButtonUp() || Input.GetKeyDown(km.cancel) || Input.GetKeyDown(km.cancelAlt) || Input.GetKeyDown(km.cancelJoy))
		{
			if (_currentUseCard != null && _currentUseCard.gameObject.activeInHierarchy)
			{
				OnCancelLogicClick();
			}
		}

		// Number keys select hand slots 0 to 5. They are ignored while an equip or reload slot is
		// being chosen.
		if (!_isEquipState)
		{
			int indexIfAny = -1;
			if (Input.GetKeyDown(km.selectCard0))
			{
				indexIfAny = 0;
			}
			else if (Input.GetKeyDown(km.selectCard1))
			{
				indexIfAny = 1;
			}
			else if (Input.GetKeyDown(km.selectCard2))
			{
				indexIfAny = 2;
			}
			else if (Input.GetKeyDown(km.selectCard3))
			{
				indexIfAny = 3;
			}
			else if (Input.GetKeyDown(km.selectCard4))
			{
				indexIfAny = 4;
			}
			else if (Input.GetKeyDown(km.selectCard5))
			{
				indexIfAny = 5;
			}
			if (indexIfAny > -1)
			{
				// Blocked when two cards are already chosen for dropping, or when the slot is
				// beyond the hand.
				bool canShow = (_isDropCardsState && _selectedCards.Count >= 2) == false; 
				canShow &= _unit.GetHand().Count > indexIfAny;
				UIPlaySound playSound = _cards[ indexIfAny ].GetComponent<UIPlaySound>();
				if (canShow)
				{
					OnCardClick(indexIfAny);
					if (playSound != null)
					{
						playSound.Play();
					}
				}
			}
		}
		
		// Cycles the camera through the units in panel 1. Equip and reload selection block this.
		bool nextUnitIsPressed = km.IsKeyBindPressed( KeyboardManager.KeyBind.KeyNextUnit );
		bool prevUnitIsPressed = km.IsKeyBindPressed( KeyboardManager.KeyBind.KeyPrevUnit );
		if( !_isEquipState && !_isReloadEquip && ( nextUnitIsPressed || prevUnitIsPressed ) )
		{
			GameLogic gameLogic = GameLogic.Instance();
			if( gameLogic != null )
			{
				GameObject prevObj = null;
				GameObject nextObj = null;
				int selectedUnitIndex = -1;
				int currUnitIndex = 0;
				List<UnitInfoUI> enemies = unitsInfoPanels[ 1 ].GetUnitsUI();
				// Example with units A, B, C and the camera on B: A sets prev and next to A, B
				// marks index 1, and C becomes next, so next is C and prev is A. With the camera
				// on A, prev keeps updating to C and next becomes B, so both directions wrap
				// around.
				foreach( UnitInfoUI unitInfoUI in enemies )
				{
					Unit unit = null;
					if( unitInfoUI.unitStatsUI != null )
					{
						unit = unitInfoUI.unitStatsUI.GetOwner();
					}
					if( unit != null )
					{
						GameObject obj = unit.gameObject;
						if( obj != null )
						{
							if( obj == gameLogic.lastCenterCameraOnObject )
							{
								selectedUnitIndex = currUnitIndex;
							}
							if( selectedUnitIndex <= 0 )
							{
								prevObj = obj;
							}
							if( currUnitIndex == 0 )
							{
								nextObj = obj;
							}
							if( selectedUnitIndex != -1 && selectedUnitIndex + 1 == currUnitIndex )
							{
								nextObj = obj;
							}
						}
					}
					currUnitIndex++;
				}
				// When no unit is currently centred, both keys go to the first unit.
				if( selectedUnitIndex == -1 )
				{
					prevObj = nextObj;
				}
				if( nextObj != null && nextUnitIsPressed )
				{
					gameLogic.CenterCameraOnObject( nextObj, false, true );
				}
				if( prevObj != null && prevUnitIsPressed )
				{
					gameLogic.CenterCameraOnObject( prevObj, false, true );
				}
			}
		}
	}
	
	/// <summary>
	/// True while more than 1000 remains. IsUnitAbleToMove uses a stricter 3000, so rotation stays
	/// allowed a little longer than moving.
	/// </summary>
	public bool IsUnitAbleToRotate()
	{
		long passed = GameUtils.CurrentTime() - _timerStart;
		long remains = GameParameters.pvpTurnTime - passed;
		return (remains > 1000);
	}

	public bool IsUnitAbleToMove()
	{
		long passed = GameUtils.CurrentTime() - _timerStart;
		long remains = GameParameters.pvpTurnTime - passed;
		return (remains > 3000 );
	}
	
	/// <summary>
	/// Locking disables the whole UICamera, so every click on this UI is ignored, not just the
	/// hand. A missing camera makes this a no-op.
	/// </summary>
	public void SetLockInput( bool lockInput )
	{
		if ( _uiCamera == null  )
		{
			return;
		}
		_uiCamera.enabled = !lockInput;
	}
	
	/// <summary>
	/// A null unit is ignored. The big card is hidden without animation, and the end-turn highlight
	/// is cleared here.
	/// </summary>
	public void SetUnit( Unit unit )
	{
		if (unit == null)
		{
			return;
		}
		_unit = unit;
		UIUtils.SetActive( endTurn, true, false );
		UIUtils.SetActive( endTurnNormal, true, false );
		UIUtils.SetActive( endTurnHighlight, false, false );
		SetBigCardVisible( false );
	}

    /// <summary>
    /// The equip flags and the selected card's animation are reset first. After game end the UI is
    /// left as it is, so ResetUnitUI does not bring the controls back.
    /// </summary>
    public void LogicEnded()
    {
        _isEquipState = false;
        _isReloadEquip = false;
        if(_cardIndex != -1 )
        {
            _cards[ _cardIndex ].ResetAnim();   
        }
        if (_gameEnded)
        {
             return;
        }
        ResetUnitUI();
        UIUtils.SetActive( endTurn, true, false );
    }

	/// <summary>
	/// Slides the remaining cards left. Each container from the removed index on animates from the
	/// next slot's position to its own. Example: after removing index 1 from a hand that now holds
	/// 4 cards, containers 1, 2 and 3 slide in from slots 2, 3 and 4.
	/// </summary>
	public void CardRemoved( int cardIndex )
	{
		if(cardIndex < 0 || cardIndex >= GameParameters.maxHandSize)
		{
			return;
		}
		for(int i = cardIndex; i < _unit.GetHand().Count && i + 1 < _cards.Length; i++)
		{
			_cards[ i ].StartMoveAnimation( _cardPositions[ i + 1 ], _cardPositions[ i ]);
		}
		SetLockInput(true);
		_waitEndCardsAnim = true;
	}

	private void CardsRemoved(int[] cards)
	{
		// balancer[i] counts the removed indexes at or before slot i, which is how many places the
		// card now in slot i moved. Example with maxHandSize 6, removed {1,3} and a hand count of
		// 4: balancer is [0,1,1,2], so container 3 animates from container 5's position.
		int[] balancer = new int[ GameParameters.maxHandSize - cards.Length ];
		foreach(int index in cards)
		{
			for(int i = index; i < _unit.GetHand().Count; i++)
			{
				balancer[ i ]++;
			}
		}
		for (int i = 0; i < _unit.GetHand().Count; i++)
		{
			if( balancer[i] == 0 )
			{
				continue;
			}
			_cards[ i ].StartMoveAnimation( _cards[ i + balancer[i] ].transform.localPosition, _cards[ i ].transform.localPosition);
		}
		SetLockInput(true);
		_waitEndCardsAnim = true;
	}
	
	/// <summary>
	/// The last cardsCount slots of the hand play a move animation in place. Nothing happens while
	/// the unit controls are hidden.
	/// </summary>
	public void CardsAdded( int cardsCount )
	{
		if (!unitControls.activeSelf)
		{
			return;
		}
		int index = _unit.GetHand().Count - 1;
		for( int i = 0; i < cardsCount; i++ )
		{
			Vector3 pos = _cards[ index - i ].transform.localPosition;
			_cards[ index - i ].StartMoveAnimation( pos, pos);
		}
		SetLockInput(true);
		_waitEndCardsAnim = true;
	}
	
	/// <summary>
	/// Rebuilds the hand and equipment from _unit and clears both selection indexes. Other flows
	/// call this as their common reset step.
	/// </summary>
	public void ResetUnitUI()
	{
		if (_unit == null)
		{
			return;
		}
		_cardIndex = -1;
		_equipmentSlotIndex = -1;
		var recieveCards = _unit.GetHand();
		var drop = false;
		var enumerator = recieveCards.GetEnumerator();
		foreach (var card in _cards)
		{
			// Containers are filled in order from the hand. Once the enumerator runs out, drop
			// stays true, so MoveNext is not called again and every later slot is hidden.
			if (!drop && enumerator.MoveNext())
			{
				card.SetEnabled(true);
				card.SetVisible(true);
				card.card.SetCard(enumerator.Current);
				card.card.SetDimmed(false);
				card.card.SetRageFireVisible(CardNeedRageFire(card.card.GetCard(), false));
			}
			else
			{
				drop = true;
				card.SetEnabled(false);
				card.SetVisible(false);
			}
		}
		
		foreach( EquipSlotUI equip in equipSlots )
		{
			equip.UpdateEquip( _unit );
			equip.SetRageFireVisible( CardNeedRageFire( _unit.GetCardFromEquipment( equip.index ), true, equip.index ));
		}
		
		// Обновление количества действий
		if( _unit.GetActionsLeft() != 0 )
		{
			UIUtils.SetActive( actionsLeftLabel.gameObject, true, false );
			actionsLeftLabel.text = _unit.GetActionsLeft().ToString();
		}
		else
		{
			UIUtils.SetActive( actionsLeftLabel.gameObject, false, false );
		}
		
		// The drop button's visibility comes from the unit's own rule. OnCancelLogicClick uses
		// HasUsedCards instead.
		UIUtils.SetActive( dropCardsButton, _unit.CanDropCards(), false);

		foreach(TargetSelectionUI icon in targetsIcons)
		{
			icon.SetTarget( null );
		}

		// This only switches the highlight on. SetUnit switches it off again for the next unit.
		if( _unit.GetActionsLeft() == 0 )
		{
			UIUtils.SetActive( endTurnHighlight, true, false );
		}
		
		SetRageProgressVisible(true);
		SetCurrentUseCardVisible(false);
		
		UpdateMoveHint( true );
		currentUnitUI.Setup( _unit );
	}

	/// <summary>
	/// Returns the previous visibility. After game end the controls are forced hidden, and the
	/// speed button is forced hidden in PvP.
	/// </summary>
	public bool SetControlsVisible( bool isVisible, bool hideGameSpeedButton = false )
	{
		if( _gameEnded )
		{
			isVisible = false;
			hideGameSpeedButton = true;
		}
		if ( IsPvp() )
		{
			hideGameSpeedButton = true;
		}
		
		bool wasVisible = unitControls.gameObject.activeSelf;
		UIUtils.SetActive( unitControls, isVisible, false );
		// Showing locks input and sets the waiting flag, so Update unlocks input once the
		// refreshed cards finish animating.
		if( isVisible )
		{
			enabled = true;
			SetLockInput(true);
			ResetUnitUI();
			_waitEndCardsAnim = true;
		}

		// The local flag is false, so the speed button stays hidden and the speed is reset without
		// the label effect on each call.
		bool smallGameSpeedButtonVisible = false;
		UIUtils.SetActive( gameSpeedButton, smallGameSpeedButtonVisible, false );
		if( !smallGameSpeedButtonVisible )
		{
			ResetSpeed( false );
		}
		else if( _userDefinedGameSpeed == GameSpeed.GameSpeedState.Increased && gameSpeedController.IsSpeedNormal())
		{
			gameSpeedController.IncreaseSpeed();
			UpdateSpeedButton();
		}

		SetRageProgressVisible(isVisible);

		return wasVisible;
	}
	
	/// <summary>
	/// Toggles between normal and increased speed and remembers the choice in
	/// _userDefinedGameSpeed.
	/// </summary>
	public void ChangeSpeed()
	{
		if( gameSpeedController.IsSpeedNormal() )
		{
			gameSpeedController.IncreaseSpeed();
			_userDefinedGameSpeed = GameSpeed.GameSpeedState.Increased;
		}
		else
		{
			gameSpeedController.DecreaseSpeed();
			_userDefinedGameSpeed = GameSpeed.GameSpeedState.Normal;
		}
		UpdateSpeedButton();
	}

	/// <summary>
	/// With withEffect true, the glow and the "x N" label are refreshed. Otherwise both are
	/// cleared.
	/// </summary>
	public void ResetSpeed( bool withEffect )
	{
		gameSpeedController.ResetSpeed();
		if (withEffect)
		{
			UpdateSpeedButton();
		}
		else
		{
			ResetSpeedButton();
		}
	}
	
	private void UpdateSpeedButton()
	{
		// The glow component is looked up once and cached on first use.
		if (gameSpeedButtonGlow == null)
		{
			gameSpeedButtonGlow = gameSpeedButton.GetComponentInChildren<GameButtonUI>();
		}
		if (gameSpeedButtonGlow != null)
		{
			gameSpeedButtonGlow.SetHighlight( ! gameSpeedController.IsSpeedNormal() );
		}
		if (gameSpeedLabel != null)
		{
			// The label shows "x " followed by the target speed. Its tweens are reset, then
			// replayed from the start.
			gameSpeedLabel.text = "x " + gameSpeedController.GetTargetSpeed();
			UIUtils.ResetTweens( gameSpeedLabel.gameObject );
			UIUtils.SetActive( gameSpeedLabel.gameObject, true, true );
			UIUtils.PlayTweens(gameSpeedLabel.gameObject, isActiveCheck: true);
		}
	}
	private void ResetSpeedButton()
	{
		if (gameSpeedButtonGlow != null)
		{
			gameSpeedButtonGlow.SetHighlight( false );
		}
		if (gameSpeedLabel != null)
		{
			UIUtils.SetActive( gameSpeedLabel.gameObject, false, true );
		}
	}
	
	public void OnGameSpeedLabelAnimationEnd()
	{
		UIUtils.SetActive( gameSpeedLabel.gameObject, false, true );
	}
	
	public bool IsUnitControlsVisible()
	{
		return (unitControls != null && unitControls.activeInHierarchy);
	}

	/// <summary>
	/// Showing asks GameLogic to update the rage progress for _unit, while hiding acts on the bar
	/// directly. A missing bar makes both a no-op.
	/// </summary>
	public void SetRageProgressVisible(bool visible)
	{
        if (rageBar == null)
        {
            return;
        }
        if (visible)
        {
            GameLogic.Instance().UpdateRageProgress( _unit );    
        }
        else
        {
            rageBar.Hide( false );
        }
	}

    public void SetRageProgress( float ragePercent )
	{
        if( rageBar == null )
		{
			return;
		}
        rageBar.SetRageProgress( ragePercent );
        // The bar's Show call receives whether the unit controls are currently hidden.
        rageBar.Show( !unitControls.activeSelf );
    }

	/// <summary>
	/// Entry point by slot index, used by the number keys. Slots beyond the hand or with a disabled
	/// container are ignored.
	/// </summary>
	public void OnCardClick( int index )
	{
		if (_isDropCardsState && _selectedCards.Count >= 2)
		{
			return;
		}
		if (_unit.GetHand().Count > index && _cards[ index ].enabled)
		{
			OnCardClick(_cards[index]);
		}
	}
	
	/// <summary>
	/// Any running logic or equip choice is cancelled first. In drop mode a click toggles the
	/// card's selection; at two selected cards the other cards are disabled and the confirm dialog
	/// appears. Outside drop mode, clicking the selected card again closes the big card. Clicking
	/// another card hides that small card, restores the previous one and opens the big card.
	/// </summary>
	public void OnCardClick( SmallCardContainer cardButton )
	{
		if( NeedCancelLogic() )
		{
			OnCancelLogicClick();
		}
		int lastCardIndex = _cardIndex;
		_cardIndex = Array.IndexOf( _cards, cardButton );
		if (_isDropCardsState)
		{
			// Removing a selection re-enables every card and returns from the confirm dialog to
			// the hint dialog.
			if (_selectedCards.Contains(_cardIndex))
			{
				_selectedCards.Remove(_cardIndex);
				_cards[_cardIndex].card.SetDimmed(false);
				foreach (var val in _cards)
				{
					val.SetEnabled(true);
				}
				UIUtils.SetActive(dropCardsHintDialog, true, false);
				UIUtils.SetActive(dropCardsConfirmDialog, false, false);
			}
			else
			{
				_selectedCards.Add(_cardIndex);
				_cards[_cardIndex].card.SetDimmed(true);
			}
			if (_selectedCards.Count == 2)
			{
				for (int i = 0; i < _cards.Length; i++)
				{
					if (_selectedCards.Contains(i))
					{
						continue;
					}
					_cards[i].SetEnabled(false);
				}
				UIUtils.SetActive(dropCardsHintDialog, false, false);
				UIUtils.SetActive(dropCardsConfirmDialog, true, false);
			}
		}
		else
		{
			_equipmentSlotIndex = -1;
			// Example: with card 2 selected, clicking 2 again calls OnCancelCardClick. Clicking 4
			// hides container 4, shows container 2 again and opens the big card for 4.
			if (lastCardIndex == _cardIndex)
			{
				OnCancelCardClick();
			}
			else
			{
				_cards[ _cardIndex ].Hide();
				if (lastCardIndex != -1)
				{
					_cards[ lastCardIndex ].Show();
				}
				SetBigCardVisible(true, true);
				SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnCancelCardClick);
			}
		}
	}
	
	public void OnMoveClick()
	{
		// Plays the selected card as a move (asMove true). OnUseCard picks the hand card or the
		// equipped slot from the current selection.
		OnUseCard(true);
	}
	
	public void OnUseClick()
	{
		OnUseCard(false);
		// The back button cancels the started logic.
		SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnCancelLogicClick);
	}
	
	public void OnEquipClick()
	{
		// Enters slot-choice mode for the selected hand card. Every equip slot is highlighted, and
		// the end-turn and drop buttons are hidden until a slot is picked or the choice is
		// cancelled.
		_isEquipState = true;
		SetBigCardVisible(false, false);
		SetCurrentUseCardVisible(true, useType: 2);
		_cards[ _cardIndex ].SetEnabled(false);
		UIUtils.SetActive(endTurn, false, false);		
		UIUtils.SetActive(dropCardsButton, false, false);
		for (int i = 0; i < equipSlots.Length; i++)
		{
			equipSlots[ i ].SetHighlight(true);
		}
		UIUtils.SetActive(equipHintDialog, true, false);
		SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnCancelLogicClick);
    }

	public void OnReloadClick()
	{
		// Like equip mode, but only slots that CanReload accepts for this card are highlighted.
		// The others are disabled.
		_isEquipState = true;
		_isReloadEquip = true;
		SetBigCardVisible(false, false);
		SetCurrentUseCardVisible(true, useType: 3);
		UIUtils.SetActive(endTurn, false, false);
		UIUtils.SetActive(dropCardsButton, false, false);
        _cards[_cardIndex].SetEnabled(false);

		var card = _unit.GetCardFromHand( _cardIndex );
		for( int i = 0; i < equipSlots.Length; i++ )
		{
			if( !_unit.CanReload( card, i ))
			{
				equipSlots[ i ].SetEnabled( false );
			}
			else
			{
				equipSlots[ i ].SetHighlight( true );
			}
		}
		UIUtils.SetActive( reloadHintDialog, true, false );
		SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnCancelLogicClick);
    }

	/// <summary>
	/// Opens the menu with its tweens and lets the back button close it.
	/// </summary>
	public void OnMenuClick()
	{
		UIUtils.SetActive( menuDialog.gameObject, true );
		UIUtils.PlayTweens( menuDialog.gameObject, true, true, true );
		SingletonCrossScene<HardwareButtonController>.Instance().Subscribe( menuDialog.gameObject );
	}
	
	public void OnRotateClick()
	{
		if (GameLogic.Instance().GetCameraMovement() != null)
		{
			// Rotates the camera by 90 when a camera movement exists.
			GameLogic.Instance().GetCameraMovement().Rotate(90, true);
		}
	}
	
	/// <summary>
	/// In drop mode this ends the selection. Otherwise the UI is restored only if GameLogic
	/// cancelled something or an equip choice was open; if neither holds, nothing changes.
	/// </summary>
	public void OnCancelLogicClick()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnCancelLogicClick);
		if (_isDropCardsState)
		{
			EndThrowCards();
			UIUtils.SetActive(endTurn, true, false);
		}
		else
		{
			if (GameLogic.Instance().CancelCurrentLogic() || _isEquipState)
			{
				UIUtils.SetActive(endTurn, true, false);
				if (_cardIndex != -1)
				{
					_cards[_cardIndex].Show();
				}
				_isEquipState = false;
				_isReloadEquip = false;
				// After cancelling, the drop button follows HasUsedCards, so it stays hidden once
				// the unit has used a card.
				UIUtils.SetActive( dropCardsButton, !_unit.HasUsedCards(), false );
				UIUtils.SetActive( reloadHintDialog, false, false );
				UIUtils.SetActive( equipHintDialog, false, false );
				UIUtils.SetActive( equipConfirmDialog, false, false );
				SetCurrentUseCardVisible(false);
				ResetUnitUI();
			}
		}
	}

	/// <summary>
	/// _cardIndex is copied first because ResetUnitUI sets it to -1. The card is hidden, then shown
	/// again by ShowSmallCard after 0.2 seconds.
	/// </summary>
	private void OnCancelCardClick()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnCancelCardClick);
		_equipmentSlotIndex = -1;
		SetBigCardVisible(false, true);
		var cardIndex = _cardIndex;
		ResetUnitUI();
		if (cardIndex != -1)
		{
			_cards[cardIndex].SetVisible(false);
            _cards[cardIndex].SetEnabled(false);
            StartCoroutine(ShowSmallCard(cardIndex));
		}
	}

    /// <summary>
    /// The index is checked again after the wait because the hand can change during it.
    /// </summary>
    private IEnumerator ShowSmallCard(int cardIndex)
	{
        yield return new WaitForSeconds(0.2f);
        if (cardIndex >= 0 && cardIndex < _cards.Length && _cards[cardIndex] != null)
        {
            _cards[cardIndex].SetEnabled(true);
            _cards[cardIndex].Show();
        }
	}
	
	/// <summary>
	/// Asks for confirmation only when actions remain and the setting allows it. Otherwise the turn
	/// passes at once.
	/// </summary>
	public void OnEndTurnClick()
	{
		if (_unit.GetActionsLeft() > 0 && SettingsUI.IsShowEndTurnConfirmation())
		{
			UIUtils.SetActive( endTurnConfirmDialog, true );
			SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnEndTurnCancelClick);
		}
		else
		{
			GameLogic.Instance().PassTurn();
		}
	}
	
	public void OnEndTurnConfirmClick()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnEndTurnCancelClick);
		UIUtils.SetActive( endTurnConfirmDialog, false );
		// Confirming also hides the turn timer.
		timerPanel.SetActive( false );
		GameLogic.Instance().PassTurn();
	}
	
	public void OnEndTurnCancelClick()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnEndTurnCancelClick);
		UIUtils.SetActive( endTurnConfirmDialog, false );
	}
	
	/// <summary>
	/// The first call enters drop mode and disables the equip slots. The second call, made from the
	/// confirm dialog, sends the selected indexes to GameLogic.
	/// </summary>
	public void OnDropCardsClick()
	{
		if (_isDropCardsState)
		{
			// Copied to an array because EndThrowCards clears _selectedCards before CardsRemoved
			// needs the indexes.
			var array = _selectedCards.ToArray();
			GameLogic.Instance().DropCards(array);
			EndThrowCards();
			CardsRemoved( array );
		}
		else
		{
			_isDropCardsState = true;
            Log.Debug("dropCardsHintDialog activated");
            UIUtils.SetActive( dropCardsHintDialog, true, false );
            UIUtils.SetActive(dropCardsButton, false, false);
			UIUtils.SetActive( endTurn, false, false );
			foreach (EquipSlotUI slot in equipSlots)
			{
				slot.SetEnabled(false);
			}
			SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnCancelLogicClick);
		}
	}
	
	public void OnDirectionNorth()
	{
		// Each direction call is skipped when GameLogic has no camera movement.
		var cm = GameLogic.Instance().GetCameraMovement();
		if (cm != null)
		{
			cm.OnDirectionNorth();
		}
	}

	public void OnDirectionEast()
	{
		var cm = GameLogic.Instance().GetCameraMovement();
		if (cm != null)
		{
			cm.OnDirectionEast();
		}
	}

	public void OnDirectionSouth()
	{
		var cm = GameLogic.Instance().GetCameraMovement();
		if (cm != null)
		{
			cm.OnDirectionSouth();
		}
	}

	public void OnDirectionWest()
	{
		var cm = GameLogic.Instance().GetCameraMovement();
		if (cm != null)
		{
			cm.OnDirectionWest();
		}
	}

	public void OnDirectionReset()
	{
		var cm = GameLogic.Instance().GetCameraMovement();
		if (cm != null)
		{
			cm.OnDirectionReset();
		}
	}

	/// <summary>
	/// Leaves drop mode: hides both drop dialogs, clears the selection and rebuilds the hand, which
	/// re-enables cards and slots.
	/// </summary>
	private void EndThrowCards()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnCancelLogicClick);
		UIUtils.SetActive( dropCardsHintDialog, false, false );
		UIUtils.SetActive( dropCardsConfirmDialog, false, false );
		_selectedCards.Clear();
		_isDropCardsState = false;
		ResetUnitUI();
	}

	private void OnEquipSlotClick( GameObject obj )
	{
		// Looks up the EquipSlotUI on the clicked object and forwards it.
		var slot = obj.GetComponent<EquipSlotUI>();
		OnEquipSlotClick(slot);
	}
	
	private void OnEquipSlotClick( EquipSlotUI slot )
	{
		// Running logic is cancelled first, except when this click is the slot choice for an equip
		// or reload.
		if( NeedCancelLogic() && !_isEquipState && !_isReloadEquip )
		{
			OnCancelLogicClick();
		}
		_equipmentSlotIndex = slot.index;
		if (_isEquipState)
		{
			// For a plain equip that must push out equipped cards, a confirmation is asked first.
			// Reloads and free equips go straight to GameLogic.EquipCard with the reload flag.
			if ( !_isReloadEquip && _unit.NeedRemoveEquippedCardsToEquip(_unit.GetHand()[ _cardIndex ], _equipmentSlotIndex))
			{
				UIUtils.SetActive(equipConfirmDialog, true, false);
				UIUtils.SetActive(equipHintDialog, false, false);		
			}
			else
			{
				UIUtils.SetActive(reloadHintDialog, false, false);
				UIUtils.SetActive(equipHintDialog, false, false);		
				GameLogic.Instance().EquipCard( _cardIndex, _equipmentSlotIndex, _isReloadEquip );
            }
        }
		else
		{
			// Outside equip mode the click inspects the equipped card. An empty slot clears the
			// slot index and does nothing else.
			var card = _unit.GetCardFromEquipment(_equipmentSlotIndex);
			if (card == null)
			{
				_equipmentSlotIndex = -1;
				return;
			}
			if (_cardIndex != -1)
			{
				_cards[_cardIndex].Show();
			}
			// Clearing the hand selection makes SetBigCardVisible show the equipped card of
			// _equipmentSlotIndex.
			_cardIndex = -1;
			equipSlots[_equipmentSlotIndex].SetHighlight( true );
			SetBigCardVisible(true, true);
			SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnCancelCardClick);
		}
	}

	public void OnEquipConfirmClick()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnCancelCardClick);
		UIUtils.SetActive( equipConfirmDialog, false, false );
		// Sends a plain equip (reload false) for the pending hand card and slot.
		GameLogic.Instance().EquipCard( _cardIndex, _equipmentSlotIndex, false );
	}
	
	/// <summary>
	/// Returns from the confirmation to the slot-choice hint. Equip mode stays active.
	/// </summary>
	public void OnEquipCancelClick()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnCancelCardClick);
		UIUtils.SetActive( equipConfirmDialog, false, false );
		UIUtils.SetActive( equipHintDialog, true, false );
	}

	public void OnHelpClick()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnHelpCloseClick);
		UIUtils.SetActive( helpDialog );
	}
	
	public void OnHelpCloseClick()
	{
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnHelpCloseClick);
		UIUtils.SetActive( helpDialog, false );
	}

	private void SetBigCardVisible( bool visible, bool withAnim = false )
	{
		// _cardIndex of -1 means an equipped card is shown. The container then moves under
		// unitUICardsRoot at x 0 instead of above the selected hand slot.
		bool equipped = _cardIndex == -1;
		float cardPos = 0.0f; 
		if (!equipped)
		{
			bigCardContainer.transform.SetParent(cardsPanel, false );
			cardPos = _cardPositions[ _cardIndex ].x;
		}
		else
		{
			bigCardContainer.transform.SetParent( unitUICardsRoot, false );
		}
		TweenPosition tw = bigCardContainer.GetComponent<TweenPosition>();
		if (tw != null)
		{
			// Only x of the tween endpoints is replaced, so the rise animation keeps its y and z
			// and plays above the selected slot.
			tw.from = new Vector3( cardPos, tw.from.y, tw.from.z );
			tw.to = new Vector3( cardPos, tw.to.y, tw.to.z );
		}
		UIUtils.SetActive( bigCardContainer, visible, false );
		UIUtils.SetActive( bigCardButtonClose, visible, false );
		_bigCardWithActions.ResetRotation( !visible && withAnim );
		_bigCardWithActions.SetDescriptionHintsVisible( false );

		// Only calls with animation leave the container active. Calls without it deactivate it
		// here.
		if( !withAnim )
		{
			bigCardContainer.SetActive( false );
		}

		if( withAnim && visible )
		{
			UIUtils.PlayTweens( bigCardContainer, true, true );
		}
		if( withAnim )
		{
			UpdateMoveHint( !visible );
		}
		bigCardBackDescription.SetActive( false );
		UIUtils.SetActive( dropCardsButton, !visible );
		
		// Hiding restores the hand row and clears the card image, and returns before any action
		// button is updated.
		if( !visible )
		{
			RestoreCardsPositions( true );
			_bigCardWithActions.HideCardImage();
			return;
		}

		CardData card = equipped ? _unit.GetCardFromEquipment( _equipmentSlotIndex ) : _unit.GetCardFromHand( _cardIndex );
		_bigCardWithActions.SetCard( card );
		
		if( bigCardBackDescription != null )
		{
			bigCardBackDescriptionLabel.text = _bigCardWithActions.GetBacksideInfo();
			// The backside panel appears only when the card has backside text.
			if( bigCardBackDescriptionLabel.text.Length > 0 )
			{
				bigCardBackDescription.SetActive( true );
				UIUtils.PlayTweens( bigCardBackDescription, true, true );
			}
		}

		bool canUse = card.IsUse();
		bool noAmmo = false;
		if( equipped )
		{
			// An equipped card can be used only if it is an active equip and its slot has ammo. An
			// empty slot shows the no-ammo marker instead.
			canUse = card.IsActiveEquip() && _unit.GetEquipment()[ _equipmentSlotIndex ].HasAmmo();
			noAmmo = !_unit.GetEquipment()[ _equipmentSlotIndex ].HasAmmo();
		}
		bool canEquip = !equipped && card.IsEquip();
		bool canReload = false;
		if( !equipped )
		{
			// Reload is offered when at least one slot accepts the card.
			for( int i = 0; i < _unit.GetEquipment().Length; i++ )
			{
				if( _unit.CanReload( card, i ))
				{
					canReload = true;
					break;
				}
			}
			// A hand card spreads its neighbours apart, while an equipped card keeps the row in
			// place.
			DrawCardsApart( true );
		}
		else
		{
			RestoreCardsPositions( true );
		}

		// With no actions left, every action button is hidden. Example: an equipped card with ammo
		// and 2 actions shows only the use button, while the same card with 0 actions shows none.
		bool hasActions = _unit.GetActionsLeft() > 0;
		_bigCardWithActions.SetNoActions( !hasActions );
		{
			_bigCardWithActions.SetNoAmmo(noAmmo && hasActions, card.IsOnlyEquip());
		}
		UIUtils.SetActive( useButton, hasActions && canUse, false );
		UIUtils.SetActive( equipButton, hasActions && canEquip, false );
		UIUtils.SetActive( reloadButton, hasActions && canReload, false );
		UIUtils.SetActive( moveButton, hasActions && !equipped && card.CanBeUsedAsMove(), false );
		
		if( _actionButtonsGrid != null )
		{
			_actionButtonsGrid.Reposition();
		}
		
		// Only the selected slot stays highlighted. With a hand card selected, the slot index is
		// -1, so every slot is unhighlighted.
		for( int i = 0; i < equipSlots.Length; i++ )
		{
			equipSlots[ i ].SetHighlight( i == _equipmentSlotIndex );
		}
	}
	
	/// <summary>
	/// Callers pass useType 0 for move, 1 for use, 2 for equip and 3 for reload. It is forwarded to
	/// localize currentUseCardType.
	/// </summary>
	private void SetCurrentUseCardVisible( bool visible, int useType = 0 )
	{
		if( _currentUseCard == null || currentUseCardPanel == null )
		{
			return;
		}
		
		// The move hint is shown only while no use card is displayed.
		UpdateMoveHint( !visible );

		if( !visible )
		{
			_currentUseCard.HideCardImage();
			UIUtils.SetActive( currentUseCardPanel, false, false );
			return;
		}
		bool equipped = _cardIndex == -1;
		Vector3 pos = currentUseCardPanel.transform.localPosition;
		if(!equipped)
		{
			currentUseCardPanel.transform.SetParent( cardsPanel, false );
			// The panel sits above the hand slot being used, or at x 0 under unitUICardsRoot for
			// an equipped card.
			pos.x = _cardPositions[_cardIndex ].x;
		}
		else
		{
			currentUseCardPanel.transform.SetParent( unitUICardsRoot, false );
			pos.x = 0f;
		}
		currentUseCardPanel.transform.localPosition = pos;
		
		var card = equipped ? _unit.GetCardFromEquipment(_equipmentSlotIndex) : _unit.GetCardFromHand( _cardIndex );
		_currentUseCard.SetCard(card);
		LocalizationUtils.LocalizeLabel( currentUseCardType, useType );

		UIUtils.SetActive( currentUseCardPanel, true, false );
		_currentUseCard.UpdateText();
	}

	/// <summary>
	/// Cards left of the selection move left by smallCardMoveOffset, and cards to the right move
	/// right. Example with offset 90 and card 2 selected: card 0 goes to x0 - 90 and card 4 to x4 +
	/// 90.
	/// </summary>
	private void DrawCardsApart( bool animate = true )
	{
		for( int i = 0; i < GameParameters.maxHandSize; i++ )
		{
			if( i == _cardIndex )
			{
				continue;
			}
			float sign = Mathf.Sign( i - _cardIndex );
			Vector3 start = _cards[ i ].transform.localPosition;
			Vector3 end = _cardPositions[ i ] + new Vector3( smallCardMoveOffset * sign, 0,0);
			_cards[ i ].DrawApart( start, end );
			UIButtonOffset offset = _cards[ i ].GetComponent<UIButtonOffset>();
			if( offset != null )
			{
				// The button's hover offset is rebased on the new spot, so hovering does not snap
				// the card back.
				offset.SetStartPosition( end );
			}
		}
	}

	/// <summary>
	/// Active cards more than 0.1 away from their slot animate back. Inactive cards, and all cards
	/// when animate is false, snap into place.
	/// </summary>
	private void RestoreCardsPositions( bool animate )
	{
		for( int i = 0; i < GameParameters.maxHandSize; i++ )
		{
			if( animate && _cards[ i ].isActiveAndEnabled )
			{
				Vector3 start = _cards[ i ].transform.localPosition;
				Vector3 end = _cardPositions[ i ];
				if( Mathf.Abs( start.x - end.x ) > 0.1f )
				{
					_cards[ i ].DrawApart( start, end );
				}
			}
			else
			{
				_cards[ i ].transform.localPosition = _cardPositions[ i ];
			}
			UIButtonOffset offset = _cards[ i ].GetComponent<UIButtonOffset>();
			if( offset != null )
			{
				offset.SetStartPosition( _cardPositions[ i ] );
			}
		}
	}

	/// <summary>
	/// A selected hand card takes priority over an equipped slot. With neither selected, nothing
	/// happens and no button state changes.
	/// </summary>
	private void OnUseCard( bool asMove )
	{
		if (_cardIndex != -1)
		{
			GameLogic.Instance().UseCard(_cardIndex, asMove );
			_cards[ _cardIndex ].SetEnabled( false );
		}
		else if( _equipmentSlotIndex != -1 )
		{
			GameLogic.Instance().UseEquip( _equipmentSlotIndex );
			equipSlots[ _equipmentSlotIndex ].SetEnabled( false );
		}
		else
		{
			return;
		}
		// The back-button handlers are dropped once the action has been sent.
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnCancelLogicClick);
		SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnCancelCardClick);

		SetBigCardVisible(false);
		SetCurrentUseCardVisible(true, asMove ? 0 : 1);
		UIUtils.SetActive( endTurn, false, false );
		UIUtils.SetActive( dropCardsButton, false, false );
	}
	
	public void ShowLevelEnd( bool victory )
	{
		// The unit panels are hidden and the speed is reset before the end dialogs appear.
		UIUtils.SetActive( unitsInfoRoot, false, true );
		if (gameSpeedController != null)
		{
			gameSpeedController.ResetSpeed();
		}
		OnLevelEnd( victory );
		if( victory )
		{
			// After the victory effect, OnEndShowVictoryScreen opens the challenge screen. After a
			// defeat it is called only in PvP.
			popupVictoryFx.Show( OnEndShowVictoryScreen );
			UIUtils.PlayTweens( victoryDialog, true, true );
			UIUtils.SetActive( victoryDialog );
		} 
		else 
		{
			popupDefeatFx.Show( IsPvp() ? new Action( OnEndShowVictoryScreen ) : null);
			UIUtils.SetActive( defeatDialog );
			UIGridCentered grid = defeatDialog.GetComponentInChildren<UIGridCentered>();
			if( grid != null )
			{
				grid.Reposition();
			}
		}
		
		if( onSceneEnd != null )
		{
			// The end sound volume is the product of the sound-effect and master volumes.
			onSceneEnd.volume = SettingsUI.GetVolume (SettingsUI.SoundType.SoundEffect ) * SettingsUI.GetVolume( SettingsUI.SoundType.Master );
			onSceneEnd.Play();
		}
	}

	private void OnLevelEnd(bool victory)
	{
		// _gameEnded is set before SetControlsVisible, which then forces the controls hidden.
		_gameEnded = true;
		_isVictory = victory;
		SetControlsVisible(false, true);
		SetLockInput(false);
		SetMainObjectiveVisible( false );
		if( mainQuestContainer != null )
		{
			UIUtils.SetActive( mainQuestContainer, false, true );
		}

		missinObjectives.Hide();

		UIUtils.SetActive( controlPanelRoot, false, true );
    }

	/// <summary>
	/// Undoes OnLevelEnd for a revived hero. GameLogic is asked to show the unit controls again.
	/// </summary>
	public void HideLevelEnd()
	{
		_gameEnded = false;
		_isVictory = false;
		SetMainObjectiveVisible( true );
		GameLogic.Instance().SetUnitControlsVisible( true );
		UIUtils.SetActive( victoryDialog, false );
		UIUtils.SetActive( defeatDialog, false );
		UIUtils.SetActive( unitsInfoRoot );
		UIUtils.SetActive( controlPanelRoot );
	}

	public void SetReviveButtonVisible(bool visible )
	{
		if( reviveButton != null )
		{
			reviveButton.SetActive( visible );
		}
		// The defeat dialog's grid is repositioned so its buttons close the gap left by a hidden
		// revive button.
		UIGridCentered grid = defeatDialog.GetComponentInChildren<UIGridCentered>();
		if( grid != null )
		{
			grid.Reposition();
		}
	}
	
	public void SetMenuDialogVisible( bool visible )
	{
		UIUtils.SetActive( menuDialog.gameObject, visible, false );
	}
	
	public void SetObjectivesDialogVisible( bool visible )
	{
		if( missinObjectives != null )
		{
			if( visible )
			{
				OnObjectivesClick();
			}
			else
			{
				missinObjectives.Hide();
			}
		}
	}

	/// <summary>
	/// Toggles the label's parent unless that parent is this object itself, in which case only the
	/// label is toggled.
	/// </summary>
	public void SetMainObjectiveVisible( bool visible )
	{
		if( mainQuestLabel != null )
		{
			if( mainQuestLabel.transform.parent != transform )
			{
				mainQuestLabel.transform.parent.gameObject.SetActive( visible );
			}
			else
			{
				mainQuestLabel.gameObject.SetActive( visible );
			}
		}
	}

	public void OnResumeClick()
	{
		UIUtils.SetActive( menuDialog.gameObject, false, false );
	}

	/// <summary>
	/// Restart works only after the game has ended and never in PvP.
	/// </summary>
	public void OnRestartClick()
	{
		if ( IsPvp() )
		{
			return;
		}
		if ( _gameEnded )
		{
			ServerRequest.RestartGame();
		}
	}

	public void OnReviveClick(GameObject button)
	{
		if ( IsPvp() ) 
		{
			return;
		}
		// With enough currency and a revive dialog present, the dialog opens; the flag passed is
		// false for arenas. Otherwise CheckEnoughCash runs with ReviveConfirmed as its callback.
		int[] cost = OperationsCalculator.GetReviveCost();
		int reviveRunes = OperationsCalculator.GetReviveRunes( cost );
		if( CreditsUtil.HasEnoughCash( cost ) && useReviveRuneDialog )
		{
			ReviveDialogUI useReviveCrystalDialogUi = useReviveRuneDialog.GetComponent<ReviveDialogUI>();
			if( useReviveCrystalDialogUi )
			{
				useReviveCrystalDialogUi.Show(!(GameLogic.Instance().GetLevel().IsArena() || GameLogic.Instance().GetLevel().IsSkullsArena()));
			}
		}
		else
		{
			CreditsUtil.CheckEnoughCash( cost, ReviveConfirmed );
		}
	}
	
	public void OnReviveButtonClick( GameObject button )
	{
		int[] cost = OperationsCalculator.GetReviveCost();
		int reviveRunes = OperationsCalculator.GetReviveRunes( cost );
		CreditsUtil.CheckEnoughCash( cost, ReviveConfirmed );
	}

	public void OnArenaStopClick( GameObject button )
	{
		ServerRequest.EndArenaGame();
	}
	
	/// <summary>
	/// For a non-victory, the level is aborted and the challenge screen shown only if the defeat
	/// dialog is open or the player asked to abandon.
	/// </summary>
	public void OnEndArenaGame()
	{
		if( _isVictory == false )
		{
			if( defeatDialog.activeSelf || _wantsToSkipGame )
			{
				GameLogic.Instance().AbortGame();
				OnEndShowVictoryScreen();
			}
		}
	}

	private void ReviveConfirmed()
	{
		UIUtils.SetActive( useReviveRuneDialog , false);
		SetReviveButtonVisible( false );
		HideLevelEnd();
		ServerRequest.ReviveMainHero();
	}

	/// <summary>
	/// PvP, arena and victory endings go to the lobby. A campaign defeat goes through the abort
	/// flow, which also retires mates.
	/// </summary>
	public void OnExitClick()
	{
		if( _gameEnded )
		{
			if( IsPvp() || IsPveArena() || IsSkullsArena() )
			{
				GoToLobby();
			}
			else if( _isVictory )
			{
				GoToLobby();
			}
			else
			{
				OnAbortConfirmed();
			}
		}
	}

	public void OnDifficultyClick()
	{
		UIUtils.SetActive( defeatDialog, false, false );
		UIUtils.SetActive( difficultyDialog.gameObject );
		difficultyDialog.OnActivated();
	}
	
	public void GoToLobby()
	{
		if (gameSpeedController != null)
		{
			gameSpeedController.ResetSpeed();
		}
		SceneLoaderLogic.LoadScene("Lobby");
	}

	public void OnAbortConfirmed()
	{
		StartCoroutine( OnAbortConfirmedCoroutine() );
	}

	/// <summary>
	/// PvP skips the abort step once the game has ended. Arenas end as a defeat on the server, and
	/// other modes send an abort. Only campaign modes then retire mates, save the account and load
	/// the lobby.
	/// </summary>
	private IEnumerator OnAbortConfirmedCoroutine()
	{
		_wantsToSkipGame = true;
		if( !IsPvp() || !_gameEnded )
		{
			yield return StartCoroutine( AbortLogic() );
			if( IsPveArena() || IsSkullsArena() )
			{
				OnLevelEnd( false );
				ServerRequest.EndArenaGame();
			}
			else
			{
				ServerRequest.AbortGame();
			}
			UIUtils.SetActive( menuDialog.gameObject, false, false );
		}
		if( !IsPvp() && !IsPveArena() && !IsSkullsArena() )
		{
			AccountUtils.RetireMates( ServerRequest.account );
			Utils.SaveAccount();
			GoToLobby();
		}
	}

	/// <summary>
	/// If stopping succeeds, waits frame by frame until the logic processor is idle, then cancels
	/// the current logic either way.
	/// </summary>
	private IEnumerator AbortLogic()
	{
		if( GameLogic.Instance().StopCurrentLogic() )
		{
			UIUtils.SetActive( menuDialog.gameObject, false, false );
			while( GameLogic.Instance().LogicProcessorIsWorking() )
			{
				yield return null;
			}
		}
		GameLogic.Instance().CancelCurrentLogic();
	}
	
	public void OnObjectivesClick()
	{
		if( missinObjectives != null && !IsPvp() && !IsSkullsArena() )
		{
			missinObjectives.Show( _questManager, ServerRequest.missionData.isMainMission );
		}
	}

	/// <summary>
	/// Icons beyond the number of targets are cleared, and none start selected. The rage bar is
	/// hidden while targets are being chosen.
	/// </summary>
	public void SetTargets( Unit[] targets, UnitSelectLogic callback)
	{
		_targetsCallback = callback;
		for( int i = 0; i < targetsIcons.Length; i++ )
		{
			targetsIcons[ i ].SetTarget( i < targets.Length ? targets[ i ] : null );
		}
		TargetSelected( -1 );
        SetRageProgressVisible(false);
	}
	
	public void TargetSelected( int index )
	{
		for( int i = 0; i < targetsIcons.Length; i++ )
		{
			bool selected = i == index;
			targetsIcons[ i ].SetSelected( selected );
		}
	}
	
	public void SelectAllTargets()
	{
		for( int i = 0; i < targetsIcons.Length; i++ )
		{
			targetsIcons[ i ].SetSelected( true );
		}
	}
	
	public void OnTargetClick( GameObject targetButton )
	{
		TargetSelectionUI target = targetButton.GetComponent<TargetSelectionUI>();
		// Array.IndexOf gives -1 when the clicked icon is not in targetsIcons, and that -1 is
		// passed to the callback.
		int index = Array.IndexOf( targetsIcons, target );
		_targetsCallback.UnitSelected( index );
	}

	public void QuestChanged()
	{
		if( _questManager == null )
		{
			return;
		}
		mainQuestLabel.text = string.Empty;
		
		// PvP and skulls arena hide the objective. In the skulls arena the counter reads "x " plus
		// Total_counter, and the effect plays only when that text changes.
		if( IsPvp() || IsSkullsArena())
		{
			SetMainObjectiveVisible( false );

			if( IsSkullsArena() && skullsCounter != null )
			{
				string text = "x " + _questManager.GetGlobalParameterValueByName( "Total_counter" );
				if( text != skullsCounter.text )
				{
					PlaySkullsCounterEffect();
				}

				skullsCounter.text = text;
			}
			
			return;
		}
		if (!IsPveArena() && enemyKilledCounter)
		{
			int killed = _questManager.GetGlobalParameterValueByName( "GUI_E_Killed" );
			int all = _questManager.GetGlobalParameterValueByName( "GUI_E_Count" );
			// Example: 3 killed with a count of 0 reads "3/??". With a count of 8 it reads "3/8".
			string text = string.Format( "{0}/{1}", killed.ToString(), all > 0 ? all.ToString() : "??" );
			enemyKilledCounter.text = text;
			
		}

		SetMainObjectiveVisible( true );
		string labelText = Utils.CreateObjectivesText( _questManager, false );
		mainQuestLabel.text = labelText;
		missinObjectives.UpdateObjectives( _questManager, ServerRequest.missionData.isMainMission );
	}

	public void PlaySkullsCounterEffect()
	{
		var tween = skullsPanel.gameObject.GetComponent<UIPlayTween>();
		if( tween != null )
		{
			tween.Play( true );
		}

		var particle = skullsPanel.gameObject.GetComponentInChildren<ParticleSystem>();
		if( particle != null )
		{
			particle.Play();
		}
	}

	public void EnableEndTurn()
	{
		UIUtils.SetActive( endTurn, true, false );
	}
	
	public void AddGameMessage( GameEvent e )
	{
		_gameMessages.Add( e );
	}
	
	public void UpdateGameMessages()
	{
		ShowGameMessages();
	}

	/// <summary>
	/// Shows one queued message at a time. It is blocked while a message or the reward popup is up,
	/// and unlocks input when a message appears.
	/// </summary>
	public bool ShowGameMessages()
	{
		if( gameMessage == null || IsShowsGameMessage() )
		{
			return false;
		}
		if( _gameMessages.Count == 0 )
		{
			return false;
		}
		
		// Не показываем игровые подсказки, если на экран выводим награду
		if( IsRewardPopupMessageVisible() )
		{
			return false;
		}
		
		GameEvent currMessage = _gameMessages[ 0 ];
		_gameMessages.RemoveAt( 0 );
		gameMessage.Show( currMessage, _isFirstGameMessage );
		_isFirstGameMessage = false;
		SetLockInput( false );
		return true;
	}
	
	public bool IsShowsGameMessage()
	{
		return gameMessage != null && gameMessage.IsEnabled();
	}
	
	public bool NeedShowGameMessage()
	{
		return _gameMessages.Count > 0;
	}

	/// <summary>
	/// The first click finishes a running animation. The next click closes the message and shows
	/// the following one, and an empty queue resets the first-message flag.
	/// </summary>
	public void OnNextGameMessageClick()
	{
		if( gameMessage != null )
		{
			if( gameMessage.IsAnimate() )
			{
				gameMessage.EndAnimation();
				return;
			}
			else
			{
				gameMessage.SetEnabled( false );
			}
		}
		if( !ShowGameMessages() )
		{
			_isFirstGameMessage = true;
		}
	}
	
	public SmallCardContainer[] GetCardsUI()
	{
		return _cards;
	}

	/// <summary>
	/// True only when every container, hidden ones included, reports that its animation has ended.
	/// </summary>
	public bool IsCardAnimationEnd()
	{
		bool isEnd = true;
		foreach(SmallCardContainer card in _cards)
		{
			if( !card.IsAnimationEnd() )
			{
				isEnd = false;
				break;
			}
		}
		return isEnd;
	}
	
	public void AddUsedCard( CardData card, bool isTriggered, bool enemy = false )
	{
		if( card == null )
		{
			return;
		}
        if (!enemy)
        {
            usedCardsUI.AddUsedCard(card, isTriggered);
        }
        else
        {
            enemyUsedCardsUI.AddUsedCard(card, isTriggered);
        }
	}
	
	/// <summary>
	/// Always returns true. The animation runs on in the coroutine.
	/// </summary>
	public bool StartUsedCardsAnimation(bool isRageAttack = false)
	{
		StartCoroutine( UsedCardsAnimation( isRageAttack ));

		return true;
	}
	
	public bool IsUsedCardsAnimationEnd()
	{
		return usedCardsUI.IsAnimEnd() && enemyUsedCardsUI.IsAnimEnd();
	}

	public void ClearUsedCards()
	{
		usedCardsUI.Clear();
		enemyUsedCardsUI.Clear();
	}
	
	/// <summary>
	/// The player's used cards appear first, then the enemy's. Neither set may be destroyed until
	/// both have finished appearing.
	/// </summary>
	private IEnumerator UsedCardsAnimation( bool isRageAttack )
	{
		usedCardsUI.SetCanDestroyAfterAnimationFinish( false );
		usedCardsUI.StartAnimation( isRageAttack );
		while(!usedCardsUI.IsAppearAnimationEnd())
		{
			yield return null;
		}
		
		enemyUsedCardsUI.SetCanDestroyAfterAnimationFinish( false );
		enemyUsedCardsUI.StartAnimation( isRageAttack );
		while(!enemyUsedCardsUI.IsAppearAnimationEnd())
		{
			yield return null;
		}
		usedCardsUI.SetCanDestroyAfterAnimationFinish( true );
		enemyUsedCardsUI.SetCanDestroyAfterAnimationFinish( true );
	}
	
	/// <summary>
	/// Without the popup, the callback runs at once, so callers always get it.
	/// </summary>
	public void ShowPopupRageFx(Action onEndAnimation)
	{
		if( popupRageFx != null )
		{
			popupRageFx.Show (onEndAnimation);
		}
		else if( onEndAnimation != null)
		{
			onEndAnimation();
		}
	}
	
	public void ShowPopupOverwatchFx(Action onEndAnimation)
	{
		if( popupOverwatchFx != null )
		{
			popupOverwatchFx.Show (onEndAnimation);
		}
		else if( onEndAnimation != null)
		{
			onEndAnimation();
		}
	}
	
	/// <summary>
	/// Returns early when either popup is missing. The same team in a row shows nothing, so only a
	/// change of team plays a popup.
	/// </summary>
	public void ShowPopupTeamTurnFx( int team )
	{
		if( popupYourTurnFx == null || popupEnemyTurnFx == null )
		{
			return;
		}
		if( team == _lastTeamPopupFx )
		{
			return;
		}
		PopupFxUI popup = GameLogic.Instance().IsOurTeam( team ) ? popupYourTurnFx : popupEnemyTurnFx;
		popup.Show( null );
		_lastTeamPopupFx = team;
	}

	public void ShowRewardPopupMessage( int rewardId )
	{
		popupRewardMessagesQueue.Enqueue( rewardId );
	}
	
	public bool IsRewardPopupMessageVisible()
	{
		return popupRewardMessage.isActiveAndEnabled;
	}
	
	/// <summary>
	/// Takes at most one reward per call, and only while the popup is hidden. The count of card
	/// items fills the popup text.
	/// </summary>
	public void UpdateRewardPopupMessage()
	{
		if( IsRewardPopupMessageVisible() )
		{
			return;
		}

		if( popupRewardMessagesQueue.Count == 0 )
		{
			return;
		}
		
		
		int rewardId = popupRewardMessagesQueue.Dequeue();

		RewardItemData[] rewards = RewardsDB.GetRewards( rewardId );
		int cardsCount = 0;
		foreach( RewardItemData rewardData in rewards )
		{
			if( rewardData.IsCard() )
			{
				cardsCount++;
			}
		}
		popupRewardMessage.SetupRewards( rewards );
		popupRewardMessage.ShowDialog( false, LocalizationUtils.LocalizeText( "popup_receive_reward_cards", cardsCount ) );
	}

	/// <summary>
	/// Ignored after game end or for a null event. It defaults to the shared reward popup and the
	/// "popup_challenge_complete" text key.
	/// </summary>
	public void ShowChallengeCompletePopupMessage( QuestEvent questEvent, PopupRewardMessageUI messageUI = null, string text = null, bool autohide = true, bool translate = true )
	{
		if( _gameEnded || questEvent == null )
		{
			return;
		}
		
		if( messageUI == null )
		{
			messageUI = popupRewardMessage;
		}

		List<RewardItemData> precalculatedRewards = _questManager.GetPrecalculatedChallengeRewarsdForUserAndChallenge( ServerRequest.account.id, questEvent.challengeId );
		
		messageUI.SetupRewards( questEvent.GetRewards(), questEvent.isReusable, precalculatedRewards );

		messageUI.ShowDialog( translate, text != null ? text : "popup_challenge_complete", autohide );
	}
	
	/// <summary>
	/// True only with full rage and a card with damage that is either a use card or an active equip
	/// whose slot has ammo. An out-of-range slot counts as having no ammo.
	/// </summary>
	private bool CardNeedRageFire( CardData card, bool equipped = false, int equipSlotIndex = -1)
	{
		if( _unit == null || card == null )
		{
			return false;
		}

		bool isActiveEquip = false;
		if( equipped )
		{
			if( equipSlotIndex < _unit.GetEquipment().Length && equipSlotIndex >= 0 )
			{
				EquipmentSlot slot = _unit.GetEquipment()[ equipSlotIndex ];
				isActiveEquip = slot.HasAmmo();
			}
		}
		
		return _unit.IsRageFull() && 
			(card.IsUse() || equipped && card.IsActiveEquip() && isActiveEquip) && 
			card.HasDamage();
	}
	
	private bool NeedCancelLogic()
	{
		return GameLogic.Instance().LogicProcessorIsWorking() || _isEquipState || _isReloadEquip;
	}
	
	public void OnEndShowVictoryScreen()
	{
		// Hides the timer, objectives, end dialogs and control panel, then shows the challenge
		// screen. Nothing happens without that screen.
		if( victoryChallengeScreen != null )
		{
			UIUtils.SetActive( timerPanel , false, true );
			UIUtils.SetActive( mainQuestContainer , false, true );
			UIUtils.SetActive( victoryDialog, false, false );
			UIUtils.SetActive( defeatDialog, false, false );

			victoryChallengeScreen.Init( _questManager, ServerRequest.missionData.isMainMission );
			victoryChallengeScreen.Show();
			if( controlPanelRoot != null )
			{
				UIUtils.SetActive( controlPanelRoot, false, false );
			}
		}
	}

	public void OnSettingsClick()
	{
		UIUtils.SetActive( settingsMenu, true, false );
		SingletonCrossScene<HardwareButtonController>.Instance().Subscribe( settingsMenu );
	}

	public void PrepareTimer(bool isAfk)
	{
		_isAfk = isAfk;
	}
	
	/// <summary>
	/// Deferred while the waiting dialog is open. An externally set start time is used once;
	/// otherwise the start is taken from now minus timerDeltaMs.
	/// </summary>
	public void StartTimer(long timerDeltaMs = 0)
	{
		if ( waitingOpponentAndTimerDialog != null && waitingOpponentAndTimerDialog.gameObject.activeSelf )
		{
			_needEnableTimer = true;
			return;
		}

		if (timerStartTime != 0)
		{
			_timerStart = timerStartTime - timerDeltaMs;
			timerStartTime = 0;
		}
		else
		{
			_timerStart = GameUtils.CurrentTime() - timerDeltaMs;
			if (_isAfk)
			{
				// AFK turns move the start back by pvpTurnTime - pvpAfkTurnTime, so only
				// pvpAfkTurnTime remains.
				_timerStart -= ( GameParameters.pvpTurnTime - GameParameters.pvpAfkTurnTime );
			}
			else
			{
				Unit unit = GameLogic.Instance().GetCurrentUnit();
				// Each action above 2 adds half a turn, and each one below 2 removes half. Example
				// with pvpTurnTime 30000 and 3 actions: the start moves 15000 forward, leaving
				// 45000.
				int passedTime = unit != null ? ( unit.GetActionsLeft() - 2 ) * GameParameters.pvpTurnTime / 2 : 0;
				_timerStart += passedTime;
			}
		}
		_needEnableTimer = false;
		RemoveTimerWarning();
		timerPanel.SetActive( true );
	}
	
	private void RemoveTimerWarning()
	{
		_isTimerTweenActivated = false;
		UIUtils.ResetTweens( timerLabel.gameObject, addActiveCheck: false );
	}
	
	public void StopTimer()
	{
		timerPanel.SetActive( false );
	}
	
	/// <summary>
	/// Each received point adds half a turn. Nothing is added while the timer is hidden or during
	/// an AFK turn.
	/// </summary>
	public void UnitRecievedActionPoints(int pointsCount)
	{
		if (timerPanel.activeSelf == true && !_isAfk)
		{
			_timerStart += ( GameParameters.pvpTurnTime/2 * pointsCount );
			if( _isTimerTweenActivated )
			{
				RemoveTimerWarning();
			}
		}
	}
	
	/// <summary>
	/// The hint applies only early in the mission chain: index 3 or less, including -1 when the
	/// last mission is not found. It also needs a hand with no move card.
	/// </summary>
	public bool NeedShowMoveHint()
	{
		if( _unit == null || _unit.GetServerUnit() == null || ServerRequest.account == null )
		{
			return false;
		}
		if( _lastMissionId == -1 )
		{
			_lastMissionId = Utils.FindLastMission( ServerRequest.account );
		}

		List<int> missionChain = MissionsDB.GetMissionsChain();
		int currentMissionIndex = missionChain.FindIndex(missionId => missionId == _lastMissionId);
		if( currentMissionIndex > 3 )
		{
			return false;
		}

		bool hasMoveCard = _unit.GetHand().Exists( card => card != null && card.IsMove());
		if (hasMoveCard)
		{
			return false;
		}
		return true;
	}

	private void UpdateMoveHint( bool visible )
	{
		if( smallMoveHint == null )
		{
			return;
		}
		bool show = visible && NeedShowMoveHint();
		
		UIUtils.SetActive( smallMoveHint, show, false );
		if (show)
		{
			UIUtils.PlayTweens( smallMoveHint );
		}
	}

	public void ShowWaitingOpponentDialog()
	{
		if( waitingOpponentAndTimerLabel == null )
		{
			return;
		}
		
		UIUtils.SetActive( waitingOpponentAndTimerDialog, true, false );
		waitingOpponentAndTimerLabel.text = LocalizationUtils.LocalizeText( "label_pvp_waiting_opponent");
	}

	/// <summary>
	/// Runs once per instance, and is skipped when the label is missing.
	/// </summary>
	public void ShowPvpStartTimer( float duration )
	{
		if( _pvpStartTimerWasActivated || waitingOpponentAndTimerLabel == null )
		{
			return;
		}
		_pvpStartTimerWasActivated = true;
		UIUtils.SetActive( waitingOpponentAndTimerDialog, true, false );
		StartCoroutine(UpdatePvpStartTimer( duration ));
	}

	/// <summary>
	/// The do-while updates the label at least once, even for a zero duration. Example: 2.3 seconds
	/// left displays 3 after CeilToInt.
	/// </summary>
	private IEnumerator UpdatePvpStartTimer( float duration )
	{
		float timer = duration;
		do
		{
			timer -= Time.deltaTime;
			waitingOpponentAndTimerLabel.text = LocalizationUtils.LocalizeText( "label_pvp_start_timer", Mathf.CeilToInt( timer ) );
			yield return null;
		} while( timer > 0 );
		UIUtils.SetActive( waitingOpponentAndTimerDialog, false, false );
		if( _needEnableTimer )
		{
			StartTimer();
		}
	}

	public bool IsPvpStartTimerWasActivated()
	{
		return _pvpStartTimerWasActivated;
	}

	public void HidePvpStartTimer()
	{
		UIUtils.SetActive( waitingOpponentAndTimerDialog, false, false );
	}

	private bool IsPvp()
	{
		return ServerRequest.isPvp;
	}

	private bool IsPveArena()
	{
		return _questManager != null && _questManager.IsArena();
	}
	
	private bool IsSkullsArena()
	{
		return _questManager != null && _questManager.IsSkullsArena();
	}
	
	/// <summary>
	/// Only team 0 gets a widget when its panel exists. Higher teams return null.
	/// </summary>
	public UnitInfoUI CreateUnitInfoUI( int team, int index, string unitName )
	{
		if( team > unitsInfoPanels.Length || unitsInfoPanels[ team ] == null || team > 0 )
		{
			return null;
		}
		return unitsInfoPanels[ team ].CreateUnitInfoUI( index, unitName);
	}

	/// <summary>
	/// Queue entries always go to panel 1.
	/// </summary>
	public UnitInfoUI CreateUnitInQueue( int index, string unitName )
	{
		return unitsInfoPanels[ 1 ].CreateUnitInfoUI( index, unitName );
	}

	public void KillUnitInfoUI(Unit owner)
	{
		for( int i = 0; i < unitsInfoPanels.Length; i++ )
		{
			if( unitsInfoPanels[ i ] != null )
			{
				unitsInfoPanels[ i ].KillUnitInfoUI(owner);
			}
		}
	}
	
	public void UpdateUnitsQueue( int[] unitsQueue )
	{
		unitsInfoPanels[ 1 ].SortUnitsQueue( unitsQueue );
	}

	public void LoadUnitsQueue()
	{
		unitsInfoPanels[ 1 ].LoadUnitsQueue();
	}

	public void ShowUnitsQueue( bool value )
	{
		UIUtils.SetActive( unitsInfoPanels[ 1 ].gameObject, value, false );
	}

	public void OnDontShowEndTurnConfirmationClick( GameObject sender )
	{
		// Passes the clicked button to SettingsUI, which handles the "don't show" choice for the
		// end-turn confirmation.
		SettingsUI.OnDontShowEndTurnDialogClick( sender.GetComponent< GameButtonUI >() );
	}
}
