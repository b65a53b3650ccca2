/*
 * Plays the cards used in a turn as a sequence. AddUsedCard records each card for the big-card
 * view and queues it with its triggered flag. StartAnimation enables Update, which spawns the next
 * queued card whenever no tween or chain effect is running. Each card is instantiated from the
 * prefab, placed one offset further along than the previous card, drawn above it, and animated by
 * its TriggerCardTween, after the chain effect when triggered outside a rage attack. When the
 * queue runs out, spawned cards are destroyed after afterAnimEndShowDuration unless
 * SetCanDestroyAfterAnimationFinish(false) holds them.
 */
using UnityEngine;
using System.Collections;
using SelroVan.GameData;
using System.Collections.Generic;
using System.Linq;

public class UsedCardsUI : MonoBehaviour, CardUI.IListener {

	#region Constants
	
	/// <summary>
	/// Each spawned card's widgets sit this much deeper than the previous card's; the third card
	/// gets +40.
	/// </summary>
	private const int DEPTH_STEP = 20;
	
	#endregion

	#region Serialized fields

	public CardUI cardPrefab;

	public Transform usedCard1;

	public Transform usedCard2;

	public GameObject bigCardContainer;

	public GameObject bigCardMask;

	public float afterAnimEndShowDuration = 0.5f;

	public PopupFxUI chainFx;

	#endregion

	#region Private fields

	private CardUI _bigCard;

	private List<GameObject> _animatedCards = new List<GameObject>();

	private List<CardData> _usedCards = new List<CardData>();

	/// <summary>
	/// Pending cards paired with their triggered flag, consumed one at a time by SpawnCard.
	/// </summary>
	private Queue<KeyValuePair<CardData, bool>> _usedCardsQueue = new Queue<KeyValuePair<CardData, bool>>();

	/// <summary>
	/// Step between card positions, taken from usedCard1 to usedCard2.
	/// </summary>
	private Vector3 _usedCardOffset;

	private Vector3 _lastPosition;

	/// <summary>
	/// Tween of the most recently spawned card. It becomes null only when the queue runs out in
	/// Update or on Clear.
	/// </summary>
	private TriggerCardTween _currentTweener;

	private List<GameObject> _objectsToDelete = new List<GameObject>();

	private float _deleteTimer = 0;

	private int _currentDepth = 0;

	private float _defaultAfterAnimEndShowDuration;

	/// <summary>
	/// While false, Update does not count down to deletion. DestroyCards resets it to true.
	/// </summary>
	private bool _canDestroyCardsAfterAnimationFinish = true;

	private bool _isRageAttack = false;

	#endregion

	#region Unity functions
	
	private void Awake()
	{
		// On a missing field Awake returns early, so the offset, the big card and the chainFx
		// instance are never set up.
		if (cardPrefab == null || 
			usedCard1 == null || 
			usedCard2 == null ||
			chainFx == null)
		{
			Log.Error("Missing fields!");
			return;
		}
		
		// Setup animation params
		_usedCardOffset = usedCard2.localPosition - usedCard1.localPosition;
		_lastPosition = usedCard1.localPosition;

		_defaultAfterAnimEndShowDuration = afterAnimEndShowDuration;

		if (bigCardContainer != null)
		{
			_bigCard = UnityEngine.Object.Instantiate(cardPrefab);
			_bigCard.SetCanRotate(true);
			Utils.ParentTo(_bigCard.gameObject, bigCardContainer.transform);

			bigCardContainer.SetActive(false);
		}

		// Replaces the prefab reference with an instance under this object's parent; later calls
		// act on that instance.
		chainFx = Utils.InstatiateAndParent(chainFx, transform.parent, false);
	}
	
	private void Update()
	{
		// Update switches itself off once no sequence is running and nothing waits for deletion.
		if (_currentTweener == null && _objectsToDelete.Count == 0)
		{
			enabled = false;
			return;
		}
		
		if (!HasAnimatedCard())
		{
			bool isSpawn = SpawnCard();
			
			// Destroy all cards if empty queue
			if (!isSpawn)
			{
				_currentTweener = null;
				
				// Delete cards
				foreach (var card in _animatedCards)
				{
					_objectsToDelete.Add(card);
				}
				
				_animatedCards.Clear();
				_usedCardsQueue.Clear();
				
				// Reset animation params
				_lastPosition = usedCard1.localPosition;
				_currentDepth = 0;
			}
		}
		
		// The delay runs only after the sequence has ended.
		if (_currentTweener == null && _canDestroyCardsAfterAnimationFinish)
		{
			_deleteTimer += Time.deltaTime;
			if (_deleteTimer > afterAnimEndShowDuration)
			{
				DestroyCards();
			}
		}
	}

	#endregion

	#region Public functions

	public void AddUsedCard(CardData card, bool isTriggered)
	{
		if (card == null)
		{
			return;
		}
		
		_usedCards.Add(card);
		_usedCardsQueue.Enqueue(new KeyValuePair<CardData, bool>(card, isTriggered));
		
		// Adding a card immediately destroys cards left over from an earlier sequence and resets
		// the delay timer.
		DestroyCards();
	}

