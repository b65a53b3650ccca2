/*
 * Animates the switch between the deck list and the cards of one deck, using two position tweens
 * chained through their finish callbacks. Forward, the deck grid tweens first, then the card grid
 * drops in and the hints swap. Reverse runs the card tween back, then the deck tween back, and
 * finally refreshes the editor's cards. isActive is raised when either sequence starts and cleared
 * at its end, and IsBusy reports it.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class TweenDeck : MonoBehaviour
{
    public GameObject decksGrid;        // Список колод
    public GameObject cardsGrid;        // Список карт в колоде
    public DeckCardsEditor2UI cardsEditor;  // попап с редактированием колоды
    public GameObject decksHint;        // Примечание при работе со списком колод
    public GameObject cardsHint;        // Примечание при работе с картами одной колод

    public float maxCardsDropTime = 0.5f;
    public float dropTimePerCard = 0.05f;

    private Action _onCardsHideAction;

    private TweenPosition tweenPosition;
    private TweenPosition tweenRight;
    /// <summary>
    /// Guards the finish callbacks: most of them do nothing unless a transition started by
    /// PlayForward or PlayReverse is running.
    /// </summary>
    private Boolean isActive;

    void Awake()
    {
        tweenPosition = cardsGrid.GetComponent<TweenPosition>();
        tweenRight = decksGrid.GetComponent<TweenPosition>();

        UIUtils.SetActive(decksHint, true);
        UIUtils.SetActive(cardsHint, false);
    }

    public Boolean IsBusy()
    {
        return isActive;
    }
    
    public void PlayForward(int count)
    {
        isActive = true;
        // The more cards there are, the higher the cards start. For count 4 the tween starts at y
        // 1040 and lasts min(0.5, 0.05 * 4) = 0.2 s. From 10 cards on, the duration stays capped
        // at 0.5 s with the default fields.
        tweenPosition.from = new Vector3(0, 135 * count + 500);
        tweenPosition.duration = Mathf.Min(maxCardsDropTime, dropTimePerCard * count);
        SetForwardDelegates();
        UIUtils.PlayTweener(tweenRight, true);
        UIUtils.SetActive(decksHint, false);
        UIUtils.SetActive(cardsHint, true);
    }

    public void PlayReverse(int count, Action onCardsHideAction = null)
    {
        _onCardsHideAction = onCardsHideAction;
        isActive = true;
        cardsEditor.ResetCardsScroll();
        tweenPosition.from = new Vector3(0, 135 * count + 500);
        tweenPosition.duration = Mathf.Min(maxCardsDropTime, dropTimePerCard * count);
        SetReverseDelegates();
        UIUtils.PlayTweener(tweenPosition, false);
        UIUtils.SetActive(decksHint, true);
        UIUtils.SetActive(cardsHint, false);
    }

    public void finishedDecksForward()
    {
        if (!isActive)
        {
            return;
        }
        UIUtils.PlayTweener(tweenPosition, true);
        UIUtils.SetActive(cardsGrid, true, true);
        UIUtils.SetActive(decksGrid, false, true);
    }

    public void finishedDecksReverse()
    {
        if (!isActive)
        {
            return;
        }
        isActive = false;
        UIUtils.SetActive(cardsGrid, false, true);
        cardsEditor.UpdateCards();
    }

    public void finishedCardsForward()
    {
        cardsEditor.ResetCardsScroll();
        isActive = false;
    }

    public void finishedCardsReverse()
    {
        if (!isActive)
        {
            return;
        }
        UIUtils.SetActive(cardsGrid, false, true);
        UIUtils.SetActive(decksGrid, true, true);
        UIUtils.PlayTweener(tweenRight, false);
        if (_onCardsHideAction != null)
        {
            _onCardsHideAction();
        }
    }

    private void SetForwardDelegates()
    {
        // Clearing first keeps a single handler per tween and direction, since the same tweens are
        // reused for every transition.
        tweenPosition.onFinishedForward.Clear();
        tweenPosition.onFinishedForward.Add(new EventDelegate(finishedCardsForward));
        tweenRight.onFinishedForward.Clear();
        tweenRight.onFinishedForward.Add(new EventDelegate(finishedDecksForward));
    }

    private void SetReverseDelegates()
    {
        tweenPosition.onFinishedReverse.Clear();
        tweenPosition.onFinishedReverse.Add(new EventDelegate(finishedCardsReverse));
        tweenRight.onFinishedReverse.Clear();
        tweenRight.onFinishedReverse.Add(new EventDelegate(finishedDecksReverse));
    }
}
