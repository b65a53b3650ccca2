using System;
using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameData;

/// <summary>
/// Control scroll list of card. Add scroll, and center grid.
/// </summary>
public class UICardScroll : UIWidgetContainer
{
    /// <summary>
    /// List of card container.
    /// </summary>
    [HideInInspector]
    public List<CardContainer> cards;

    public Action<CardContainer> ChangeContainerCard;
    public Action<CardContainer> ClickCard;

    private CardContainer _currentCardContainer;

    /// <summary>
    /// With no hovered card the index is -1 and cards[-1] throws; callers need a hover first.
    /// </summary>
    public CardData GetCurrentCard()
    {
        int ind = GetCurrentIndex();
        CardContainer container = cards[ind].GetComponent<CardContainer>();
        CardData card = null;
        if (container != null)
        {
            card = container.GetCard();
        }
        return card;
    }

    public int GetCurrentIndex()
    {
        return GetIndexCardContainer(_currentCardContainer);
    }

    /// <summary>
    /// Init cards after change child.
    /// </summary>
    public void ReInit()
    {
        // Rebuilt from active children only, in child order, which matches the index order.
        cards = new List<CardContainer>();

        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            // There was a null reference exception at this point. Probably because an element was destroyed in flight.
            // Since its supposed get disable before destruction, thats "if" statement was added.
            if (!NGUITools.GetActive(t.gameObject))
            {
                continue;
            }
            CardContainer container = t.gameObject.GetComponent<CardContainer>();
            if (container != null)
            {
                cards.Add(container);
                container.SetUnPressListener(ClickCard);
                container.SetOnMouseOverListener(OnMouseOverContainer);
            }
        }
        // With no cards, the previous hovered container and the grid layout are left as they were.
        if (cards.Count == 0)
        {
            return;
        }

        // The hover is reset, so GetCurrentIndex returns -1 until the next mouse-over.
        _currentCardContainer = null;
        UIGridCentered component = this.GetComponent<UIGridCentered>();
        if (component != null)
        {
            component.Reposition();
        }
    }

    /// <summary>
    /// Mouse over card callback.
    /// Set scale for card.
    /// Clear scale on other cards.
    /// </summary>
    /// <param name="sender">A instance of CardContainer mouse over with.</param>
    public void OnMouseOverContainer(CardContainer sender)
    {
        _currentCardContainer = sender;
        if (ChangeContainerCard != null)
        {
            ChangeContainerCard(sender);
        }

        // Only the hovered card shows its back side and control buttons.
        foreach (CardContainer container in cards)
        {
            var active = _currentCardContainer == container;
            container.ShowBacksideInfo(active);
            container.ShowControlButtons(active);
        }
    }

    public void HideControlButtons()
    {
        cards.ForEach(c =>
        {
            c.ShowControlButtons(false);
            c.ShowBacksideInfo(false);
        });
    }

    public int GetIndexCardContainer(CardContainer cardContainer)
    {
        // Returns -1 for null or for a container that is not in the list.
        return cards.FindIndex(c => c == cardContainer);
    }
}
