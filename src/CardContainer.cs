/*
 * Shows one card slot in a collection view. Init clones the card prefab once, or up to
 * maxCardsInPack times stacked with an offset in pack mode; the first clone becomes the card
 * property used by GetCard, rotation and back-side text. SetCard pushes the same data to every
 * clone, and the count shows either as that many visible clones or as a number label with a normal
 * or empty background. Pointer events toggle the highlight and are forwarded to the click, hold,
 * hover and button callbacks registered through the Set methods. Init runs from Awake, and SetCard
 * does nothing until clones exist.
 */
using System;
using UnityEngine;
using SelroVan.GameData;

public class CardContainer : MonoBehaviour {
	public CardUI			cardPrefab;
	public Transform		cardHolder;
	public Transform		cardPackOffset;
	public GameObject		cardsNumPanel;
	public UILabel			cardsNumLabel;
	public GameObject		cardsNumBackNormal;
	public GameObject		cardsNumBackNoCards;
	public GameObject		cardsNumBackLimit;
	public GameObject       upgradableHighlight;
	/// <summary>
	/// In pack mode, the count is shown by how many stacked clones are visible, and the number
	/// panel is hidden.
	/// </summary>
	public bool				showAmmountAsPack;
	public bool				notIncreaseWidgetDepth;
	public int				maxCardsInPack;
	public GameObject		highligt;
	public float			holdDuration	= 0.3f;
	public GameObject		controlButtonsRoot;
	public GameButtonUI		upgradeModeButton;
	public GameButtonUI		disassembleModeButton;
	public CardUI card {
		get;
		private set;
	}
	public int cardsNum {
		get;
		private set;
	}
	
	/// <summary>
	/// Back-side text panel; it stays hidden whenever its label text is empty.
	/// </summary>
	public GameObject сardBackDescription;
	public UILabel сardBackDescriptionLabel;
	
	private Action<CardContainer> _onClickCallback;
	private Action<CardContainer> _onMouseOverCallback;
	private Action<CardContainer> _onMouseOutCallback;
	private Action<CardContainer, bool>	_onHoldCallback;
	/// <summary>
	/// Every clone made by Init, whose first entry is also the card property; null until Init runs
	/// with a prefab set.
	/// </summary>
	private CardUI[] _cardsArray;
	
	/// <summary>
	/// Set only after the prefab check, so an Init call without a prefab can be retried later.
	/// </summary>
	private bool				_isInited = false;

	private UIFixedRotate	_rotator;
	
	bool					_isHoldTimerStarted;
	float					_holdTimer;
	bool					_ignoreClickCallback;

	private Action<CardContainer> _onUnPressCallback;

	private Action<GameObject>  _onUpgradeButtonClick;
	private Action<GameObject>  _onDisassembleButtonClick;

#region Public methods

	public void Awake() {
		Init();
	}

	public void Init () {
		if (null == cardPrefab) {
			return;
		}
		if (_isInited) {
			return;
		}
		_isInited = true;
		
		// For example, pack mode with maxCardsInPack 3 makes three clones; any other setting makes
		// one.
		int cloneAmount = (showAmmountAsPack && (maxCardsInPack > 0) ? maxCardsInPack : 1);
		_cardsArray = new CardUI[cloneAmount];
		// Each clone i is lowered by i times (prefab depth size + 1). For example, a depth size of
		// 4 gives offsets 0, -5 and -10, so stacked widgets don't interleave.
		int deltaDepth = UIUtils.GetDepthSize(cardPrefab.gameObject) + 1;
		Vector3 cardOffset = Vector3.zero;
		if (cardPackOffset != null) {
			cardOffset = cardPackOffset.localPosition;
		}

		for (int i = 0; i < cloneAmount; i++) {
			CardUI cardClone = (CardUI)UnityEngine.Object.Instantiate(cardPrefab);
			Utils.ParentTo(cardClone.gameObject, cardHolder);
			// Clone i sits at i times the offset; an offset of (2,-2,0) puts the third clone at
			// (4,-4,0).
			cardClone.transform.localPosition = cardOffset * i;
			if (!notIncreaseWidgetDepth) {
				UIUtils.IncreaseWidgetDepth(cardClone.gameObject, -i * deltaDepth);
			}
			_cardsArray[i] = cardClone;
			if (card == null) {
				card = cardClone;
				card.GetComponent<CardUI> ().enabled = true;
			}
		}
		
		if (showAmmountAsPack) {
			UIUtils.SetActive(cardsNumPanel, false);
		}

		// The container's rotator takes over the first clone's rotation target and stops rotating
		// on click. If the clone has no rotator, _rotator is cleared, so SetCanRotate and
		// ResetRotation do nothing.
		_rotator = GetComponent<UIFixedRotate> ();
		if (_rotator != null && card != null) {
			UIFixedRotate cardUIRotator = card.GetComponent<UIFixedRotate> ();
			if (cardUIRotator != null) {
				_rotator.objectToRotate = cardUIRotator.objectToRotate;
				_rotator.SetRotateOnClick(false);
			} else {
				_rotator = null;
			}
		}

		// always should be disabled
		if (highligt != null) {
			highligt.SetActive(false);
		}
		
		if (сardBackDescription != null) {
			сardBackDescription.SetActive(false);
		}
	}

