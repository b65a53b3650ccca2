/*
 * Fills a scrollable grid with one card for each card id in a reward and staggers the cards'
 * tweens. It builds a summary of the card count and every nonzero cash amount. The summary is
 * appended to the localized cash label when there are cards or no no-cards label, and otherwise
 * goes into the no-cards label. Close destroys the grid children, hides the screen, restores the
 * hidden objects and notifies LobbyUI.
 */
using UnityEngine;
using SelroVan.GameData;

public class RewardsScreenUI : MonoBehaviour {
	public CardUI cardPrefab;
	public GameObject cardContainerPrefab;
	public UIScrollView scrollView;
	public UIGridCentered gridContainer;
	public UILabel cashRewardLabel;
	public GameObject[] hideWhenOpened;
	public UILabel rewardNoCardsLabel;
	
	public float cardsDelay = 0.5f;
	public float cardsInterval = 0.3f;
	
	public void Show(GameUtils.CashAndCardsReward reward) {
		foreach (GameObject obj in hideWhenOpened) {
			UIUtils.SetActive(obj, false);
		}
		scrollView.ResetPosition();
		
		bool hasCards = false;
		
		UIUtils.SetActive(gameObject, true);
		string text = string.Empty;
		if (reward != null && reward.cards != null) {
			// Set whenever the cards array is non-null, even when it is empty.
			hasCards = true;
			
			// Each card's widget depths are shifted by the prefab's depth size plus one per card;
			// a size of 4 gives offsets 0, 5 and 10.
			int step = UIUtils.GetDepthSize(cardPrefab.gameObject) + 1;
			int depthValue = 0;
			foreach(int cardId in reward.cards) {
				GameObject cardContainer = GameObject.Instantiate(cardContainerPrefab) as GameObject;
				cardContainer.SetActive(true);
				CardUI card = GameObject.Instantiate(cardPrefab) as CardUI;
				card.gameObject.ParentTo(cardContainer.transform);
				cardContainer.ParentTo(gridContainer.transform);
				cardContainer.transform.localScale = cardContainerPrefab.transform.localScale;
				card.gameObject.AddComponent<UIDragScrollView>();
				card.SetCard(CardsDB.Get(cardId));
				UIUtils.IncreaseWidgetDepth(card.gameObject, depthValue);
				depthValue += step;
			}
			gridContainer.RepositionForce();
			float delay = cardsDelay;
			// The first child's tweens wait cardsDelay and each next one cardsInterval more: 0.5,
			// 0.8, 1.1 with the defaults. Tweens other than alpha get their end set to the current
			// value after repositioning.
			foreach (Transform child in gridContainer.transform) {
				foreach (UITweener tween in child.GetComponents<UITweener>()) {
					if (!(tween is TweenAlpha)) {
						tween.SetEndToCurrentValue();
					}
					tween.delay = delay;
				}
				delay += cardsInterval;
			}
			text = reward.cards.Length + " " + Localization.Get("label_cards");
		}
		if (reward != null && reward.cash != null) {
			// Zero amounts are skipped; the index is passed to CashToString with the amount, and
			// entries are joined by commas.
			for (int i = 0; i < reward.cash.Length; ++i) {
				if (reward.cash[i] == 0) {
					continue;
				}
				if (text.Length > 0) {
					text += ", ";
				}
				text += Utils.CashToString(reward.cash[i], i);
			}
		}
		// The label is localized before the summary is appended to it.
		LocalizationUtils.LocalizeLabelText(cashRewardLabel);
		if (rewardNoCardsLabel != null) {
			UIUtils.SetActive(rewardNoCardsLabel.gameObject, !hasCards);
		}
		if (hasCards || rewardNoCardsLabel == null) {
			cashRewardLabel.text += " " + text;
		}
		else if (rewardNoCardsLabel != null) {
			rewardNoCardsLabel.text = text;
		}
		scrollView.ResetPosition();
		// Moves the scroll view back by its own local position after the reset.
		scrollView.MoveRelative(-scrollView.transform.localPosition);
	}
	
	public void Close() {
		// Removes every child of the grid, which includes the containers created by Show.
		foreach (Transform child in gridContainer.transform) {
			GameObject.Destroy(child.gameObject);
		}
		UIUtils.SetActive(gameObject, false);
		foreach (GameObject obj in hideWhenOpened) {
			UIUtils.SetActive(obj, true);
		}
		if (SingletonOneScene<LobbyUI>.Instance() != null) {
			SingletonOneScene<LobbyUI>.Instance().OnRewardsDialogClose();
		}
	}
}
