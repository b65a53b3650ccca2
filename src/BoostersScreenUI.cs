/*
 * Runs the booster-opening screen. OpenBooster checks the player can pay, starts the pack
 * animation and sends the server request. The response gives card ids to the BoosterCardUI slots,
 * adds the cards to the account, charges the price and saves. Cards appear only once both the
 * response has arrived and BoosterOpened has been called; whichever comes second calls ShowCards,
 * tracked through _isCardsReceived and _waitingForCards. While the cards panel is open, Update
 * offers a continue button, and IsAnimationPlaying blocks opening and going back while effects
 * run. Prepare must run first to set up the card slots and load both prices.
 */
using System.Collections.Generic;

using UnityEngine;
using SelroVan.Operations;
using SelroVan.GameData;

public class BoostersScreenUI : MonoBehaviour {

	public UILabel				boostersCountLabel;
	public ButtonReference		boosterOpenButton;
	public string				defaultBoosterButtonText;
	public CraftScreen			craftScreen;
	public GameObject			boosterPanel;
	public GameObject			externalObject;
	public UIScrollView			scrollView;
	public GameObject			boosterPrefab;
	public GameObject			openBoosterEffect;
	public GameObject[]			openBoosterEffects;
	public GameObject			noBoostersPanel;
	public GameObject			boostersInterface;
	public GameObject			cardsPanel;
	public BoosterCardUI[]		cards;
	public UIGridCentered		continueButtonsGrid;
	public ButtonReference		continueButton;

	public float				cardOpenDelay	= 1;
	public float				cardOpenInterval	= 0.8f;

	private ObjectsPool<GameObject> _boostersPool;
	private Camera				_camera3D;
	private bool				_isDragInProcess;
	private Momentum			_momentum;
	private Vector3				_lastPos;
	private float				_scrollStartPos;

	/// <summary>
	/// Together with _waitingForCards, this lets the server response and BoosterOpened arrive in
	/// either order; OpenBooster resets both flags.
	/// </summary>
	private bool _isCardsReceived;
	private bool _waitingForCards;
	private bool _needRunCloseAnimation;
	
	/// <summary>
	/// Price arrays from OperationsCalculator. Element 1 of the alternative price is the number the
	/// buttons show after the § sign.
	/// </summary>
	private int[]				_boosterPrice;
	private int[]				_alternativeBoosterPrice;

	public void Prepare() {
		foreach (BoosterCardUI card in cards) {
			card.Init();
		}

		_boosterPrice = OperationsCalculator.GetOpenBoosterPrice();
		_alternativeBoosterPrice = OperationsCalculator.GetCashConversionPackCost(ConvertCashRequest.CashConversionPack.BoosterPack1);
	}
	
	/// <summary>
	/// Once the grid is active, the early return keeps it from being rebuilt every frame;
	/// OpenBooster hides it again for the next pack.
	/// </summary>
	public void Update() {
		if (cardsPanel.activeSelf) {
			// Hide continue buttons while something is animating
			if (IsAnimationPlaying() || continueButtonsGrid.gameObject.activeSelf) {
				return;
			}
			
			bool isEnoughCash = ServerRequest.account.HasEnoughCash(_boosterPrice);
			// Continue is offered if the account can pay the normal price, or the alternative
			// price when buying boosters is allowed.
			bool isEnough = (isEnoughCash || (OperationsCalculator.IsBoosterPurchaseAllowed() && ServerRequest.account.HasEnoughCash(_alternativeBoosterPrice)));
			UIUtils.SetActive(continueButton.gameObject, isEnough);

			continueButton.SetText(isEnoughCash ? defaultBoosterButtonText : "§" + _alternativeBoosterPrice[1].ToString());

			UIUtils.SetActive(continueButtonsGrid.gameObject, true);

			continueButtonsGrid.Reposition();

		}
	}
	
	public void OnActivated() {
		craftScreen.ActivateCraftScreen(true);

		boosterPanel.SetActive(false);
		CardsPanelTweenFinished();

		UpdateBoostersCount();
	}
	
	public void OnDeactivated() {
	}
	
	/// <summary>
	/// With boosters left, the button opens one with the default text. With none, it is enabled
	/// only when purchase is allowed and the alternative price is affordable, and then it shows
	/// that price.
	/// </summary>
	public void UpdateBoostersCount() {
		int boostersCount = OperationsCalculator.GetBoosters(ServerRequest.account.cash);
		boostersCountLabel.text = boostersCount.ToString();
		boosterOpenButton.SetText(defaultBoosterButtonText);

		bool isEnabled = true;
		if (boostersCount == 0) {
			isEnabled = false;
			if (OperationsCalculator.IsBoosterPurchaseAllowed()) {
				isEnabled = ServerRequest.account.HasEnoughCash (_alternativeBoosterPrice);
				boosterOpenButton.SetText("§" + _alternativeBoosterPrice[1].ToString());
			}
		}
		boosterOpenButton.instance.SetEnabled(isEnabled);
	}