	/// <summary>
	/// Every clone gets the same data. The count is then applied, the back-side text is copied from
	/// the first clone, and the back-side info and control buttons are hidden.
	/// </summary>
	public void SetCard(CardData card, int cardsNum = 1) {
		if (_cardsArray == null) {
			return;
		}

		foreach (CardUI c in _cardsArray) {
			c.SetCard(card);
		}

		SetCardsNum(cardsNum);
		
		if (сardBackDescriptionLabel != null && _cardsArray.Length > 0) {
			сardBackDescriptionLabel.text = _cardsArray [0].GetBacksideInfo();
		}
		
		ShowBacksideInfo(false);
		ShowControlButtons (false);
	}


	public CardData GetCard () {
		if (card == null) {
			return null;
		} else {
			return card.GetCard();
		}
	}
	
	/// <summary>
	/// The limit background overrides the others. Hiding it restores the normal or no-cards
	/// background from the current count.
	/// </summary>
	public void SetLimitCardsVisible(bool visible) {
		if (cardsNumBackLimit == null) {
			return;
		}
		
		UIUtils.SetActive(cardsNumBackLimit, visible);
		if (visible) {
			UIUtils.SetActive(cardsNumBackNoCards, false);
			UIUtils.SetActive(cardsNumBackNormal, false);
		} else {
			UpdateCardsNumBack();
		}
	}

	public void IncreaseCardsNum() {
		SetCardsNum(cardsNum + 1);
	}

	/// <summary>
	/// Returns false and keeps the count when it is already zero.
	/// </summary>
	public bool DecreaseCardsNum() {
		return SetCardsNum(cardsNum - 1);
	}

	/// <summary>
	/// Negative values are rejected. For example, 2 in pack mode with three clones shows the first
	/// two and hides the third's image.
	/// </summary>
	public bool SetCardsNum(int newCardsNum) {
		if (newCardsNum < 0) {
			return false;
		}
		
		cardsNum = newCardsNum;
		
		if (showAmmountAsPack) {
			SetPackCardsCount(cardsNum);
		} else {
			SetCardsNumLabelValue (cardsNum);
		}
		
		return true;
	}
	
	public void SetListener(Action< CardContainer > onClickCallback) {
		_onClickCallback = onClickCallback;
	}
	
	public void SetHoldListener(Action<CardContainer, bool> onHoldCallback) {
		_onHoldCallback = onHoldCallback;
	}
	
	public void SetUnPressListener(Action<CardContainer> onUnPressCallback) {
		_onUnPressCallback = onUnPressCallback;
	}
	
	public void SetOnMouseOverListener(Action<CardContainer> onMouseOverCallback) {
		_onMouseOverCallback = onMouseOverCallback;
	}
	
	/// <summary>
	/// Stores the handler separately from the mouse-over handler; it is called when the pointer
	/// leaves the slot.
	/// </summary>
	public void SetOnMouseOutListener(Action<CardContainer> onMouseOutCallback) {
		_onMouseOutCallback = onMouseOutCallback;
	}
	
	public void SetUpgradeModeCallback(Action<GameObject> onUpgradeButtonClick)	{
		_onUpgradeButtonClick = onUpgradeButtonClick;
	}

	public void SetDisassembleModeCallback(Action<GameObject> onDisassembleButtonClick) {
		_onDisassembleButtonClick = onDisassembleButtonClick;
	}
	
	public void OnUpgradeButtonClick(GameObject sender) {
		if (_onUpgradeButtonClick != null) {
			_onUpgradeButtonClick (sender);
		}
	}

	public void OnDisassembleButtonClick(GameObject sender) {
		if (_onDisassembleButtonClick != null) {
			_onDisassembleButtonClick (sender);
		}
	}

	/// <summary>
	/// Fires only on the frame the left button is released, so this method does nothing when
	/// triggered at any other time.
	/// </summary>
	public void OnCardClick () {
		if (Input.GetMouseButtonUp(0) && _onClickCallback != null) {
			_onClickCallback(this);
		}
	}
	
