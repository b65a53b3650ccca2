/*
 * Drives the reveal of one card from an opened booster: Show hides every effect, turns on the
 * opening effect for the card's rarity, and then either waits for a click or starts a countdown.
 * Update then switches to the rarity's reveal effect and shows the card, now free to rotate. Init
 * must run first, because every other method reaches the card through the CardUI it finds.
 */
using UnityEngine;

using SelroVan.GameData;

public class BoosterCardUI : MonoBehaviour, CardUI.IListener {

	public BoxCollider boxCollider;

	/// <summary>
	/// Both arrays are indexed by the card's rarity cast to int, and HideEffects walks
	/// revealEffects using openingEffects' length, so the two are read in step.
	/// </summary>
	public ObjectReference[] openingEffects = new ObjectReference[5];
	public ObjectReference[] revealEffects = new ObjectReference[5];

	protected float _revealTime;
	protected CardUI _cardUI;
	protected bool _waitForManualOpen;

	public void Init() {
		foreach (ObjectReference objRef in Utils.GetComponentsInChildren<ObjectReference>(transform)) {
			objRef.Init();
		}
		if (null == _cardUI) {
			_cardUI = Utils.GetComponentInChildren<CardUI>(transform);
		}
	}

	public void HideCardImage() {
		_cardUI.HideCardImage();
	}

	public void SetCard(CardData card) {
		_cardUI.SetCard(card);
	}

	public void SetCard(int cardId) {
		_cardUI.SetCard(CardsDB.Get(cardId));
	}

	public CardData GetCard() {
		return _cardUI.GetCard();
	}
	
	/// <summary>
	/// The collider, the click listener and the hidden card face all follow manualOpen. With it
	/// false, the card shows at once and only the timer delays the reveal effect; enabling the
	/// component lets Update run.
	/// </summary>
	public void Show(float revealTime, bool manualOpen = false) {
		boxCollider.enabled = manualOpen;

		UIUtils.PlayTweens(gameObject, true, true, false, 1);
		HideEffects();
		int rarity = (int)_cardUI.GetCard().rarity;
		if (null != openingEffects[rarity]) {
			openingEffects[rarity].instance.SetActive(true);
		}

		_revealTime = revealTime;
		enabled = true;

		_waitForManualOpen = manualOpen;
		if (manualOpen) {
			_cardUI.listener = this;
		}
		_cardUI.SetCanRotate(false);
		UIUtils.SetActive(_cardUI.gameObject, !manualOpen);
	}

	public void Update() {
		if (_waitForManualOpen) {
			return;
		}

		// For example, a revealTime of 0.8 at 60 frames per second reaches zero after about 48
		// frames; a revealTime of 0 reveals on the first frame.
		_revealTime -= Time.deltaTime;
		if (_revealTime > 0) {
			return;
		}

		HideEffects();
		int rarity = (int)_cardUI.GetCard().rarity;
		var reveal = revealEffects[rarity];
		if (null != reveal) {
			reveal.instance.SetActive(true);
			UIPlaySound playSound = reveal.instance.GetComponent<UIPlaySound>();
			if (null != playSound) {
				playSound.Play();
			}
		}

		_cardUI.SetCanRotate(true);
		UIUtils.SetActive(_cardUI.gameObject, true);

		// Disabling the component stops Update, so the reveal runs once per Show.
		enabled = false;
	}

	private void HideEffects() {
		for (int i = 0; i < openingEffects.Length; i++) {
			openingEffects[i].instance.SetActive(false);
			revealEffects[i].instance.SetActive(false);
		}
	}

	public void DisableRotation() {
		_cardUI.ResetRotation(false);
		_cardUI.SetCanRotate(false);
	}
	
	/// <summary>
	/// True while any opening or reveal effect object is active in the hierarchy; the boosters
	/// screen uses this to block input.
	/// </summary>
	public bool IsRevealPlaying() {
		for (int i = 0; i < openingEffects.Length; i++) {
			if ((openingEffects[i].instance.activeInHierarchy) || (revealEffects[i].instance.activeInHierarchy)) {
				return true;
			}
		}
		return false;
	}
	
	public void OpenManually() {
		_waitForManualOpen = false;
		boxCollider.enabled = false;
	}
	
	/// <summary>
	/// CardUI reaches this through the listener set in Show. It only clears the wait, so the next
	/// Update does the reveal.
	/// </summary>
	public void OnCardClick(CardUI cardUI) {
		OpenManually();
	}
}
