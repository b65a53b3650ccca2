/*
 * Wraps one DeckUI2 copy under deckHolder, forwards deck data, localization and button state to
 * it, and tells a tap from a press-and-hold. OnPress starts a timer that Update advances. Once the
 * timer reaches holdDuration, the hold callback fires with true and the next click is swallowed.
 * Releasing after a hold fires the callback with false.
 */
using System;
using UnityEngine;
using SelroVan.GameData;

public class DeckContaner : MonoBehaviour {
	public DeckUI2 deckPrefab;
	public Transform deckHolder;

	public UILabel cardsNumLabel;
	public GameObject cardsNumBackLimit;

	public float holdDuration = 0.3f;

	public int cardsNum { get; private set; }

	private Action<DeckContaner> _onClickCallback;
	private Action<DeckContaner, bool> _onHoldCallback;

	private bool _isInited;
	private bool _isHoldTimerStarted;
	private float _holdTimer = 0f;

	private bool _ignoreClickCallback;

	public void Awake(){
		Init();
	}
		
	/// <summary>
	/// A second call never makes a second copy. With no deckPrefab it returns without marking
	/// itself inited, so it can run again later. Afterwards deckPrefab refers to the new instance,
	/// not the asset.
	/// </summary>
	public void Init(){
		if(deckPrefab == null || _isInited){
			return;
		}
		_isInited = true;

		int minDepthDelta = UIUtils.GetDepthSize(deckPrefab.gameObject) + 1;

		deckPrefab = (DeckUI2)Instantiate(deckPrefab);
		deckPrefab.contenerRoot = this;
		Utils.ParentTo(deckPrefab.gameObject, deckHolder);
		deckPrefab.transform.localPosition = Vector3.zero;
	}

	public void Update() {
		if(_isHoldTimerStarted && _onHoldCallback != null) {
			_holdTimer += Time.deltaTime;
			// Example: with holdDuration 0.3 and frames of 0.2 s, the hold fires on the second
			// frame.
			if(_holdTimer >= holdDuration) {
				_ignoreClickCallback = true;
				_holdTimer = 0.0f;
				_isHoldTimerStarted = false;
				_onHoldCallback(this, true);
			}
		}
	}

	public void SetDeck(DeckData deck, int cardsNum = 1){
		deckPrefab.SetDeck(deck);
	}

	public void UpdateLocalization(){
		deckPrefab.UpdateLocalization();
	}

	public void SetTargets(){}

	public DeckData GetDeck(){
		if(deckPrefab == null){
			return null;
		}
		return deckPrefab.GetDeck();
	}

	public void SetListener(Action<DeckContaner> onClickCallback){
		_onClickCallback = onClickCallback;
		// DeckUI2 gets the same callback and calls it from ShowDeck with this container.
		deckPrefab.SetAction(onClickCallback);
	}

	public void SetHoldListener(Action<DeckContaner, bool> onHoldCallback){
		_onHoldCallback = onHoldCallback;
	}

	public void OnDeckClick(){
		if (_onClickCallback != null && !_ignoreClickCallback) {
			_onClickCallback(this);
		}
		else {
			_ignoreClickCallback = false;
		}
	}

	void OnPress(bool isPressed){
		// This runs before the flags reset. Only a press clears _ignoreClickCallback, so the
		// release that ends a hold still sees it set.
		if(_ignoreClickCallback && !isPressed && _onHoldCallback != null) {
			_onHoldCallback(this, false);
		}

		_isHoldTimerStarted = isPressed;
		_holdTimer = 0.0f;

		if (isPressed) {
			_ignoreClickCallback = false;
		}
	}

	public void UpdateCardsNumBack(string text)
	{
		deckPrefab.cardInDeck.text = text;
	}

	public void EnableButton(bool enable){
		deckPrefab.SetButtonActive(enable);
	}
}