	public void ShowBacksideInfo(bool show = true) {
		if (сardBackDescription != null) {
			// Shown only when the label has text; show set to false always hides it.
			if (сardBackDescriptionLabel.text.Length > 0 && show) {
				сardBackDescription.SetActive(true);
				UIUtils.PlayTweens(сardBackDescription);
			} else {
				сardBackDescription.SetActive(false);
			}
		}
	}
	
	public void ShowControlButtons (bool show = true) {
		if (controlButtonsRoot != null) {
			controlButtonsRoot.SetActive(show);
			if (show) {
				UIUtils.PlayTweens(controlButtonsRoot);
			}
		}
	}

#endregion

#region UI callbacks
	/// <summary>
	/// isPressed is not read. On both press and release, the hold callback gets true while the
	/// right mouse button is down and false otherwise.
	/// </summary>
	void OnPress (bool isPressed) {
		if (_onHoldCallback != null) {
			if (Input.GetMouseButton(1)) {
				_onHoldCallback(this, true);
			} else {
				_onHoldCallback(this, false);
			}
		}
	}
	
	/// <summary>
	/// Dragging out counts as a release plus the pointer leaving the slot.
	/// </summary>
	void OnDragOut () {
		OnPress(false);
		OnMouseOut();
	}

	void OnDragOver() {
		OnMouseOver();
	}
	
	void OnMouseOver() {
		if (highligt != null) {
			UIUtils.SetActive(highligt, true);
		}

		if (_onMouseOverCallback != null) {
			_onMouseOverCallback(this);
		}
	}
	
	void OnMouseOut() {
		if (highligt != null) {
			UIUtils.SetActive(highligt, false);
		}

		if (_onMouseOutCallback != null) {
			_onMouseOutCallback(this);
		}
	}
	#endregion

#region Utility methods
	private void SetCardsNumLabelValue(int num) {
		if (cardsNumLabel != null) {
			cardsNumLabel.text = num.ToString();
		}
		UpdateCardsNumBack();
	}

	/// <summary>
	/// Clones from index cardsNum on are deactivated and their images hidden.
	/// </summary>
	private void SetPackCardsCount (int cardsNum) {
		for (int i = 0; i < _cardsArray.Length; ++i) {
			bool isActive = (i < cardsNum);
			UIUtils.SetActive(_cardsArray[i].gameObject, isActive);
			if (!isActive) {
				_cardsArray[i].HideCardImage();
			}
		}
	}
	
	/// <summary>
	/// The no-cards background is used only when the count is zero and that object is set;
	/// otherwise the normal one is shown.
	/// </summary>
	private void UpdateCardsNumBack() {
		if (cardsNum == 0 && cardsNumBackNoCards != null) {
			UIUtils.SetActive(cardsNumBackNoCards, true);
			UIUtils.SetActive(cardsNumBackNormal, false);
		} else {
			UIUtils.SetActive(cardsNumBackNoCards, false);
			UIUtils.SetActive(cardsNumBackNormal, true);
		}
	}
#endregion
	
	/// <summary>
	/// Needs both the card and a rotator linked in Init; otherwise nothing changes.
	/// </summary>
	public void SetCanRotate(bool canRotate) {
		if (card != null && _rotator != null) {
			card.SetCanRotate(canRotate);
			_rotator.enabled = canRotate;
		} 
	}

	/// <summary>
	/// Acts only while the rotator is enabled: it calls the rotator's OnEnable directly, then
	/// resets the card's own rotation.
	/// </summary>
	public void ResetRotation() {
		if (_rotator != null && _rotator.enabled) {
			_rotator.OnEnable();
			card.ResetRotation(false);
		} 
	}

	public void SetUpgradable(bool value) {
		UIUtils.SetActive(upgradableHighlight, value);
        
        if (upgradeModeButton != null) {
            upgradeModeButton.SetEnabled(value);
        }
	}

        public void SetDisassemblable(bool value) {
		if (disassembleModeButton != null) {
			disassembleModeButton.SetEnabled(value);
		}
        }
    
	/// <summary>
	/// The upgradable state is read back from the highlight's active flag, which SetUpgradable
	/// sets.
	/// </summary>
	public bool IsUpgradable() {
		return (upgradableHighlight != null && upgradableHighlight.activeSelf);
	}

	/// <summary>
	/// Applies to every clone, so a whole pack dims or shows as depleted together.
	/// </summary>
	public void SetDimmed(bool isDimmed) {
		Array.ForEach(_cardsArray, o => o.SetDimmed(isDimmed));
	}

	public void SetDepleted(bool isDepleted) {
		Array.ForEach(_cardsArray, o => o.SetDepleted(isDepleted));
	}

	public UIFixedRotate GetRotate() {
		return _rotator;
	}
}
