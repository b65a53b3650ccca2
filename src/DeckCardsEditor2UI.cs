/*
 * Runs a lobby screen that lists the player's owned cards, opens one deck per armor type for
 * editing, and runs the upgrade and disassemble panels for a selected card. Prepare builds pools,
 * callbacks and one tile per deck. OnActivated and SetDeck rebuild the collection through
 * UpdateCards, which fills the table from _account.cardsOwned and, with a deck open, rebuilds
 * _deckCards from the account deck. Clicking a collection card adds a copy through AddCardToDeck,
 * clicking a deck tile removes one, and SaveDeck writes the result to the account, local storage
 * and the server. Upgrades are committed only when their animation ends, and disassemblies only
 * when the panel closes; pending counters bridge the gap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SelroVan.GameData;
using static SelroVan.GameData.AccountData;

// ReSharper disable CheckNamespace

public class DeckCardsEditor2UI : SwitchableScreen
{

    /// <summary>
    /// Owned-card level containers; ClearCards clears each entry and returns it to LobbyUI's
    /// CardLevelsContainer2 pool.
    /// </summary>
    private List<CardLevelsContainer2> _userCards;
    /// <summary>
    /// Deck card tiles keyed by card id, each holding that card's copy count in the open deck.
    /// GetCardsNumInDeck sums these counts, and SaveDeck turns them into the id-to-count map it
    /// saves.
    /// </summary>
    private Dictionary<int, CardContainer> _deckCards;
    /// <summary>
    /// Deck tile open for editing, or null while only the collection is shown; it decides which
    /// branch many methods below take.
    /// </summary>
    private DeckContaner _currentDeck;
    private AccountData _account;

    /// <summary>
    /// Active panel mode: Normal, Evolve while the upgrade panel is open, Disassemble while the
    /// disassemble panel is open. UpdateCardsLimit derives the copy limit from it.
    /// </summary>
    private CardsCollection2UI.Mode _currentMode;

    /// <summary>
    /// True while the upgrade or disassemble panel is open; ClosePanel acts only when it is set.
    /// </summary>
    private bool _isCardOpened;
    /// <summary>
    /// Set when the card opened in the upgrade view can't be upgraded, so SaveUpgradeCards commits
    /// nothing.
    /// </summary>
    private bool _isNotUpgradableCardView;

    /// <summary>
    /// Disassemblies started by OnDisassembleClick whose copy has not yet been taken off
    /// sourceCard. SaveDisassembleCards adds them to the removed count, so a card whose effect
    /// never finished is still removed.
    /// </summary>
    private int _disassembleCardsPending;
    /// <summary>
    /// Disassemblies whose reward has not yet been granted. Undo stays blocked until this reaches
    /// zero, and SaveDisassembleCards pays any remainder in one go.
    /// </summary>
    private int _disassembleCashPending;
    //сколько карт было дизассемблировано
    private int disassembleCards = 0;  
    /// <summary>
    /// Copies of the card being upgraded that are shown in the collection. Each upgrade consumes
    /// two, and UpgradeCard(int,int) pulls copies out of the open deck until there are two.
    /// </summary>
    private int _upgradeSourceCardsCount;

    /// <summary>
    /// Container the upgrade or disassemble panel was opened from. Its cardsNum is the count before
    /// the session, which SaveDisassembleCards and OnUndoClick compare against.
    /// </summary>
    private CardContainer _selectedCard;
    /// <summary>
    /// Cleared while the upgrade animation plays and set again by OnHideUpgradeSourceCards, so
    /// OnBackClick can't close the panel mid-animation.
    /// </summary>
    private bool _canCloseUpgradePanel = true;

    public GameObject upgradePanel;
    public CardUI sourceCard1;
    public CardUI sourceCard2;
    public CardContainer sourceCards;
    public CardContainer resultCard;
    public UILabel resultCardLevel;
    public GameObject upgradeEffect;
    public GameObject sourceCard1RebornEffect;
    public GameObject sourceCard2RebornEffect;

    public GameObject bigCardPanel;
    public CardContainer bigCard;

    public GameObject disassemblePanel;
    public CardContainer sourceCard;
    public GameButtonUI disassembleButton;
    public GameButtonUI undoButton;
    public UILabel partsReward;
    public GameObject ghostCard;
    public GameObject disassembleEffectPrefab;
    public Transform dissasembleEffectParent;
    public GameObject numbersIncreaseEffect;


    public UILabel partsLabel;
    public GameObject сardsNumAnchor;

    public GameObject decksTitle;

    public CardsCollection2UI cardsTable;
    public UIGrid deckTable;
    public UIScrollView deckScrollView;
    public CardContainer cardInDeckPrefab;

    public UIGrid decksTable;
    /// <summary>
    /// Deck tiles keyed by deck id. UpdateAllCardsNum and UpdateDeckButtons index it by armor type,
    /// so a tile must exist for each armor type index.
    /// </summary>
    public Dictionary<int, DeckContaner> decks;
    public UIScrollView decksScrollView;
    public GameObject controlsBlocker;
    public DeckContaner deckPrefab;
    public CardUI detailedDeckCard;
    public GameObject detailedDeckCardRoot;

    public UILabel cardsNum;

    public GameObject[] classIcons;
    public UILabel classNameLabel;

    public GameObject cardToDeckEffectPrefab;
    public GameObject cardFromDeckEffectPrefab;

    public GameObject selectedCardCloseButton;

    public GameObject filter;
    public GameObject DeckGameObject;
    public GameObject DecksGameObject;

    /// <summary>
    /// Cached bounds of the detailed deck card; a zero size means it has not been measured yet (see
    /// GetDetailedCardBoundSize).
    /// </summary>
    private Bounds _detailedCardBound;

    public GameButtonUI ButtonRareCommon;
    public GameButtonUI ButtonRareUnCommon;
    public GameButtonUI ButtonRareRare;
    public GameButtonUI ButtonRareEpic;
    public GameButtonUI ButtonRareLegendary;

    public GameButtonUI ButtonTypeMove;
    public GameButtonUI ButtonTypeUse;
    public GameButtonUI ButtonTypeEquip;

    public GameButtonUI ButtonCreate;

    public GameButtonUI buttonFilter;
    public GameButtonUI buttonFilterApply;

    public TweenDeck decksAnimator;

    /// <summary>
    /// Set by any edit of the open deck. SaveDeck writes nothing unless it is true, and UpdateCards
    /// clears it after rebuilding.
    /// </summary>
    private bool _deckWasModified;
    /// <summary>
    /// Scratch id-to-count map built by SaveDeck and set back to null after each save.
    /// </summary>
    private Dictionary<int, int> _convertedUserDeck;
    /// <summary>
    /// Whether the open deck already holds a spawn-companion card; AddCardToDeck uses it to allow
    /// copies from only one companion container.
    /// </summary>
    private bool _isCompanionInDeck;
    
    /// <summary>
    /// Set by UpdateDecks; OnActivated rebuilds the deck tiles only while it is still false.
    /// </summary>
    private bool _initDecs;

    /// <summary>
    /// Sort and filter choices kept across rebuilds. UpdateCards and OnActivated reapply them after
    /// refilling the collection. The two filter fields are bit masks toggled with XOR.
    /// </summary>
    private CardsCollectionData2.SortType _currentSortType;
    private GameButtonUI _currentSortTypeButton;
    private CardsCollectionData2.FilterType currentFilterType;
    private CardsCollectionData2.FilterRare currentFilterRare;

    /// <summary>
    /// Creates the lists, pools, callbacks and depth order, then builds the deck tiles and their
    /// card counts. Other members rely on the collections and pools created here, so this must run
    /// first.
    /// </summary>
    protected override void Prepare()
    {
        _userCards = new List<CardLevelsContainer2>();
        _deckCards = new Dictionary<int, CardContainer>();
        _createdEffects = new List<GameObject>();

        _account = SingletonOneScene<LobbyLogic>.Instance().GetUserAccount();

        sourceCards.Init();
        // Raises sourceCard2 by one card's widget depth plus one and lowers the sourceCards stack
        // by the same amount. sourceCard2 then draws over sourceCard1, and the stack of remaining
        // copies draws beneath both.
        int cardDepthSize = UIUtils.GetDepthSize(sourceCard.cardPrefab.gameObject);
        UIUtils.IncreaseWidgetDepth(sourceCard2.gameObject, cardDepthSize + 1);
        UIUtils.IncreaseWidgetDepth(sourceCards.gameObject, -cardDepthSize - 1);

        bigCard.Init();
        bigCard.card.SetCanRotate(true);

        SingletonOneScene<LobbyLogic>.Instance().AddCashChangeListener(OnCashChanged);

        // Pools for deck card tiles and deck tiles, parented to this screen. AddCardToDeck and
        // AddDeck take from them; ClearCards and OnDeckCardClick give card tiles back.
        _cardsInDeckPool = new ObjectsPool<CardContainer>(transform, 15, cardInDeckPrefab);
        _decksPool = new ObjectsPool<DeckContaner>(transform, 3, deckPrefab);

        decks = new Dictionary<int, DeckContaner>();

        // Container clicks select a card group. Card clicks, from the table or from the
        // selected-cards grid, add a copy to the open deck. ChangeContainerCard tracks which card
        // the upgrade and disassemble buttons act on.
        cardsTable.SetContainerClickCallback(OnContainerClick);
        cardsTable.selectedCardsGrid.ClickCard = OnCardClick;

        cardsTable.SetCardClickCallback(OnCardClick);
        cardsTable.selectedCardsGrid.ChangeContainerCard = SetContainerCard;

        SingletonOneScene<SpawnObjectManager>.Instance().CreateObjectsPool(cardToDeckEffectPrefab, 10);
        SingletonOneScene<SpawnObjectManager>.Instance().CreateObjectsPool(cardFromDeckEffectPrefab, 10);

        detailedDeckCard.SetUseBigHeader(false);
        detailedDeckCard.SetDescriptionHintsVisible(false);
        detailedDeckCard.SetCanRotate(false);

        var scrollViewPanel = deckScrollView.GetComponent<UIPanel>();
        // Y of the deck view's top visible edge: half the clip height minus the soft edge.
        // OnDeckCardHold clamps the detailed card against this. Example: a clip height of 600 with
        // softness 20 gives y = 280.
        _deckStartPosition = new Vector3(0, scrollViewPanel.finalClipRegion.w * 0.5f - scrollViewPanel.clipSoftness.y, 0);

        // Deck tiles are created in the order 2, 0, 1. Each call also sets _initDecs, so
        // OnActivated skips rebuilding them afterwards.
        UpdateDecks(2);
        UpdateDecks(0);
        UpdateDecks(1);

        UpdateAllCardsNum();
    }

    /// <summary>
    /// Ignores repeated calls with the same container, so the callbacks are re-bound only when the
    /// selection changes.
    /// </summary>
    public void SetContainerCard(CardContainer cardContainer)
    {
        if (currentCardContainer != cardContainer)
        {
            currentCardContainer = cardContainer;
            UpdateUpgradeDisassembleButton();
        }
    }

    /// <summary>
    /// Refreshes the table's mode visuals. Then, for the current container, it enables disassembly
    /// only if owned copies exceed those used in decks, and binds both mode callbacks. Example: 3
    /// owned with 3 used gives 0, so disassembly is off. With no container selected, only the
    /// visuals update.
    /// </summary>
    private void UpdateUpgradeDisassembleButton()
    {
        cardsTable.UpdateModeVisual2();

        if (currentCardContainer == null)
        {
            return;
        }

        var card = currentCardContainer.GetCard();
        int cardsInDeck = 0;

        if (_account.cardsOwned.ContainsKey(card.id))
        {
            cardsInDeck = _account.cardsOwned[card.id].count;
        }

        currentCardContainer.SetDisassemblable(cardsInDeck - _account.HowManyCardsUsed(card.id) > 0);
        currentCardContainer.SetUpgradeModeCallback(UpgradeCard);
        currentCardContainer.SetDisassembleModeCallback(DisassembleCard);
    }

    /// <summary>
    /// On every opening, rebuilds the collection for the current deck state, refreshes the deck
    /// tile texts, reapplies the kept filter and sort, and updates the mode visuals.
    /// </summary>
    protected override void OnActivated()
    {
        base.OnActivated();

        UpdateCards();

        if (!_initDecs)
        {
            UpdateDecks(2);
            UpdateDecks(0);
            UpdateDecks(1);
            UpdateAllCardsNum();
        }

        foreach (KeyValuePair<int, DeckContaner> pair in decks)
        {
            pair.Value.UpdateLocalization();
        }

        cardsTable.GetCollection().ApplyFilter(currentFilterRare, currentFilterType);
        cardsTable.GetCollection().SetSortType(_currentSortType);

        UpdateVisualMode();
    }

    /// <summary>
    /// Builds deck tile i from _account.decks[i], using one card id per deck entry in order, or no
    /// ids when that slot is null. AddDeck runs in initialization mode, so nothing scrolls; the
    /// table is only flagged for reposition.
    /// </summary>
    private void UpdateDecks(int i)
    {
        int[] cards = new int[0];

        AccountDeck deck = _account.decks[i];
        if (deck != null)
        {
            cards = new int[deck.cards.Count];
            int j = 0;
            foreach (DeckCard card in deck.cards)
            {
                cards[j++] = card.cardId;
            }
        }

        DeckData data = new DeckData(i, cards);

        AddDeck(data, true);
        decksTable.repositionNow = true;
        _initDecs = true;
    }

    /// <summary>
    /// Commits any pending deck edit before leaving. It then closes an open panel, which also
    /// commits disassembled cards, and returns every pooled tile.
    /// </summary>
    protected override void OnDeactivated()
    {
        if (_currentDeck != null)
        {
            SaveDeck();
            // Saved: the cleared cards are not a change to save again.
            _deckWasModified = false;
        }

        ClosePanel();
        ClearCards();
    }

    public void Deactivating()
    {
    }

    /// <summary>
    /// Adds cardsCount copies of the card to the table's collection data.
    /// </summary>
    private void AddCard(int cardId, int cardsCount)
    {
        CardsCollectionData2 cardsCollection = cardsTable.GetCollection();

        cardsCollection.AddToCollection(cardId, cardsCount);
    }

    /// <summary>
    /// Takes copies off the card's collection container after they leave the account. The container
    /// is dropped from the table only when no copies remain in it or in the open deck. Example: 2
    /// left and 2 removed with 1 in the deck keeps it; with 0 in the deck it is removed. Expects
    /// the card to be in the collection.
    /// </summary>
    private void CardsRemoved(int cardId, int cardsCount)
    {
        CardLevelsContainerData2 cardContainer = FindContainer(cardId);
        cardContainer.DecreaseCardsNum(cardId, cardsCount);

        int cardsInDeck = 0;
        if (_currentDeck != null)
        {
            if (_deckCards.ContainsKey(cardId))
            {
                cardsInDeck = _deckCards[cardId].cardsNum;
            }
        }

        if (cardContainer.GetCardsNum() + cardsInDeck == 0)
        {
            cardsTable.GetCollection().RemoveFromCollection(cardContainer);
            cardsTable.repositionNow = true;
        }
    }

    /// <summary>
    /// Shows the limit marker when free copies fall short of what the action needs: 1 to
    /// disassemble, 2 to upgrade an upgradable card, 0 otherwise. With a deck open, usage is
    /// counted with that deck's id. Example in Evolve: cardsNum 3 with 2 used gives 1 &lt; 2, so
    /// the marker shows.
    /// </summary>
    private void UpdateCardsLimit(CardContainer container)
    {
        int limit = _currentMode == CardsCollection2UI.Mode.Disassemble ? 1 :
            container.GetCard().IsUpgradable() ? 2 : 0;
        int inDeckCardsCount = 0;
        bool limitVisible = false;
        if (_currentDeck != null)
        {
            limitVisible = container.cardsNum - _account.HowManyCardsUsed(container.GetCard().id,
                _currentDeck.GetDeck().id) < limit;
        }
        else
        {
            limitVisible = container.cardsNum - _account.HowManyCardsUsed(container.GetCard().id) < limit;
        }
        container.SetLimitCardsVisible(limitVisible);

        container.SetUpgradable(false);
        // In Evolve, the upgrade source stack greys its front card at no copies and its back card
        // below two. Other containers are marked upgradable only when their limit marker is
        // hidden. Outside Evolve, only the disassemble source card greys out, at zero copies.
        if (_currentMode == CardsCollection2UI.Mode.Evolve)
        {
            if (container == sourceCards)
            {
                SetCardDepleted(sourceCard1, _upgradeSourceCardsCount <= 0);
                SetCardDepleted(sourceCard2, _upgradeSourceCardsCount < 2);
            }
            else
            {
                container.SetUpgradable(container.GetCard().IsUpgradable() && !limitVisible);
            }
        }
        else if (container == sourceCard)
        {
            SetCardDepleted(container.card, container.cardsNum == 0);
        }
    }

    /// <summary>
    /// Switches the open deck and rebuilds the collection for it. If a card group was selected, its
    /// page is shown and, at the end of the frame, setContainer clicks its container again so the
    /// selection carries over the rebuild.
    /// </summary>
    private void SetDeck(DeckContaner deck)
    {
        _currentDeck = deck;

        UpdateDeckButtons();

        if (deck != null)
        {
            UpdateCards();

            if (currentCardLevelsContainerData != null)
            {
                CardData card = currentCardLevelsContainerData.GetInitialCard();
                cardsTable.GetCollection().SetCurrentPageCard(card.id);
                cardsTable.repositionNow = true;
                StartCoroutine(setContainer(card.id));
            }
        }

        if (_currentDeck != null)
        {
            UIUtils.SetActive(сardsNumAnchor, true);
        }
    }

    /// <summary>
    /// Whether the enlarged card panel opened by ShowBigCard is showing; OnBackClick closes it
    /// first.
    /// </summary>
    private bool bigCardVisible = false;

    /// <summary>
    /// Each back press closes one layer. It does nothing while the deck animation runs. Otherwise
    /// it closes the big card, does nothing while an upgrade locks the panel, then closes an open
    /// panel, the selected card, the filter, and the open deck with its hide animation. Only then
    /// does it fall through to the base screen's back.
    /// </summary>
    public override void OnBackClick()
    {
        if (decksAnimator.IsBusy())
        {
            return;
        }

        if (bigCardVisible)
        {
            bigCardVisible = false;
            UIUtils.ClearCardsTextures(bigCardPanel);
            UIUtils.SetActive(bigCardPanel, false);
            return;
        }

        if (!_canCloseUpgradePanel)
        {
            return;
        }

        if (ClosePanel())
        {
            return;
        }

        if (cardsTable.CloseSelectedCard())
        {
            if (buttonFilter != null)
            {
                UIUtils.SetActive(buttonFilter.gameObject, true, true);
            }
            UpdateDeckButtons();
            return;
        }

        if (filterIsOpen)
        {
            OnFilterDialogClick();
            return;
        }

        if (_currentDeck != null)
        {
            SaveDeck();

            SetDeck(null);
            // The animation count is every deck card tile plus one; OnCardsInDeckHideAction, which
            // hides the count anchor, is passed as its callback.
            decksAnimator.PlayReverse(_deckCards.Count + 1, OnCardsInDeckHideAction);
            return;
        }

        base.OnBackClick();
    }

    /// <summary>
    /// Commits a pending deck edit before another screen activates; it never blocks the switch.
    /// </summary>
    public override bool PreActivateScreen()
    {
        if (_currentDeck != null)
        {
            SaveDeck();
        }

        return true;
    }

    private void OnCardsInDeckHideAction()
    {
        UIUtils.SetActive(сardsNumAnchor, false);
    }

    /// <summary>
    /// Closes the upgrade or disassemble panel if one is open and returns whether it did. Closing
    /// resets the mode to Normal, destroys spawned effects, repositions the table if flagged, and
    /// commits any disassembled cards.
    /// </summary>
    private bool ClosePanel()
    {
        if (!_isCardOpened)
        {
            return false;
        }

        _isCardOpened = false;

        currentCardLevelsContainerData = null;

        UIUtils.ClearCardsTextures(upgradePanel);
        UIUtils.ClearCardsTextures(disassemblePanel);

        UIUtils.SetActive(upgradePanel, false);
        UIUtils.SetActive(disassemblePanel, false);

        _currentMode = CardsCollection2UI.Mode.Normal;
        cardsTable.SetVisible(true);

        UIUtils.SetActive(selectedCardCloseButton, true, true);

        for (int i = 0; i < _createdEffects.Count; i++)
        {
            DestroyObject(_createdEffects[i]);
        }

        _createdEffects.Clear();

        if (cardsTable.repositionNow)
        {
            cardsTable.Reposition();
        }

        if (disassembleCards > 0)
        {
            SaveDisassembleCards();
        }

        UpdateUpgradeDisassembleButton();

        return true;
    }

    /// <summary>
    /// Runs after the upgrade animation: commits the upgrade, then shrinks the stack behind the two
    /// source cards by the two copies used. Example: a stack of 3 becomes 1; a stack of 2 becomes 0
    /// and is hidden.
    /// </summary>
    private void OnUpgradeAnimationFinished()
    {
        SaveUpgradeCards();

        sourceCards.SetCardsNum(sourceCards.cardsNum < 3 ? 0 : sourceCards.cardsNum - 2);
        sourceCards.gameObject.SetActive(sourceCards.cardsNum > 0);
        UpdateCardsLimit(sourceCards);

        UIUtils.SetActive(sourceCard1.gameObject, true);
        UIUtils.SetActive(sourceCard2.gameObject, true);
    }

    /// <summary>
    /// Counts two source copies as spent and adds one to the result card's number with an effect.
    /// It then hides both source cards and lets the panel be closed again.
    /// </summary>
    public void OnHideUpgradeSourceCards()
    {
        _upgradeSourceCardsCount -= 2;
        resultCard.IncreaseCardsNum();

        SpawnEffect(numbersIncreaseEffect, resultCard.cardsNumLabel.transform);

        UIUtils.SetActive(sourceCard1.gameObject, false);
        UIUtils.SetActive(sourceCard2.gameObject, false);
        sourceCard1.gameObject.SetActive(false);
        sourceCard2.gameObject.SetActive(false);
        _canCloseUpgradePanel = true;
    }

    /// <summary>
    /// Takes one copy off the disassemble source card and clears one pending disassembly;
    /// DisassembleShowRewardFlash grants the reward for the same card.
    /// </summary>
    public void DisassembleDecreaseCardsCount()
    {
        sourceCard.DecreaseCardsNum();
        UpdateCardsLimit(sourceCard);
        UIUtils.PlayTweens(ghostCard, true);

        _disassembleCardsPending--;
    }

    /// <summary>
    /// Grants and reports one card's disassembly reward and clears one pending payout. Undo is
    /// unblocked only when no payout is still pending.
    /// </summary>
    public void DisassembleShowRewardFlash()
    {
        int[] reward = OperationsCalculator.GetDisassembleReward(sourceCard.GetCard().id, 1);

        _account.AddCash(reward);

        SingletonCrossScene<AnalyticsHelper>.Instance().OnCashChange(reward, AccountUtils.CashOperationType.DisassembleCard, 1);
        _disassembleCashPending--;

        if (_disassembleCashPending == 0)
        {
            SetUndoBlocked(false);
        }

        UpdateCardsLimit(sourceCard);
    }

    /// <summary>
    /// Blocks or unblocks undo by switching the button's collider, leaving its visuals unchanged.
    /// </summary>
    private void SetUndoBlocked(bool isBlocked)
    {
        undoButton.colliderToResize.enabled = !isBlocked;
    }

    /// <summary>
    /// Selects or deselects a card group: closes the filter and forgets the selected card. With no
    /// deck open, it only refreshes which deck buttons accept the group. With a deck open, tiles
    /// outside the group are dimmed and the group's tiles scrolled into view; a null group undims
    /// all.
    /// </summary>
    private void OnContainerClick(CardLevelsContainerData2 cardLevelsContainer)
    {
        if (filterIsOpen)
        {
            OnFilterDialogClick();
        }

        currentCardContainer = null;
        currentCardLevelsContainerData = cardLevelsContainer;
        if (_currentDeck == null)
        {
            UpdateDeckButtons();
            UpdateFilterButtons();
            return;
        }

        foreach (KeyValuePair<int, CardContainer> pair in _deckCards)
        {
            pair.Value.SetDimmed(cardLevelsContainer != null && !cardLevelsContainer.Contains(pair.Key));
        }

        if (cardLevelsContainer != null)
        {
            List<GameObject> objects = new List<GameObject>();
            Dictionary<int, int> cards = cardLevelsContainer.GetCards();
            foreach (KeyValuePair<int, int> pair in cards)
            {
                CardContainer card = null;
                if (_deckCards.TryGetValue(pair.Key, out card))
                {
                    objects.Add(card.gameObject);
                }
            }

            if (objects.Count > 0)
            {
                UIUtils.MakeObjectsVisibleInScrollView(deckScrollView, objects, 10);
            }
        }
        else
        {
            UpdateFilterButtons();
        }
    }

    /// <summary>
    /// Instantiates an effect under parent and records it, so ClosePanel and SaveDisassembleCards
    /// destroy it later.
    /// </summary>
    private GameObject SpawnEffect(GameObject effectPrefab, Transform parent)
    {
        GameObject effect = Instantiate(effectPrefab);
        _createdEffects.Add(effect);

        effect.ParentTo(parent);

        return effect;
    }

    private void SetCardDepleted(CardUI card, bool isDepleted)
    {
        card.SetDepleted(isDepleted);
    }

    /// <summary>
    /// Refreshes the parts label from the account's cash whenever the lobby reports a cash change.
    /// </summary>
    private void OnCashChanged()
    {
        Debug.Log("CardsScreen: OnCashChanged");
        UIUtils.UpdateCashLabel(partsLabel, OperationsCalculator.GetParts(_account.cash), true);
    }

    /// <summary>
    /// Opens the upgrade view for the grid entry just before the current index; an index of 0 or
    /// less does nothing. An upgradable card shows two source copies and a stack of the rest (count
    /// minus two, or none below three). It also shows the next card with its owned count and its
    /// level plus one in Roman numerals. Example: 5 copies give a stack of 3.
    /// </summary>
    public void UpgradeCard(GameObject sender)
    {
        if (currentCardContainer == null)
        {
            return;
        }

        var index = cardsTable.selectedCardsGrid.GetCurrentIndex();
        if (index <= 0)
        {
            return;
        }

        var selectedContainer = cardsTable.selectedCardsGrid.cards[index - 1].GetComponent<CardContainer>();
        _selectedCard = selectedContainer;
        CardData card = selectedContainer.GetCard();

        if (card.IsUpgradable())
        {
            UIUtils.SetActive(upgradePanel, true);
            _currentMode = CardsCollection2UI.Mode.Evolve;

            sourceCard1.SetCard(card);
            sourceCard2.SetCard(card);

            _upgradeSourceCardsCount = selectedContainer.cardsNum;
            sourceCards.SetCard(card, selectedContainer.cardsNum < 3 ? 0 : selectedContainer.cardsNum - 2);
            sourceCards.gameObject.SetActive(sourceCards.cardsNum > 0);
            UpdateCardsLimit(sourceCards);

            int resultCardCount = 0;
            CardLevelsContainerData2 resultContainer = FindContainer(card.greaterCardId);
            if (resultContainer != null && resultContainer.Contains(card.greaterCardId))
            {
                resultCardCount = resultContainer.GetCardsNum(card.greaterCardId);
            }

            CardData greaterCard = CardsDB.Get(card.greaterCardId);
            resultCardLevel.text = Utils.NumeralToRoman(greaterCard.level + 1);
            resultCard.SetCard(greaterCard, resultCardCount);

            UIUtils.SetActive(sourceCard1.gameObject, true);
            UIUtils.SetActive(sourceCard2.gameObject, true);
        }

        // Marks the panel open even for a non-upgradable card, so back still closes it and
        // SaveUpgradeCards knows not to commit.
        _isNotUpgradableCardView = !card.IsUpgradable();
        _isCardOpened = true;

        UIUtils.SetActive(selectedCardCloseButton, false, true);
    }

    /// <summary>
    /// Opens the disassemble panel for the selected container with all its copies and shows the
    /// per-card reward in parts. Undo starts unblocked but disabled until a disassembly happens.
    /// </summary>
    public void DisassembleCard(GameObject sender)
    {
        if (currentCardContainer == null)
        {
            return;
        }

        CardData card = currentCardContainer.GetCard();

        _selectedCard = currentCardContainer;
        UIUtils.SetActive(disassemblePanel, true);
        _currentMode = CardsCollection2UI.Mode.Disassemble;

        sourceCard.SetCard(card, currentCardContainer.cardsNum);
        UpdateCardsLimit(sourceCard);

        int[] reward = OperationsCalculator.GetDisassembleReward(card.id, 1);
        partsReward.text = OperationsCalculator.GetParts(reward).ToString();

        SetUndoBlocked(false);
        undoButton.SetEnabled(false);

        UIUtils.UpdateCashLabel(partsLabel, OperationsCalculator.GetParts(_account.cash), false);

        _isCardOpened = true;

        UIUtils.SetActive(selectedCardCloseButton, false, true);
    }

    /// <summary>
    /// Overload for the selected-cards grid, which has no card group to pass.
    /// </summary>
    public void OnCardClick(CardContainer cardContainer)
    {
        OnCardClick(null, cardContainer);
    }

    /// <summary>
    /// Adds one copy of the clicked card to the open deck if the collection still has one, with a
    /// fly-in effect and an updated count. With no deck open, it only records the selection.
    /// </summary>
    public void OnCardClick(CardLevelsContainerData2 cardLevelsContainer, CardContainer cardContainer)
    {
        _selectedCard = cardContainer;
        int shownIndex = cardsTable.selectedCardsGrid.GetIndexCardContainer(cardContainer);

        if (_currentDeck != null)
        {
            if (cardContainer.cardsNum > 0)
            {
                if (AddCardToDeck(cardContainer.GetCard().id, 1))
                {
                    ShowEffectOnContainer(cardsTable.gameObject, cardToDeckEffectPrefab);
                    _deckWasModified = true;
                    UpdateCardsNum();
                }
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

    private Vector3 _deckStartPosition;

    /// <summary>
    /// Takes a deck tile from the pool, binds its click, fills it from data and registers it under
    /// data.id, replacing any tile with that id. Toggling the object off and on reruns its
    /// OnDisable and OnEnable handlers. Outside initialization, the table repositions and scrolls
    /// to the tile. Always returns true.
    /// </summary>
    private bool AddDeck(DeckData data, bool initialization)
    {
        DeckContaner deck = _decksPool.Get();

        deck.SetListener(OnDeckClick);

        deck.gameObject.ParentTo(decksTable.transform);
        deck.SetDeck(data);
        deck.gameObject.SetActive(false);
        deck.gameObject.SetActive(true);

        decks[data.id] = deck;

        if (!initialization)
        {
            decksTable.Reposition();
            UIUtils.MakeObjectVisibleInScrollView(decksScrollView, deck.gameObject, 10);
        }

        return true;
    }

    /// <summary>
    /// Puts cardsCount copies into the open deck after checks in this order: a deck is open, the
    /// deck is below maximum size, the card is in the collection, its armor fits, the companion
    /// rule holds, the container's per-card limit allows it, and the copies can be taken from the
    /// collection. A refused check shows a popup or logs, then returns false. Initialization mode
    /// skips scrolling and saving.
    /// </summary>
    private bool AddCardToDeck(int cardId, int cardsCount, bool initialization = false)
    {
        if (_currentDeck == null)
        {
            return false;
        }

        if (GetCardsNumInDeck() >= GameParameters.maxDeckSize)
        {
            LobbyUI.ShowPopup("popup_deck_limit_reached");
            return false;
        }

        CardLevelsContainerData2 container = FindContainer(cardId);
        if (container == null)
        {
            UnityEngine.Debug.LogError("No card container found for cardInDeck " + cardId + "(" + CardsDB.Get(cardId) + ")");
            return false;
        }

        if (!container.GetInitialCard().IsCompatibleArmorType((ArmorType)_currentDeck.GetDeck().ArmorType))
        {
            UnityEngine.Debug.LogError("Card : " + CardsDB.Get(cardId) + " not for armor: " + (ArmorType)_currentDeck.GetDeck().ArmorType);
            return false;
        }

        // Example: with a companion already in, a companion card with none of it in the deck is
        // refused, while more copies of the one already in pass. While the flag is false, it takes
        // this container's companion state.
        bool containerIsCompanion = container.IsSpawnCompanion();
        if (_isCompanionInDeck)
        {
            if (containerIsCompanion && container.GetCardsInDeck() == 0)
            {
                LobbyUI.ShowPopup("popup_companion_limit_reached");
                return false;
            }
        }
        else
        {
            _isCompanionInDeck = containerIsCompanion;
        }

        if (!container.AddCardToDeck(cardId, cardsCount))
        {
            LobbyUI.ShowPopup("popup_card_in_deck_limit_reached");
            return false;
        }

        if (!container.DecreaseCardsNum(cardId, cardsCount))
        {
            return false;
        }

        // A card already in the deck only gets its tile count raised; otherwise a pooled tile is
        // set up below.
        if (_deckCards.ContainsKey(cardId))
        {
            _deckCards[cardId].SetCardsNum(_deckCards[cardId].cardsNum + cardsCount);

            if (!initialization)
            {
                UIUtils.MakeObjectVisibleInScrollView(deckScrollView, _deckCards[cardId].gameObject, 10);
                SaveDeck();
            }

            return true;
        }

        CardContainer cardInDeck = _cardsInDeckPool.Get();
        cardInDeck.enabled = true;
        cardInDeck.SetListener(OnDeckCardClick);
        cardInDeck.SetHoldListener(OnDeckCardHold);

        cardInDeck.SetCard(CardsDB.Get(cardId), cardsCount);
        cardInDeck.SetDimmed(false);

        // Stops a SpringPosition still running on a reused tile, so it doesn't move the tile once
        // it joins the grid.
        SpringPosition springPosition = cardInDeck.gameObject.GetComponent<SpringPosition>();
        if (springPosition)
        {
            springPosition.enabled = false;
        }
        cardInDeck.gameObject.ParentTo(deckTable.transform);

        UIUtils.SetActive(cardInDeck.gameObject, false, true);
        UIUtils.SetActive(cardInDeck.gameObject, true, true);

        _deckCards[cardId] = cardInDeck;

        if (!initialization)
        {
            UIUtils.ForceGridReposition(deckTable);
            UIUtils.MakeObjectVisibleInScrollView(deckScrollView, cardInDeck.gameObject, 10);
            deckScrollView.UpdateScrollbars(true);
            SaveDeck();
        }

        return true;
    }

    /// <summary>
    /// Moves one copy of a deck card back into the collection and returns the tile to the pool at
    /// zero. It clears the companion flag when no copy of a companion container remains, then
    /// saves. SaveDeck writes nothing while removeCardOnDeck is set, which UpgradeCard(int,int)
    /// uses when pulling copies.
    /// </summary>
    private void OnDeckCardClick(CardContainer cardContainer)
    {
        if (cardContainer == null || cardContainer.cardsNum == 0)
        {
            return;
        }

        CardData cardInDeck = cardContainer.GetCard();
        if (cardInDeck == null)
        {
            Debug.LogError("Container has null card!");
            return;
        }

        CardLevelsContainerData2 container = FindContainer(cardInDeck.id);
        if (container == null)
        {
            return;
        }
        
        container.AddCardToDeck(cardInDeck.id, -1);

        cardsTable.GetCollection().AddToCollection(cardInDeck.id, 1);

        ShowEffectOnContainer(cardContainer.gameObject, cardFromDeckEffectPrefab);

        cardContainer.DecreaseCardsNum();

        if (container.IsSpawnCompanion() && container.GetCardsInDeck() == 0)
        {
            _isCompanionInDeck = false;
        }

        if (cardContainer.cardsNum == 0)
        {
            _deckCards.Remove(cardInDeck.id);
            _cardsInDeckPool.Return(cardContainer);
            deckTable.Reposition();
        }

        _deckWasModified = true;
        SaveDeck();
        UpdateCardsNum();
    }

    /// <summary>
    /// Shows the detailed card beside a held deck tile, level with the tile and clamped inside the
    /// deck view; releasing hides it. Example: with top 280 and a card half height of 100, a tile
    /// at y 250 puts the card at 180, so its top meets the edge.
    /// </summary>
    private void OnDeckCardHold(CardContainer cardContainer, bool isHold)
    {
        if (detailedDeckCardRoot == null)
        {
            Debug.LogError("detailedDeckCardRoot is null!");
            return;
        }

        if (!isHold)
        {
            detailedDeckCardRoot.SetActive(false);
            return;
        }

        if (cardContainer == null)
        {
            Debug.LogError("Container is null!");
            return;
        }

        CardData cardData = cardContainer.GetCard();
        if (cardData == null)
        {
            Debug.LogError("Container has null card!");
            return;
        }

        detailedDeckCard.SetCard(cardData);

        Transform tileParent = detailedDeckCardRoot.transform.parent;
        Vector3 cardPosInTileSpace = tileParent.InverseTransformPoint(cardContainer.transform.position);
        Vector3 localRootPos = detailedDeckCardRoot.transform.localPosition;
        localRootPos.y = cardPosInTileSpace.y;
        Bounds detailedCardSize = GetDetailedCardBoundSize();
        float detailedCardCenterOffset = detailedCardSize.size.y * detailedDeckCardRoot.transform.localScale.y * 0.5f;
        if (localRootPos.y + detailedCardCenterOffset > _deckStartPosition.y)
        {
            localRootPos.y = _deckStartPosition.y - detailedCardCenterOffset;
        }

        // The lower bound is the view's bottom edge, -_deckStartPosition.y, shifted by the tile
        // parent's offset so it lies in the same space as localRootPos.
        if (localRootPos.y - detailedCardCenterOffset < -_deckStartPosition.y - tileParent.localPosition.y)
        {
            localRootPos.y = -_deckStartPosition.y - tileParent.localPosition.y + detailedCardCenterOffset;
        }

        detailedDeckCardRoot.transform.localPosition = localRootPos;
        detailedDeckCardRoot.SetActive(true);
    }

    /// <summary>
    /// Shows the open deck's copy total over the maximum, in red unless it equals the maximum
    /// exactly. Example: with a maximum of 30, 28 copies give "[FF0000]28[-]/30".
    /// </summary>
    private void UpdateCardsNum()
    {
        if (cardsNum == null)
        {
            return;
        }

        int sum = GetCardsNumInDeck();
        string cardsNumText = sum.ToString();
        if (sum < GameParameters.maxDeckSize || sum > GameParameters.maxDeckSize)
        {
            cardsNumText = "[FF0000]" + cardsNumText + "[-]";
        }

        cardsNum.text = cardsNumText + "/" + GameParameters.maxDeckSize;

        cardsTable.UpdateCardsInDeck();
    }

    /// <summary>
    /// Writes each deck tile's back-side count the same way from the account decks, or an empty
    /// text for a null deck slot. It loops once per armor type, so decks needs a tile at every such
    /// index.
    /// </summary>
    private void UpdateAllCardsNum()
    {
        for (int i = 0; i < Enum.GetNames(typeof(AccountData.ArmorType)).Length; i++)
        {
            string cardsNumText = string.Empty;
            AccountDeck deck = _account.decks[i];
            if (deck != null)
            {
                int sum = 0;
                foreach (var card in deck.cards)
                {
                    sum += card.count;
                }
                string text = sum.ToString();
                if (sum < GameParameters.maxDeckSize || sum > GameParameters.maxDeckSize)
                {
                    text = "[FF0000]" + text + "[-]";
                }

                cardsNumText = text + "/" + GameParameters.maxDeckSize;
            }

            decks[i].UpdateCardsNumBack(cardsNumText);
        }
    }

    /// <summary>
    /// Only with no deck open: enables each deck button when no card group is selected or the
    /// group's card fits that deck's armor type.
    /// </summary>
    private void UpdateDeckButtons()
    {
        if (_currentDeck != null)
        {
            return;
        }

        for (int i = 0; i < Enum.GetNames(typeof(AccountData.ArmorType)).Length; i++)
        {
            var armorType = (AccountData.ArmorType)decks[i].GetDeck().ArmorType;
            decks[i].EnableButton(currentCardLevelsContainerData == null ||
                                  CardsDB.Get(currentCardLevelsContainerData.GetInitialCard().id).IsCompatibleArmorType(armorType));
        }
    }

    private int GetCardsNumInDeck()
    {
        int sum = 0;
        foreach (KeyValuePair<int, CardContainer> pair in _deckCards)
        {
            sum += pair.Value.cardsNum;
        }

        return sum;
    }

    /// <summary>
    /// Moves the view by zero to refresh it, then resets it to its start position.
    /// </summary>
    private void ResetScrollView(UIScrollView scrollView)
    {
        if (scrollView != null)
        {
            scrollView.MoveRelative(Vector3.zero);
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// While true, SaveDeck writes nothing; set during upgrade pulls and reset by UpdateCards and
    /// SaveUpgradeCards.
    /// </summary>
    bool removeCardOnDeck;
    /// <summary>
    /// Clears and refills the collection. With a deck open, only owned cards of its armor type are
    /// added, then the deck is rebuilt from the account; if any account card is refused, the
    /// corrected deck is saved at once. Without a deck, every owned card with copies is shown.
    /// Filters and sort are reapplied last.
    /// </summary>
    public void UpdateCards()
    {
        ClearCards();

        removeCardOnDeck = false;
        if (_currentDeck != null)
        {
            var armorType = (AccountData.ArmorType)_currentDeck.GetDeck().ArmorType;
            cardsTable.SetCurrentArmorType(armorType);

            foreach (AccountCard card in _account.cardsOwned.Values)
            {
                if (card.count == 0)
                    continue;
                var cardData = CardsDB.Get(card.cardId);

                if (!cardData.IsCompatibleArmorType(armorType))
                    continue;
                AddCard(card.cardId, card.count);
            }

            cardsTable.GetCollection().PrepareForUseInDeckEditor();

            _isCompanionInDeck = false;
            var cardsIsCorrect = true;
            foreach (DeckCard card in _account.GetDeck(armorType).cards)
            {
                if (card.count == 0)
                    continue;
                if (!AddCardToDeck(card.cardId, card.count, true))
                    cardsIsCorrect = false;
            }

            // Forces the modified flag so SaveDeck writes the deck without the refused cards; it
            // is reset further down.
            if (!cardsIsCorrect)
            {
                _deckWasModified = true;
                SaveDeck();
            }

            UpdateCardsNum();
            
            gameObject.SetActive(true);

            if (detailedDeckCardRoot != null)
            {
                detailedDeckCardRoot.SetActive(false);
            }

            cardsTable.Reposition();
            UIUtils.ForceGridReposition(deckTable);

            ResetScrollView(deckScrollView);
        }
        else
        {
            foreach (AccountCard card in _account.cardsOwned.Values)
            {
                if (card.count == 0)
                    continue;

                AddCard(card.cardId, card.count);
            }
            cardsTable.Reposition();
        }

        _deckWasModified = false;

        UpdateVisualMode();
        
        cardsTable.GetCollection().ApplyFilter(currentFilterRare, currentFilterType);
        cardsTable.GetCollection().SetSortType(_currentSortType);
    }

    /// <summary>
    /// Measures the detailed card once and caches the result. If the root is inactive, it is
    /// switched on just for the measurement and then restored to its earlier state.
    /// </summary>
    private Bounds GetDetailedCardBoundSize()
    {
        if (_detailedCardBound.size.Equals(Vector3.zero) && detailedDeckCardRoot != null)
        {
            bool isActiveCard = detailedDeckCardRoot.activeInHierarchy;
            if (!isActiveCard)
            {
                detailedDeckCardRoot.SetActive(true);
            }

            _detailedCardBound = NGUIMath.CalculateRelativeWidgetBounds(detailedDeckCardRoot.transform, detailedDeckCard.transform);
            detailedDeckCardRoot.SetActive(isActiveCard);
        }

        return _detailedCardBound;
    }


    /// <summary>
    /// Waits until the end of the frame, after the rebuild, then clicks the table container whose
    /// initial card has that id, if one exists.
    /// </summary>
    private IEnumerator setContainer(int cardId)
    {
        yield return new WaitForEndOfFrame();
        var cont = FindLevelsContainer(cardId);
        if (cont != null)
        {
            cardsTable.OnContainerClickCallback(cont);
        }

    }

    /// <summary>
    /// Applies the mode to the table and shows the count anchor only with a deck open. For an open
    /// deck it shows the localized armor name and the one class icon whose index equals the armor
    /// type.
    /// </summary>
    private void UpdateVisualMode()
    {
        cardsTable.SetMode(_currentMode);
        UIUtils.SetActive(сardsNumAnchor, _currentDeck != null);

        if (_currentDeck != null)
        {
            int armorType = _currentDeck.GetDeck().ArmorType;
            classNameLabel.text = LocalizationUtils.LocalizeText(string.Format("armor_type_{0}", armorType));

            for (int i = 0; i < classIcons.Length; i++)
            {
                UIUtils.SetActive(classIcons[i], _currentDeck != null && i == armorType);
            }
        }
    }

    /// <summary>
    /// Returns every deck card tile to its pool and clears the companion flag and deck map. It then
    /// empties the table and the user card containers and resets both scroll views.
    /// </summary>
    private void ClearCards()
    {
        ResetScrollView(deckScrollView);
        ResetScrollView(decksScrollView);
        if (_deckCards != null)
        {
            foreach (KeyValuePair<int, CardContainer> pair in _deckCards)
            {
                _cardsInDeckPool.Return(pair.Value);
            }
            _isCompanionInDeck = false;
            _deckCards.Clear();
        }
        cardsTable.Clear();
        ObjectsPool<CardLevelsContainer2> pool = LobbyUI.GetCardLevelsContainersPool2();
        _userCards.ForEach(card =>
        {
            card.Clear();
            pool.Return(card);
        });
        _userCards.Clear();

        cardsTable.HideCardsImages();
    }

    /// <summary>
    /// Opens a deck tile with the forward animation, sized by its card tiles plus one. Clicking
    /// while a deck is open acts as back, saving and closing it. Ignored while the animator runs.
    /// </summary>
    public void OnDeckClick(DeckContaner deck)
    {
        if (decksAnimator.IsBusy())
        {
            return;
        }

        if (_currentDeck != null)
        {
            OnBackClick();
            return;
        }

        SetDeck(deck);
        decksAnimator.PlayForward(_deckCards.Count + 1);
    }

    /// <summary>
    /// Returns the collection data for the card; FindLevelsContainer below returns the table's UI
    /// container whose initial card has the id, or null.
    /// </summary>
    private CardLevelsContainerData2 FindContainer(int cardId)
    {
        return cardsTable.GetCollection().FindContainerData(cardId);
    }

    private CardLevelsContainer2 FindLevelsContainer(int cardId)
    {
        return cardsTable.GetCardLevelContainers().FirstOrDefault(x => x.GetInitialCard().id == cardId);
    }

    #region RewardScreen
    /// <summary>
    /// Spawns a pooled effect at the container, then reparents it to this screen. Setting
    /// transform.parent keeps world position, so the effect stays where the container is without
    /// belonging to it.
    /// </summary>
    private void ShowEffectOnContainer(GameObject container, GameObject effect)
    {
        if (container == null || effect == null)
        {
            return;
        }

        GameObject newPrefab = SingletonOneScene<SpawnObjectManager>.Instance().Spawn(effect);
        newPrefab.ParentTo(container.transform);
        newPrefab.transform.parent = transform;
    }
    #endregion

    /// <summary>
    /// Polls once per frame until the animation stops, then commits the upgrade and clears the
    /// handle so another upgrade can start.
    /// </summary>
    public IEnumerator WaitAnimationFinish(Animation animation)
    {
        while (animation.isPlaying)
        {
            yield return null;
        }
        OnUpgradeAnimationFinished();
        _upgradeEffectCoroutine = null;
    }


    /// <summary>
    /// Handle of the running WaitAnimationFinish; while it is set, new upgrades are ignored.
    /// </summary>
    private Coroutine _upgradeEffectCoroutine;

    /// <summary>
    /// Effects spawned by SpawnEffect, destroyed together when a panel closes or disassembly is
    /// committed.
    /// </summary>
    private List<GameObject> _createdEffects;

    private ObjectsPool<CardContainer> _cardsInDeckPool;
    private ObjectsPool<DeckContaner> _decksPool;
    /// <summary>
    /// Whether the filter dialog is shown in place of the deck views.
    /// </summary>
    private bool filterIsOpen = false;
    /// <summary>
    /// Card container the upgrade, disassemble and big-card actions use; set by SetContainerCard
    /// and cleared by OnContainerClick.
    /// </summary>
    private CardContainer currentCardContainer;
    /// <summary>
    /// Selected card group, used to enable deck buttons and restored after SetDeck; ClosePanel
    /// clears it.
    /// </summary>
    private CardLevelsContainerData2 currentCardLevelsContainerData;

    #region Источники боезапаса
    /// <summary>
    /// Refuses when free and in-deck copies together are under two, or the account check fails.
    /// Otherwise it upgrades at once if at least one copy remains beyond decks' use, and asks first
    /// if not. Example: 1 free, 2 in deck, 2 used gives 1, so it upgrades directly; 0 free gives 0
    /// and asks. Returns true unless refused.
    /// </summary>
    private bool CheckCanUpgrade(int usedMax, int cardInDeck)
    {
        if (_upgradeSourceCardsCount + cardInDeck < 2)
        {
            LobbyUI.ShowPopup("popup_upgrade_no_cards");
            return false;
        }

        if (!AccountUtils.CanUpgradeCard(_account, sourceCard1.GetCard().id, 1))
        {
            LobbyUI.ShowPopup("popup_not_can_complete_deck");
            return false;
        }

        if (_upgradeSourceCardsCount + cardInDeck - usedMax >= 2)
        {
            UpgradeCard(usedMax, cardInDeck);
        }
        else
        {
            if (_upgradeSourceCardsCount + cardInDeck - usedMax == 1)
            {
                UpgradeCard(usedMax, cardInDeck);
            }
            else
            {
                MessageBox.ShowMessage("popup_deck_will_not_complete", null, null, "button_ok", () => UpgradeCard(usedMax, cardInDeck), "button_cancel");
            }
        }

        return true;
    }

    /// <summary>
    /// Allows one more disassembly when the source card has a copy not already pending and,
    /// counting deck copies, more copies remain than decks use. Example: 3 shown, 1 in deck, 1
    /// pending, 2 used gives 3 − 2 = 1, so it is allowed.
    /// </summary>
    private bool CheckCanDisassemble()
    {
        if (sourceCard.cardsNum - _disassembleCardsPending == 0)
        {
            LobbyUI.ShowPopup("popup_disassemble_no_cards");
            return false;
        }

        if (!AccountUtils.CanDisassembleCard(_account, sourceCard.GetCard().id, disassembleCards))
        {
            LobbyUI.ShowPopup("popup_not_can_complete_deck");
            return false;
        }

        int cardInDeckCount = 0;
        if (_currentDeck != null)
        {
            if (_deckCards.ContainsKey(sourceCard.GetCard().id))
            {
                cardInDeckCount = _deckCards[sourceCard.GetCard().id].cardsNum;
            }
        }

        int total = sourceCard.cardsNum + cardInDeckCount - _disassembleCardsPending;
        if (total - _account.HowManyCardsUsed(sourceCard.GetCard().id) < 1)
        {
            LobbyUI.ShowPopup("popup_disassemble_cards_used");
            return false;
        }

        return true;
    }


    /// <summary>
    /// Ignored while an upgrade animation runs. Tops free copies up to two by pulling copies from
    /// the open deck with OnDeckCardClick, flagging removeCardOnDeck so each pull isn't saved on
    /// its own. It then plays the panel animation and locks closing until it ends.
    /// </summary>
    private void UpgradeCard(int usedMax, int cardInDeck)
    {
        if (_upgradeEffectCoroutine != null)
        {
            return;
        }

        while (_upgradeSourceCardsCount < 2)
        {
            var card = _deckCards.First(x => x.Key == sourceCard1.GetCard().id).Value;
            removeCardOnDeck = true;
            OnDeckCardClick(card);
            _upgradeSourceCardsCount++;
        }

        upgradeEffect.SetActive(true);

        Animation animation = upgradePanel.GetComponent<Animation>();

        if (animation)
        {
            animation.enabled = true;
            animation.Rewind();
            animation.Play();
            _canCloseUpgradePanel = false;
            _upgradeEffectCoroutine = StartCoroutine(WaitAnimationFinish(animation));
        }
    }

    /// <summary>
    /// Counts copies used by decks and copies in the open deck, then hands over to CheckCanUpgrade;
    /// ignored while an upgrade animation runs.
    /// </summary>
    public void OnUpgradeClick()
    {
        if (_upgradeEffectCoroutine != null)
        {
            return;
        }

        int id = sourceCard1.GetCard().id;
        int usedMax = _account.HowManyCardsUsed(id);
        int cardInDeck = 0;
        if (_currentDeck != null)
        {
            if (_deckCards.ContainsKey(id))
            {
                cardInDeck = _deckCards[id].cardsNum;
            }
        }
        CheckCanUpgrade(usedMax, cardInDeck);
    }

    /// <summary>
    /// Starts one disassembly: enables undo and spawns the effect, with its MessageSender aimed at
    /// this object. It counts one pending card and one pending payout and blocks undo until that
    /// payout is made.
    /// </summary>
    public void OnDisassembleClick()
    {
        if (!CheckCanDisassemble())
        {
            return;
        }

        undoButton.SetEnabled(true);

        GameObject effect = SpawnEffect(disassembleEffectPrefab, dissasembleEffectParent);
        effect.GetComponent<MessageSender>().target = gameObject;
        _disassembleCardsPending++;
        _disassembleCashPending++;
        disassembleCards++;

        SetUndoBlocked(true);
    }

    /// <summary>
    /// Reverses one disassembly: puts a copy back on the source card, charges the reward back and
    /// reports it. Undo is disabled once the count is back where the panel started.
    /// </summary>
    public void OnUndoClick()
    {
        var card = sourceCard.GetCard();
        sourceCard.IncreaseCardsNum();
        UpdateCardsLimit(sourceCard);

        int[] reward = OperationsCalculator.GetDisassembleReward(card.id, 1);
        _account.ChargeCash(reward, AccountUtils.CashOperationType.DisassembleCard, -1);

        SingletonCrossScene<AnalyticsHelper>.Instance().OnCashChange(reward, AccountUtils.CashOperationType.DisassembleCard, -1);

        SpawnEffect(numbersIncreaseEffect, sourceCard.cardsNumLabel.transform);

        if (sourceCard.cardsNum == _selectedCard.cardsNum)
        {
            undoButton.SetEnabled(false);
        }

        disassembleCards--;
    }
    #endregion

    #region Фильтры

    /// <summary>
    /// Toggles the filter dialog, swapping it with the deck views and switching the filter and
    /// apply buttons; ignored while the deck animation runs.
    /// </summary>
    public void OnFilterDialogClick()
    {
        if (decksAnimator.IsBusy())
        {
            return;
        }

        filterIsOpen = !filterIsOpen;
        UIUtils.SetActive(filter, filterIsOpen);
        UIUtils.SetActive(DeckGameObject, !filterIsOpen);
        UIUtils.SetActive(DecksGameObject, !filterIsOpen);

        if (buttonFilter != null)
        {
            UIUtils.SetActive(buttonFilter.gameObject, !filterIsOpen);
        }
        if (buttonFilterApply != null)
        {
            UIUtils.SetActive(buttonFilterApply.gameObject, filterIsOpen);
        }
    }
    /// <summary>
    /// The clicked object's name must match a FilterRare member, since Enum.Parse throws otherwise;
    /// XOR toggles that flag. The filter button's marker shows whenever any type flag is set or
    /// rarity differs from All.
    /// </summary>
    public void OnRareFilterClick(GameObject obj)
    {
        var filter = (CardsCollectionData2.FilterRare)Enum.Parse(typeof(CardsCollectionData2.FilterRare), obj.name);
        currentFilterRare = currentFilterRare ^ filter;

        UpdateFilterButtons();
        cardsTable.GetCollection().ApplyFilter(currentFilterRare, currentFilterType);
        if (buttonFilter != null)
        {
            buttonFilter.SetMarkerVisible(currentFilterType != 0 || currentFilterRare != CardsCollectionData2.FilterRare.All);
        }
    }

    /// <summary>
    /// Works like the rarity handler, with the object name parsed as a FilterType member.
    /// </summary>
    public void OnTypeFilterClick(GameObject obj)
    {
        var filter = (CardsCollectionData2.FilterType) Enum.Parse(typeof(CardsCollectionData2.FilterType), obj.name);
        currentFilterType = currentFilterType ^ filter;

        UpdateFilterButtons();
        cardsTable.GetCollection().ApplyFilter(currentFilterRare, currentFilterType);
        if (buttonFilter != null)
        {
            buttonFilter.SetMarkerVisible(currentFilterType != 0 || currentFilterRare != CardsCollectionData2.FilterRare.All);
        }
    }

    /// <summary>
    /// Highlights each button whose flag is fully set in the given masks.
    /// </summary>
    public void UpdateFilterButton(CardsCollectionData2.FilterRare rare, CardsCollectionData2.FilterType type)
    {
        ButtonRareCommon.SetHighlight((rare & CardsCollectionData2.FilterRare.Common) == CardsCollectionData2.FilterRare.Common);
        ButtonRareUnCommon.SetHighlight((rare & CardsCollectionData2.FilterRare.UnCommon) == CardsCollectionData2.FilterRare.UnCommon);
        ButtonRareRare.SetHighlight((rare & CardsCollectionData2.FilterRare.Rare) == CardsCollectionData2.FilterRare.Rare);
        ButtonRareEpic.SetHighlight((rare & CardsCollectionData2.FilterRare.Epic) == CardsCollectionData2.FilterRare.Epic);
        ButtonRareLegendary.SetHighlight(
            (rare & CardsCollectionData2.FilterRare.Legendary) == CardsCollectionData2.FilterRare.Legendary);

        ButtonTypeMove.SetHighlight((type & CardsCollectionData2.FilterType.Move) == CardsCollectionData2.FilterType.Move);
        ButtonTypeUse.SetHighlight((type & CardsCollectionData2.FilterType.Use) == CardsCollectionData2.FilterType.Use);
        ButtonTypeEquip.SetHighlight((type & CardsCollectionData2.FilterType.Equip) == CardsCollectionData2.FilterType.Equip);
    }

    public void UpdateFilterButtons()
    {
        UpdateFilterButton(currentFilterRare, currentFilterType);
    }

    #endregion

    /// <summary>
    /// Writes only when the open deck was edited and no upgrade pull is running. It saves the tile
    /// counts to the account and locally, sends them to the server, selects this deck's armor and
    /// drops the hero model. Buttons and all deck counts are always refreshed. Needs _currentDeck
    /// set when it writes.
    /// </summary>
    private void SaveDeck()
    {
        if (_deckWasModified && !removeCardOnDeck)
        {
            ArmorType armorType = (ArmorType)_currentDeck.GetDeck().ArmorType;
            _convertedUserDeck = new Dictionary<int, int>();
            foreach (KeyValuePair<int, CardContainer> pair in _deckCards)
            {
                _convertedUserDeck[pair.Key] = pair.Value.cardsNum;
            }

            if (_convertedUserDeck != null)
            {
                AccountUtils.ModifyDeck(_account, armorType, _convertedUserDeck);
                Utils.SaveAccount();
            }

            MessageBox.HideMessage();
            ServerRequest.ModifyDeck(armorType, _convertedUserDeck);
            _convertedUserDeck = null;

            _account.selectedArmor = armorType;

            SingletonOneScene<CharactersModelsManager>.Instance().DestroyModel(_account.GetPlayerUnitDataId(PlayerUnits.Hero));
        }

        UpdateUpgradeDisassembleButton();
        UpdateAllCardsNum();
    }

    /// <summary>
    /// Commits the session's disassemblies; removed copies are those taken off the source card plus
    /// those still pending. Example: 5 at start, 3 shown, 1 pending gives 3 removed. Unpaid rewards
    /// are granted together, and the account, collection and server are updated. Effects are
    /// destroyed and the counter reset in every case.
    /// </summary>
    private void SaveDisassembleCards()
    {
        int cardCountBefore = _selectedCard.cardsNum;
        int cardsRemovedCount = cardCountBefore - sourceCard.cardsNum + _disassembleCardsPending;
        _disassembleCardsPending = 0;

        if (cardsRemovedCount > 0)
        {
            int[] reward = OperationsCalculator.GetDisassembleReward(sourceCard.GetCard().id, _disassembleCashPending);
            _account.AddCash(reward);

            SingletonCrossScene<AnalyticsHelper>.Instance().OnCashChange(reward, AccountUtils.CashOperationType.DisassembleCard, 1);
            _disassembleCashPending = 0;

            AccountUtils.RemoveAccountCards(_account, sourceCard.GetCard().id, cardsRemovedCount);
            Utils.SaveAccount();

            CardsRemoved(sourceCard.GetCard().id, cardsRemovedCount);
            MessageBox.HideMessage();

            ServerRequest.DisassembleCard(sourceCard.GetCard().id, cardsRemovedCount);
        }

        for (int i = 0; i < _createdEffects.Count; i++)
        {
            DestroyObject(_createdEffects[i]);
        }

        _createdEffects.Clear();

        disassembleCards = 0;
    }

    /// <summary>
    /// Stops the upgrade animation and its coroutine and hides the source cards. For an upgradable
    /// card, it applies one upgrade: adds the result card, removes two source copies and syncs each
    /// deck the upgrade changed.
    /// </summary>
    private void SaveUpgradeCards()
    {
        if (_selectedCard == null)
        {
            return;
        }
        int id = _selectedCard.GetCard().id;
        Animation animation = upgradePanel.GetComponent<Animation>();

        if (animation)
        {
            if (_upgradeEffectCoroutine != null)
            {
                StopCoroutine(_upgradeEffectCoroutine);
                _upgradeEffectCoroutine = null;
            }

            animation.Stop();
            animation.Rewind();
            animation.enabled = false;
        }
        UIUtils.SetActive(sourceCard1.gameObject, false);
        UIUtils.SetActive(sourceCard2.gameObject, false);

        if (!_isNotUpgradableCardView)
        {
            const int count = 1;
            AccountDeck[] decks = AccountUtils.UpgradeCard2(_account, id, count);

            Utils.SaveAccount();
            AddCard(resultCard.GetCard().id, count);
            cardsTable.repositionNow = true;

            CardsRemoved(id, 2 * count);
            MessageBox.HideMessage();
            upgradeEffect.SetActive(false);
            upgradePanel.GetComponent<Animation>().enabled = false;

            // The loop index pairs each returned deck with _account.decks at the same position and
            // doubles as its armor type. Before the upgrade request, each changed deck is sent
            // without its positively counted cards.
            int i = -1;
            foreach (AccountDeck deck in decks)
            {
                i++;
                if (_account.decks[i] == null || deck.cards.Count <= 0)
                {
                    continue;
                }

                Dictionary<int, int> convertedDeck = _account.decks[i].ToCardsDictionary();
                foreach (var c in deck.cards.Where(x => x.count > 0))
                {
                    convertedDeck.Remove(c.cardId);
                }

                ServerRequest.ModifyDeck((ArmorType) i, convertedDeck);
            }
            // After the upgrade request, each changed deck is sent again in full. For the open
            // deck, the first positively counted card goes back onto the tiles.
            ServerRequest.UpgradeCard(id, count);
            i = -1;
            foreach (AccountDeck deck in decks)
            {
                i++;
                if (_account.decks[i] != null && deck.cards.Count > 0)
                {
                    Dictionary<int, int> convertedDeck = _account.decks[i].ToCardsDictionary();
                    ServerRequest.ModifyDeck((ArmorType)i, convertedDeck);
                    
                    if (_currentDeck != null && i == _currentDeck.GetDeck().ArmorType)
                    {
                        DeckCard overCard = deck.cards.FirstOrDefault(x => x.count > 0);
                        if (overCard != null)
                        {
                            // The copies added back are capped by the negative entry's count and
                            // by the copies owned. Example: −2 with 1 owned adds 1.
                            var count1 = Math.Min(-deck.cards.First(x => x.count < 0).count, _account.cardsOwned[overCard.cardId].count);
                            if (AddCardToDeck(overCard.cardId, count1))
                            {
                                UpdateCardsNum();
                            }
                        }
                    }
                }
            }
            UpdateCardsNum();
            UpdateAllCardsNum();
            removeCardOnDeck = false;
        }
    }
    #region Выделение карт в колоде
    /// <summary>
    /// Shows the enlarged panel for the current card container with its rotation reset; a container
    /// must be selected.
    /// </summary>
    public void ShowBigCard()
    {
        bigCardVisible = true;
        UIUtils.SetActive(bigCardPanel, true);
        bigCard.SetCard(currentCardContainer.GetCard());
        bigCard.card.ResetRotation(false);
    }

    #endregion

    /// <summary>
    /// Puts the deck card list back at its start position.
    /// </summary>
    public void ResetCardsScroll()
    {
        ResetScrollView(deckScrollView);
    }
}
