/*
 * Shows a special-offer suggestion as a row of cards. Show collects the suggestion's specific-card
 * rewards into _cardsList, merging duplicates into a count, and lets the base screen show only
 * when at least one known card exists. On activation the title and message are localized from the
 * suggestion's string id and the card widgets are filled. ShowCards then places the cards using a
 * template chosen by card count and reveals them one after another.
 */
using SelroVan.GameData;
using System.Collections.Generic;
using UnityEngine;

public class SpecialOfferCardUI : BoosterCardUI
{
    public UILabel countLabel;

    public void SetCount(int count)
    {
        // The count label is left as is when it is missing or the count is zero or below.
        if (countLabel && count > 0) countLabel.text = count.ToString();
    }
}

public class SpecialOfferScreenUI : StarterPackScreenUI
{
    public SpecialOfferCardUI[] cardsUI;
    public Transform[] tweenConfigs;

    public UILabel TitleLabel;
    public UILabel MessageLabel;

    private List<CardInfo> _cardsList = new List<CardInfo>();

    private class CardInfo
    {
        public int cardId = -1;
        public int cardCount = 1;

        public CardInfo(int id, int count = 1)
        {
            cardId = id;
            cardCount = count;
        }
    }

    protected override void Prepare()
    {
        base.Prepare();
        foreach (SpecialOfferCardUI card in cardsUI)
        {
            card.Init();
        }
    }

    protected override void OnActivated()
    {
        base.OnActivated();
		if (_suggestion == null)
			return;

        if (TitleLabel)
        {
            LocalizationUtils.SetLabelText(TitleLabel, _suggestion.strId + "_title");
        }

        if (MessageLabel)
        {
            LocalizationUtils.SetLabelText(MessageLabel, _suggestion.strId + "_message");
        }

        InitCardsUI();
		ShowCards();
    }

    System.Collections.IEnumerator ShowCardsWithDelay()
    {
        yield return new WaitForSeconds(0.5f);
        ShowCards();
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        foreach (SpecialOfferCardUI card in cardsUI)
        {
            card.HideCardImage();
        }
    }

    void AddCard(int cardId)
    {
        // Duplicate ids raise the stored count; for example, ids 5, 5, 7 give (5, 2) and (7, 1).
        CardInfo ci = _cardsList.Find(c => c.cardId == cardId); 
        if (ci == null)
        {
            _cardsList.Add(new CardInfo(cardId));
        } else
        {
            ci.cardCount++;
        }
    }

    void InitCardsUI()
    {
        // Cards beyond the number of widgets are not shown.
        for (int i = 0; i < _cardsList.Count && i < cardsUI.Length; i++)
        {
            cardsUI[i].SetCard(_cardsList[i].cardId);
            cardsUI[i].SetCount(_cardsList[i].cardCount);
        }
    }

    public override bool Show(bool showScreen)
    {
		_cardsList.Clear();

		RewardItemData[] rewards = SuggestionsDB.TryGetRewards(_suggestion);
		foreach (RewardItemData rewardItem in rewards)
		{
			if (rewardItem.type == RewardType.SpecificCard)
			{
				// Reward ids not found in CardsDB are skipped.
				CardData card = CardsDB.Get(rewardItem.value);
				if (card != null)
				{
					AddCard(rewardItem.value);
				}
			}
		}

		bool hasCards = _cardsList.Count > 0;
		// The base screen is asked to show only when there are cards, and the result is true only
		// when both hold.
		bool shown = base.Show(showScreen && hasCards);
		return hasCards && shown;
    }

    void ShowCards()
    {
        int numCards = _cardsList.Count;
        if (numCards == 0)
            CloseScreen();
        
        // Templates are indexed from three cards up: three or fewer use template 0, four use 1,
        // five use 2; with no templates, positions are left untouched.
        int tweenConfigIndex = tweenConfigs.Length > 0 ? Mathf.Max(numCards - 3, 0) : -1;
        
        int tweenConfigChildren = 0;
        int tweenConfigChildOffset = 0;
        if (tweenConfigIndex >= 0)
        {
            tweenConfigChildren = tweenConfigs[tweenConfigIndex].childCount;
            // On small screens, a template with at least two positions per card uses its second
            // half; for example, 3 cards with 6 children use children 3 to 5.
            if (ApplicationWrapper.IsSmallScreen && tweenConfigChildren >= (numCards) * 2)
                tweenConfigChildOffset = numCards;
        }

        float deltaDelay = 0.5f;

        float delay = 0f;
        for (int i = 0; i < cardsUI.Length; i++)
        {
            cardsUI[i].gameObject.SetActive(false);
            if (i < numCards)
            {
                cardsUI[i].gameObject.SetActive(true);

                if (tweenConfigIndex >= 0)
                {
                    int childIndex = i + tweenConfigChildOffset;
                    // A card with no matching template child keeps its current scale and position.
                    Transform pos = childIndex < tweenConfigChildren ? tweenConfigs[tweenConfigIndex].GetChild(childIndex) : null;
                    if (pos != null)
                    {
                        cardsUI[i].transform.localScale = pos.localScale;
                        cardsUI[i].transform.localPosition = pos.localPosition;
                    }
                }

                cardsUI[i].Show(delay, false);
                cardsUI[i].DisableRotation();

                // Reveals are staggered by half a second: 0, 0.5, 1.0 and so on.
                delay += deltaDelay;
            }
        }
    }
}