	public void OpenBooster() {
		if (IsAnimationPlaying()) {
			return;
		}

		// Mirrors the rule in UpdateBoostersCount: with zero boosters, opening needs purchase to
		// be allowed and the alternative price to be affordable.
		if (OperationsCalculator.GetBoosters (ServerRequest.account.cash) == 0) {
			if (!OperationsCalculator.IsBoosterPurchaseAllowed() || !ServerRequest.account.HasEnoughCash(_alternativeBoosterPrice)) {
				return;
			}
		}

		craftScreen.ActivateCraftScreen(false);
		boosterPanel.SetActive(true);
		// Both flags are cleared before the request, so this response and BoosterOpened pair up
		// from a clean start.
		_isCardsReceived = false;
		_waitingForCards = false;
		
		// Booster packs reset
		TweenPosition tweenPos = openBoosterEffect.GetComponent<TweenPosition>();
		tweenPos.from = new Vector3(0, 0, 0);

		TweenRotation tweenRot = openBoosterEffect.GetComponent<TweenRotation>();
		tweenRot.to = new Vector3(0, 0, -3);

		openBoosterEffect.SetActive(true);
		UIUtils.PlayTweens(openBoosterEffect);

		foreach (GameObject effect in openBoosterEffects) {
			UIUtils.SetActive(effect, true);
		}

		foreach (BoosterCardUI card in cards) {
			UIUtils.SetActive(card.gameObject, false);
		}

		UIUtils.SetActive(continueButtonsGrid.gameObject, false);

		// The callback may arrive before or after the pack animation finishes; BoosterOpened
		// handles both orders.
		ServerRequest.OpenBooster(OnOpenBoosterResponse);
	}
	
	private bool IsAnimationPlaying() {
		if (openBoosterEffect.activeSelf) {
			return true;
		}

		foreach (BoosterCardUI card in cards) {
			if (card.IsRevealPlaying()) {
				return true;
			}
		}

		return false;
	}

	private void OnOpenBoosterResponse(AbstractResponse response) {
		OpenBoosterResponse res = (OpenBoosterResponse) response;
		int[] cardIds = res.cardIds;
		// Only the first min(ids, slots) slots get a card. For example, 5 ids and 4 slots leave
		// the fifth id unshown, though all ids are added to the account below.
		for (int i = 0, len = Mathf.Min(cardIds.Length, cards.Length); i < len; i++) {
			if (null != cards[i]) {
				cards[i].SetCard(cardIds[i]);
			}
		}

		Dictionary<int, int> cardList = DecksDB.ConvertToAccountDeck(res.cardIds);
		AccountUtils.AddAccountCards(ServerRequest.account, cardList);

		int[] price = ServerRequest.account.HasEnoughCash(_boosterPrice) ? _boosterPrice : _alternativeBoosterPrice; // In case account has cash for single booster
		ServerRequest.account.ChargeCash(price, AccountUtils.CashOperationType.Booster);

		UpdateBoostersCount();
		craftScreen.UpdateCash(true);
		SingletonCrossScene<AnalyticsHelper>.Instance().OnBoosterOpened(price);

		Utils.SaveAccount();
		_isCardsReceived = true;
		
		if (_waitingForCards) {
			ProgressDialogUI.Hide();
			ShowCards();
		}
	}

	/// <summary>
	/// If the response is already in, the cards show at once. Otherwise a progress dialog is shown,
	/// and OnOpenBoosterResponse hides it and shows the cards when the response arrives.
	/// </summary>
	public void BoosterOpened() {
		if (_isCardsReceived) {
			ShowCards();
		} else {
			_waitingForCards = true;
			ProgressDialogUI.ShowProgress("label_status_connecting");
		}
	}

	/// <summary>
	/// Each slot holding a card is shown waiting for a click. Show(0, true) makes the reveal start
	/// on the first frame after that click, and slots without a card are hidden.
	/// </summary>
	private void ShowCards() {
		SetCardsPanelVisible(true);
		for (int i = cards.Length - 1; i >= 0; i--) {
			if (null != cards[i].GetCard()) {
				UIUtils.SetActive(cards[i].gameObject, true);
				cards[i].Show(0, true);
			} else {
				UIUtils.SetActive(cards[i].gameObject, false);
			}
		}
	}
	
	/// <summary>
	/// Opening resets the panel tweens. Closing plays them only if the panel was opened since the
	/// last close, so a second close does nothing.
	/// </summary>
	public void SetCardsPanelVisible(bool isVisible) {
		if (isVisible) {
			_needRunCloseAnimation = true;
			
			UIUtils.SetActive(cardsPanel, true);
			UIUtils.ResetTweens(cardsPanel);
			
			foreach (BoosterCardUI ui in cards) {
				ui.DisableRotation();
			}
		} else {
			if (_needRunCloseAnimation) {
				UIUtils.PlayTweens(cardsPanel);
				_needRunCloseAnimation = false;
			}
		}
	}

	/// <summary>
	/// Leaves the panel inactive with every tweener rewound and disabled; OnActivated calls this so
	/// the screen starts closed.
	/// </summary>
	public void CardsPanelTweenFinished() {
		// Reset tweener to enable it back when the cardsPanel is opened again
		foreach (UITweener tweener in cardsPanel.GetComponentsInChildren<UITweener>()) {
			tweener.ResetToBeginning();
			tweener.enabled = false;
		}

		UIUtils.SetActive (cardsPanel, false);
	}
	
	/// <summary>
	/// Ignored while anything animates. Otherwise an open cards panel is closed and control returns
	/// to the craft screen.
	/// </summary>
	public void OnBackClick() {
		if (IsAnimationPlaying()) {
			return;
		}

		// Hide cards panel if visible
		if (cardsPanel.activeSelf) {
			SetCardsPanelVisible(false);
			craftScreen.ActivateCraftScreen(true);
			boosterPanel.SetActive(false);
			return;
		}

	}
}
