/*
 * Shows one deck with its localized name, the icon and lock for its armor type, and a card count.
 * ShowDeck calls the stored action with the owning DeckContaner if the account has that armor
 * unlocked. Otherwise it opens the unlock flow, whose success callback runs ShowDeck again.
 */
using System;
using UnityEngine;
using SelroVan.GameData;

public class DeckUI2 : MonoBehaviour {
	public UISprite background;
	public UILabel deckName;
	public UILabel cardInDeck;
	public GameObject[] icons;
	public AccountData.ArmorType _armorType;
	public ArmorLockUI armorLock;

	private Action<DeckContaner> _action;
	public DeckContaner contenerRoot;
	private DeckData _deck;
	private GameButtonUI _gameButton;

	private GameButtonUI GetGameButton() {
		if(_gameButton == null) {
			_gameButton = gameObject.GetComponent<GameButtonUI>();
		}

		return _gameButton;
	}

	public void SetAction(Action<DeckContaner> action){
		_action = action;
	}

	public void SetDeck(DeckData deck){
		// Converts between the two armor enums by name, so Enum.Parse throws if the name is
		// absent. The icons array is indexed by the enum's integer value and must follow its
		// order.
		_armorType = (AccountData.ArmorType)System.Enum.Parse(typeof(AccountData.ArmorType), deck.ArmorType.ToString());
		_deck = deck;
		UIUtils.SetActive(icons[(int)_armorType], true);

		armorLock.Setup(_armorType, null);
		armorLock.animEndCallback = OnArmorLockAnimationEnd;
		UpdateLocalization();
	}

	private void OnArmorLockAnimationEnd() {
		// Shows the full count, e.g. "30/30" when maxDeckSize is 30.
		cardInDeck.text = GameParameters.maxDeckSize + "/" + GameParameters.maxDeckSize;
	}

	public DeckData GetDeck(){
		return _deck;
	}

	public void UpdateLocalization(){
		if(_deck != null){
			deckName.text = LocalizationUtils.LocalizeText(_deck.Name);
		}
	}
	
	public void ShowDeck(){
		if(ServerRequest.account.IsArmorUnlocked(_armorType)) {
			if(_action != null){
                _action(contenerRoot);
			}
        }
        else {
            UnlockArmorUtil.Open(ArmorUnlocked, _armorType, armorLock.gameObject);
        }
	}

	public void SetButtonActive(bool active) {
		GameButtonUI button = GetGameButton();
		if(button != null) {
			button.SetEnabled(active);
		}

	}

	private void ArmorUnlocked(AccountData.ArmorType armorType) {
		ShowDeck();		
	}
}