	public bool StartAnimation(bool isRageAttack = false)
	{
		_isRageAttack = isRageAttack;
		// The |= never switches off an already running component. A new card is spawned only when
		// nothing is still animating, and the return value tells whether Update will run.
		enabled |= HasAnimatedCard() || SpawnCard();
		return enabled;
	}
	
	public bool IsAnimEnd()
	{
		// Can be true while finished cards are still on screen awaiting deletion.
		return !HasAnimatedCard() && _usedCardsQueue.Count == 0;
	}

	public bool IsAppearAnimationEnd()
	{
		return _currentTweener == null;
	}
	
	public void Clear()
	{
		_currentTweener = null;
		_usedCards.Clear();
		_usedCardsQueue.Clear();
		
		foreach (var card in _animatedCards)
		{
			// Cards still in the sequence are destroyed at once. Cards already moved to the delete
			// list go through DestroyCards, which also clears their textures.
			UnityEngine.Object.DestroyImmediate(card);
		}
		
		_animatedCards.Clear();
		DestroyCards();
		
		_lastPosition = usedCard1.localPosition;
		_currentDepth = 0;
		_canDestroyCardsAfterAnimationFinish = true;

		chainFx.gameObject.SetActive(false);
		
		enabled = false;
	}

	public void RestoreAfterAnimEndShowDuration()
	{
		afterAnimEndShowDuration = _defaultAfterAnimEndShowDuration;
	}

	public void SetCanDestroyAfterAnimationFinish(bool can)
	{
		_canDestroyCardsAfterAnimationFinish = can;
	}

	public void ShowBigCard(int cardIndex)
	{
		if (bigCardContainer == null)
		{
			return;
		}
		
		// Indexes _usedCards, which keeps every added card until Clear.
		if (cardIndex < 0 || cardIndex >= _usedCards.Count)
		{
			return;
		}
		
		_bigCard.SetCard(_usedCards[cardIndex]);
		SetBigCardVisible(true);
	}

	public void SetBigCardVisible(bool visible)
	{
		if (bigCardContainer == null)
		{
			return;
		}
		
		UIUtils.SetActive(bigCardContainer, visible, true);
		UIUtils.SetActive(bigCardMask, visible);
	}
	
	#endregion

	#region Callbacks
	
	public void OnCardClick(CardUI cardUI)
	{
		if (bigCardContainer == null)
		{
			return;
		}
		
		_bigCard.SetCard(cardUI.GetCard());
		SetBigCardVisible(true);
	}
	
	#endregion
	
	#region Animation
	
	private bool SpawnCard()
	{
		if (_usedCardsQueue.Count == 0)
		{
			return false;
		}

		KeyValuePair<CardData, bool> pair = _usedCardsQueue.Dequeue();
		StartAnimateCard(pair.Key, pair.Value);
		return true;
	}
	
	private void StartAnimateCard(CardData card, bool isTriggered)
	{
		if (card == null)
		{
			return;
		}

		
		CardUI newCard = UnityEngine.Object.Instantiate(cardPrefab);
		newCard.listener = this;
		
		newCard.gameObject.SetActive(true);
		
		var boxCollider = newCard.GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			var center = boxCollider.center;
			center.z = -10f;
			boxCollider.center = center;
		}
		
		_animatedCards.Add(newCard.gameObject);
		
		// Rescale card
		Utils.ParentTo(newCard.gameObject, usedCard1.transform.parent);
		
		newCard.SetCard(card);

		UIUtils.IncreaseWidgetDepth(newCard.gameObject, _currentDepth);
		_currentDepth += DEPTH_STEP;

		// The card stays inactive until StartCurrentTweener, which the chain effect may delay.
		newCard.gameObject.SetActive(false);

		TriggerCardTween tween = newCard.GetComponent<TriggerCardTween>();
		_currentTweener = tween;

		if (isTriggered && !_isRageAttack)
		{
			chainFx.Show(StartCurrentTweener);
		}
		else
		{
			StartCurrentTweener();
		}
	}
	
	private void HideBigCard()
	{
		SetBigCardVisible(false);
	}
	
	private void DestroyCards()
	{
		foreach (var card in _objectsToDelete)
		{
			UIUtils.ClearCardsTextures(card);
			Destroy(card);
		}
		
		_objectsToDelete.Clear();
		
		_deleteTimer = 0;
		_canDestroyCardsAfterAnimationFinish = true;
	}
	
	private bool HasAnimatedCard()
	{
		// An active chain effect counts as busy, so the next card waits for it as well.
		return (_currentTweener != null && !_currentTweener.IsEnd()) || chainFx.gameObject.activeSelf;
	}

	private void StartCurrentTweener()
	{
		if (_currentTweener == null)
		{
			return;
		}

		// The last card in the list is the one just spawned, which owns _currentTweener.
		_animatedCards[_animatedCards.Count - 1].gameObject.SetActive(true);

		_currentTweener.startPosition.x = _lastPosition.x;
		
		_currentTweener.Begin(_lastPosition, usedCard1.transform.localScale);

		// Moves the slot forward; with usedCard1 at x 0 and usedCard2 at x 120, cards land at 0,
		// 120, 240.
		_lastPosition += _usedCardOffset;
	}
	#endregion
}
