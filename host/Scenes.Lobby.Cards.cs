using System;
using System.Collections;
using System.Linq;
using SelroVan.Operations;
using UnityEngine;

/// <summary>The lobby's screens of cards: the deck editor, craft with the boosters, the shop, the starter pack offer and the cards help.</summary>
public static partial class Scenes
{
    static partial void CardScreens(LobbyUI ui)
    {
        New("SpawnObjectManager", ui.transform).AddComponent<SpawnObjectManager>();
        // the prefabs the screens instantiate, kept out of sight
        Transform prefabs = New("CardPrefabs", ui.transform).transform;
        prefabs.gameObject.SetActive(false);
        CardUI card = Card("Card", prefabs);
        DeckScreen(ui, prefabs, card);
        CraftScreen(ui, prefabs, card);
        ShopScreen(ui, prefabs, card);
        StarterPackScreen(ui);
        HelpCardsScreen(ui, card);
    }

    /// <summary>The deck editor: the decks, the cards table with the opened card's levels, the deck's cards, filters, evolving and disassembling.</summary>
    static void DeckScreen(LobbyUI ui, Transform prefabs, CardUI card)
    {
        var deck = CardsScreen<DeckCardsEditor2UI>(ui, "DeckScreen");
        deck.tabsType = SwitchableScreen.TabsPanelType.CardsAndDecks;
        Transform t = deck.transform;

        // a deck's tile: its armour class's icon (the button that opens it), name and count
        var deckUi = New("Deck", prefabs).AddComponent<DeckUI2>();
        deckUi.deckName = Label("DeckName", deckUi.transform, "").GetComponent<UILabel>();
        deckUi.cardInDeck = Label("DeckCount", deckUi.transform, "").GetComponent<UILabel>();
        deckUi.icons = Enum.GetNames(typeof(SelroVan.GameData.AccountData.ArmorType)).Select(armor =>
        {
            GameObject icon = Button(armor + "Deck", deckUi.transform, armor, deckUi, "ShowDeck");
            icon.SetActive(false);
            return icon;
        }).ToArray();
        // a locked class's lock; its animation plays once the class is unlocked
        deckUi.armorLock = New("Lock", deckUi.transform).AddComponent<ArmorLockUI>();
        deckUi.armorLock.gameObject.AddComponent<UISprite>();
        Clip("Unlocking", deckUi.armorLock.transform, deckUi.armorLock.gameObject, false, "LockAnimationEnded");
        GameButton(deckUi.gameObject);
        deck.deckPrefab = New("DeckTile", prefabs).AddComponent<DeckContaner>();
        deck.deckPrefab.deckPrefab = deckUi;
        deck.deckPrefab.deckHolder = deck.deckPrefab.transform;
        deck.DecksGameObject = New("Decks", t);
        deck.decksTable = deck.DecksGameObject.AddComponent<UIGrid>();
        deck.decksScrollView = deck.DecksGameObject.AddComponent<UIScrollView>();

        // the cards table: a cell per level chain; a clicked cell opens its levels, each with evolve and disassemble
        var cell = New("Cell", prefabs).AddComponent<CardLevelsContainer2>();
        cell.cardContainer = Tile("CellCard", cell.transform, card, false);
        cell.inDeckLabel = Label("InDeck", cell.transform, "").GetComponent<UILabel>();
        cell.gameObject.AddComponent<Named>();
        ui.cardLevelsContainerPrefab = cell;
        deck.cardsTable = New("Table", t).AddComponent<CardsCollection2UI>();
        deck.cardsTable.containerPrefab = cell;
        CardContainer level = Tile("LevelTile", prefabs, card, true);
        level.upgradeModeButton = GameButton(Message("EvolveButton", level.controlButtonsRoot.transform, "Evolve", level, "OnUpgradeButtonClick"));
        level.disassembleModeButton = GameButton(Message("DisassembleButton", level.controlButtonsRoot.transform, "Disassemble", level, "OnDisassembleButtonClick"));
        deck.cardsTable.selectedCardPrefab = level;
        deck.cardsTable.selectedCardsGrid = New("Levels", t).AddComponent<UICardScroll>();

        // the open deck's cards; a click takes one back
        deck.DeckGameObject = Hidden("DeckCards", t);   // shown once a deck opens
        deck.deckTable = deck.DeckGameObject.AddComponent<UIGrid>();
        deck.deckScrollView = deck.DeckGameObject.AddComponent<UIScrollView>();
        deck.deckScrollView.gameObject.AddComponent<UIPanel>();
        deck.cardInDeckPrefab = Tile("DeckCard", prefabs, card, true);
        deck.cardsNum = Label("DeckSize", t, "").GetComponent<UILabel>();
        deck.classNameLabel = Label("DeckClass", t, "").GetComponent<UILabel>();
        deck.сardsNumAnchor = deck.cardsNum.gameObject;
        // opening a deck: the decks slide out, then its cards drop in
        deck.decksAnimator = New("DecksAnimator", t).AddComponent<TweenDeck>();
        deck.decksAnimator.decksGrid = deck.DecksGameObject;
        deck.decksAnimator.cardsGrid = deck.DeckGameObject;
        deck.decksAnimator.cardsEditor = deck;
        deck.decksAnimator.decksHint = Hidden("DecksHint", t);
        deck.decksAnimator.cardsHint = Hidden("CardsHint", t);
        foreach (GameObject grid in new[] { deck.DecksGameObject, deck.DeckGameObject }) grid.AddComponent<TweenPosition>().enabled = false;

        // the filters: the buttons are named after the flags they toggle
        deck.filter = New("Filter", t);
        deck.filter.SetActive(false);
        deck.buttonFilter = GameButton(Button("FilterButton", t, "Filter", deck, "OnFilterDialogClick"));
        deck.buttonFilterApply = GameButton(Button("FilterApply", t, "Apply", deck, "OnFilterDialogClick"));
        deck.buttonFilterApply.gameObject.SetActive(false);
        GameButtonUI Filter(object flag, string method) => GameButton(Message(flag.ToString(), deck.filter.transform, flag.ToString(), deck, method));
        deck.ButtonRareCommon = Filter(CardsCollectionData2.FilterRare.Common, "OnRareFilterClick");
        deck.ButtonRareUnCommon = Filter(CardsCollectionData2.FilterRare.UnCommon, "OnRareFilterClick");
        deck.ButtonRareRare = Filter(CardsCollectionData2.FilterRare.Rare, "OnRareFilterClick");
        deck.ButtonRareEpic = Filter(CardsCollectionData2.FilterRare.Epic, "OnRareFilterClick");
        deck.ButtonRareLegendary = Filter(CardsCollectionData2.FilterRare.Legendary, "OnRareFilterClick");
        deck.ButtonTypeMove = Filter(CardsCollectionData2.FilterType.Move, "OnTypeFilterClick");
        deck.ButtonTypeUse = Filter(CardsCollectionData2.FilterType.Use, "OnTypeFilterClick");
        deck.ButtonTypeEquip = Filter(CardsCollectionData2.FilterType.Equip, "OnTypeFilterClick");

        // evolving: two copies merge into the next level as the panel's animation plays
        deck.upgradePanel = New("EvolvePanel", t);
        Transform evolve = deck.upgradePanel.transform;
        var merge = new AnimationClip { length = 1f };
        var animation = deck.upgradePanel.AddComponent<Animation>();
        animation.AddClip(merge, "merge");
        animation.clip = merge;
        deck.sourceCard1 = Card("Source1", evolve);
        deck.sourceCard2 = Card("Source2", evolve);
        deck.sourceCards = Tile("SourcePile", evolve, card, false);
        deck.resultCard = Tile("Result", evolve, card, false);
        deck.resultCardLevel = Label("ResultLevel", evolve, "").GetComponent<UILabel>();
        Button("EvolveConfirm", evolve, "Evolve", deck, "OnUpgradeClick");
        deck.upgradeEffect = Clip("MergeEffect", evolve, deck.gameObject, false, "OnHideUpgradeSourceCards");
        deck.upgradePanel.SetActive(false);

        // disassembling: each click's effect takes a copy and pays its parts; undo gives one back
        deck.disassemblePanel = New("DisassemblePanel", t);
        Transform disassemble = deck.disassemblePanel.transform;
        deck.sourceCard = Tile("Disassembled", disassemble, card, false);
        deck.partsReward = Label("PartsReward", disassemble, "").GetComponent<UILabel>();
        deck.partsLabel = Label("Parts", disassemble, "").GetComponent<UILabel>();
        deck.disassembleButton = GameButton(Button("DisassembleConfirm", disassemble, "Disassemble", deck, "OnDisassembleClick"));
        deck.undoButton = GameButton(Button("Undo", disassemble, "Undo", deck, "OnUndoClick"));
        deck.undoButton.colliderToResize = deck.undoButton.gameObject.AddComponent<BoxCollider>();
        deck.disassembleEffectPrefab = Clip("DisassembleEffect", prefabs, null, true, "DisassembleDecreaseCardsCount", "DisassembleShowRewardFlash");
        deck.disassembleEffectPrefab.AddComponent<MessageSender>();
        deck.disassembleEffectPrefab.SetActive(true);
        deck.dissasembleEffectParent = disassemble;
        deck.disassemblePanel.SetActive(false);

        deck.bigCardPanel = New("BigCardPanel", t);
        deck.bigCard = Tile("BigCard", deck.bigCardPanel.transform, card, false);
        deck.bigCardPanel.SetActive(false);
        deck.detailedDeckCard = Card("DetailedCard", t);
        deck.detailedDeckCardRoot = deck.detailedDeckCard.gameObject;
        deck.detailedDeckCardRoot.SetActive(false);
        Parts(deck);
    }

    /// <summary>The craft screen (craft levels, their chances and price, the crafted card) with the boosters' panel.</summary>
    static void CraftScreen(LobbyUI ui, Transform prefabs, CardUI card)
    {
        var craft = CardsScreen<CraftScreen>(ui, "CraftScreen");
        craft.craftScreenRoot = New("Craft", craft.transform);
        Transform root = craft.craftScreenRoot.transform;
        // a button per craft level, named by its number
        craft.craftLevelsButtonsContainer = New("CraftLevels", root).transform;
        foreach (AccountUtils.CraftLevel craftLevel in Enum.GetValues(typeof(AccountUtils.CraftLevel)))
        {
            GameObject button = Message(((int)craftLevel).ToString(), craft.craftLevelsButtonsContainer, craftLevel.ToString(), craft, "OnCraftLevelClick");
            GameButton(button);
            button.AddComponent<ButtonReference>();
        }
        craft.chanceLabels = New("Chances", root).transform;
        for (int rarity = 0; rarity < 5; rarity++) New(rarity.ToString(), craft.chanceLabels).AddComponent<ProgressBarUI>();
        craft.priceLabel = Label("Price", root, "").GetComponent<UILabel>();
        craft.cashLabel = Label("Parts", root, "").GetComponent<UILabel>();
        craft.craftButton = GameButton(Button("CraftButton", root, "Craft", craft, "OnCraftClick"));
        craft.craftedCardPreview = Card("CraftedCard", root);
        craft.unfinishedCardPreview = Card("UnfinishedCard", root);
        craft.unfinishedCardPreview.gameObject.SetActive(false);
        craft.craftCardAnimation = Clip("CraftAnimation", root, craft.gameObject, false, "ShowCard", "ShowFinishedCard", "ShowCraftResult");
        craft.craftSuccessAnimation = Clip("CraftSucceeded", root, craft.gameObject, true, "CraftResultAnimationEnded");
        craft.craftFailAnimation = Clip("CraftFailed", root, craft.gameObject, true, "CraftResultAnimationEnded");
        craft.controlsBlocker = New("Blocker", root);
        craft.controlsBlocker.SetActive(false);

        // the boosters: the pack opens, then each card is turned by a click
        var boosters = New("Boosters", craft.transform).AddComponent<BoostersScreenUI>();
        craft.boostersScreenUI = boosters;
        boosters.craftScreen = craft;
        boosters.defaultBoosterButtonText = "Open";
        boosters.boostersCountLabel = Label("BoostersCount", boosters.transform, "").GetComponent<UILabel>();
        boosters.boosterOpenButton = Reference("OpenBooster", boosters.transform, boosters, "OpenBooster");
        boosters.boosterPanel = New("BoosterPanel", boosters.transform);
        boosters.openBoosterEffect = Clip("PackOpening", boosters.boosterPanel.transform, boosters.gameObject, true, "BoosterOpened");
        boosters.openBoosterEffect.AddComponent<TweenPosition>().enabled = false;
        boosters.openBoosterEffect.AddComponent<TweenRotation>().enabled = false;
        boosters.cardsPanel = New("BoosterCards", boosters.boosterPanel.transform);
        GameObject opening = Clip("Opening", prefabs, null, false), reveal = Clip("Reveal", prefabs, null, true);
        boosters.cards = Enumerable.Range(0, GameParameters.boosterCardsCount).Select(i =>
        {
            var boosterCard = Label("BoosterCard" + i, boosters.cardsPanel.transform, "?").AddComponent<BoosterCardUI>();
            boosterCard.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(boosterCard, "OpenManually"));
            boosterCard.boxCollider = boosterCard.gameObject.AddComponent<BoxCollider>();
            Card("BoosterCardFace" + i, boosterCard.transform);
            ObjectReference Effect(GameObject prefab, int rarity) { var reference = New(prefab.name + rarity, boosterCard.transform).AddComponent<ObjectReference>(); reference.prefab = prefab; reference.activeOnCreate = false; return reference; }
            boosterCard.openingEffects = Enumerable.Range(0, 5).Select(r => Effect(opening, r)).ToArray();
            boosterCard.revealEffects = Enumerable.Range(0, 5).Select(r => Effect(reveal, r)).ToArray();
            return boosterCard;
        }).ToArray();
        boosters.continueButtonsGrid = New("ContinueButtons", boosters.cardsPanel.transform).AddComponent<UIGridCentered>();
        boosters.continueButton = Reference("NextBooster", boosters.continueButtonsGrid.transform, boosters, "OpenBooster");
        Button("BoostersBack", boosters.cardsPanel.transform, "Back", boosters, "OnBackClick");
        boosters.boosterPanel.SetActive(false);
        Parts(craft);
        Parts(boosters);
    }

    /// <summary>The shop: a button per cash conversion pack, the promo code with its dialog, and the rewards it grants.</summary>
    static void ShopScreen(LobbyUI ui, Transform prefabs, CardUI card)
    {
        var shop = CardsScreen<ShopScreenUI>(ui, "ShopScreen");
        shop.conversionButtons = Enum.GetValues(typeof(ConvertCashRequest.CashConversionPack)).Cast<object>().Select(pack =>
        {
            GameObject button = Message(pack.ToString(), shop.transform, pack.ToString(), shop, "OnConversionPackClick");
            var item = button.AddComponent<ShopScreenItem>();
            // the pack's name, a text id by kind and by whether it holds one
            string kind = pack.ToString(), one = kind.EndsWith("1") ? "one" : "count";
            item.nameLabel = Keyed("Name", button.transform, kind.StartsWith("Booster") ? "booster_pack_" + one
                : (kind.StartsWith("Craft") ? "craft_rune" : "revive_rune") + (one == "one" ? "_one_pack_name" : "s_pack_name"));
            item.priceLabel = Label("Price", button.transform, "").GetComponent<UILabel>();
            return button;
        }).ToArray();
        shop.promoCodePanel = New("PromoCode", shop.transform);
        Button("PromoCodeButton", shop.promoCodePanel.transform, "Promo code", shop, "OnPromoCodeClick");
        shop.promoCodeDialog = New("PromoCodeDialog", shop.transform);
        shop.promoCodeInput = New("PromoCodeInput", shop.promoCodeDialog.transform).AddComponent<UIInput>();
        // the placeholder's text id, which the shop compares the field's text against
        shop.promoCodeInput.label = Localized("PromoCodeText", shop.promoCodeInput.transform, "label_promo_code_placeholder");
        shop.promoCodeInput.gameObject.AddComponent<UILocalize>().key = "label_promo_code_placeholder";
        shop.promoCodeInput.onSubmit.Add(new EventDelegate(shop, "OnPromoCodeSubmitClick"));
        Button("PromoCodeOk", shop.promoCodeDialog.transform, "OK", shop, "OnPromoCodeSubmitClick");
        Button("PromoCodeCancel", shop.promoCodeDialog.transform, "Cancel", shop, "OnCancelPromoCodeClick");
        shop.promoCodeDialog.SetActive(false);
        shop.rewardsScreen = New("Rewards", shop.transform).AddComponent<RewardsScreenUI>();
        shop.rewardsScreen.cardPrefab = card;
        shop.rewardsScreen.cardContainerPrefab = New("RewardCard", prefabs);
        shop.rewardsScreen.gridContainer = New("RewardCards", shop.rewardsScreen.transform).AddComponent<UIGridCentered>();
        shop.rewardsScreen.scrollView = shop.rewardsScreen.gridContainer.gameObject.AddComponent<UIScrollView>();
        shop.rewardsScreen.cashRewardLabel = Keyed("Reward", shop.rewardsScreen.transform, "label_shop_ad_video_reward");
        shop.rewardsScreen.gameObject.SetActive(false);
        Parts(shop);
    }

    /// <summary>The starter pack's offer: what it holds, its price and time left, and the button that buys it. The
    /// lobby's offers answer fills it and shows its button on the main screen, which opens it (a full-screen offer opens
    /// itself).</summary>
    static void StarterPackScreen(LobbyUI ui)
    {
        var offer = Screen<StarterPackScreenUI>(ui, "StarterPackScreen");
        Transform t = offer.transform;
        offer.mainLobbyScreen = (MainLobbyScreen)ui.defaultScreen;
        UITimer Timer(string name, Transform parent) { var timer = Label(name, parent, "").AddComponent<UITimer>(); timer.label = timer.GetComponent<UILabel>(); return timer; }
        offer.Timer = Timer("TimeLeft", New("Timer", t).transform);
        offer.LobbyTimer = Timer("StarterPackOffer", offer.mainLobbyScreen.transform);
        offer.LobbyTimer.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => ui.ActivateScreen(offer)));
        offer.LobbyTimer.gameObject.SetActive(false);
        offer.BoostersLabel = Label("OfferBoosters", t, "").GetComponent<UILabel>();
        offer.CreditsLabel = Label("OfferCredits", t, "").GetComponent<UILabel>();
        offer.RunesLabel = Label("OfferRunes", t, "").GetComponent<UILabel>();
        offer.SaleLabel = Label("Discount", New("Sale", t).transform, "").GetComponent<UILabel>();
        offer.ActualPriceLabel = Label("OfferPrice", t, "").GetComponent<UILabel>();
        offer.OriginalPriceLabel = Label("OfferOriginalPrice", t, "").GetComponent<UILabel>();
        Button("BuyButton", t, "Buy", offer, "OnBuyButtonClick");
        Parts(offer);
    }

    /// <summary>The cards help: pages turned by its buttons, each showing a card of one type (move, use, equip).</summary>
    static void HelpCardsScreen(LobbyUI ui, CardUI card)
    {
        var help = CardsScreen<HelpCardsScreen>(ui, "HelpCardsScreen");
        help.tabsType = SwitchableScreen.TabsPanelType.Help;
        int[] cardIds = { 7, 10, 1 };
        help.pages = cardIds.Select((id, i) => New("help_cards_page_" + (i + 1), help.transform)).ToArray();
        var cards = Field(help, "cards");
        Array helpCards = Array.CreateInstance(cards.FieldType.GetElementType(), cardIds.Length);
        for (int i = 0; i < cardIds.Length; i++)
        {
            object helpCard = Activator.CreateInstance(cards.FieldType.GetElementType(), true);
            SetSerialized(helpCard, "cardUI", Card("HelpCard", help.pages[i].transform));
            SetSerialized(helpCard, "cardId", cardIds[i]);
            helpCards.SetValue(helpCard, i);
        }
        cards.SetValue(help, helpCards);
        help.currentPageLabel = Label("Page", help.transform, "").GetComponent<UILabel>();
        help.prevPageBtn = GameButton(Button("PrevPage", help.transform, "<", help, "PrevPage"));
        help.nextPageBtn = GameButton(Button("NextPage", help.transform, ">", help, "NextPage"));
        Parts(help);
    }

    /// <summary>A screen with its tab.</summary>
    static T CardsScreen<T>(LobbyUI ui, string name) where T : SwitchableScreen
    {
        T screen = Screen<T>(ui, name);
        Tab(ui, screen);
        return screen;
    }

    /// <summary>Hidden objects made here for a component's GameObject fields still empty (the parts its code shows and
    /// hides). Not placeholders: GetComponent on a placeholder adds what it lacks, so the search for armour locks when
    /// the frame's tween ends (SwitchableScreen.FrameTweenEnded) would give shown placeholders locks that start their
    /// unlock animation and take all input.</summary>
    static void Parts(Component c)
    {
        foreach (var field in c.GetType().GetFields().Where(f => f.FieldType == typeof(GameObject) && f.GetValue(c) == null))
            field.SetValue(c, Hidden(field.Name, c.transform));
    }

    /// <summary>The lobby's button look on a labelled button, with its highlight, marker and disabled look.</summary>
    static GameButtonUI GameButton(GameObject go)
    {
        var button = go.AddComponent<GameButtonUI>();
        button.label = go.GetComponent<UILabel>();
        Parts(button);
        return button;
    }

    static GameObject Hidden(string name, Transform parent)
    {
        return Hidden(New(name, parent));
    }

    /// <summary>A card's face: its name, its headers' type and effort, and its description (the name, type and description
    /// are text ids numbered by the card).</summary>
    static CardUI Card(string name, Transform parent)
    {
        var card = New(name, parent).AddComponent<CardUI>();
        card.nameLabel = Localized("CardName", card.transform, "card_name_0");
        card.secondNameLabel = Keyed("CardSecondName", card.transform, "card_second_name_0");
        card.backsideText = Localized("BacksideText", Hidden("Backside", card.transform).transform, "card_backside_0");
        card.image = New("Image", card.transform).AddComponent<UITexture>();
        card.levelBackground = Hidden("Level", card.transform).AddComponent<UISprite>();
        card.normalHeader = New("Header", card.transform);
        card.bigHeader = New("BigHeader", card.transform);
        foreach (GameObject header in new[] { card.normalHeader, card.bigHeader })
        {
            Localized("LabelType", header.transform, "card_type_0");
            Label("LabelEffort", header.transform, "");
        }
        // the normal header's labels, as the face's references are set before it wakes (a card is shown while hidden)
        card.typeLabel = card.normalHeader.transform.FindChild("LabelType").GetComponent<UILabel>();
        card.effort = card.normalHeader.transform.FindChild("LabelEffort").GetComponent<UILabel>();
        card.descriptionLabel = Keyed("Description", card.transform, "card_description_0");
        card.descriptionTypeDamage = new[] { Label("Damage", card.transform, "").GetComponent<UILabel>() };
        card.descriptionTypeDamageAndText = new[] { Label("DamageLine", card.transform, "").GetComponent<UILabel>(), Label("DamageText", card.transform, "").GetComponent<UILabel>() };
        Parts(card);
        return card;
    }

    static UILabel Localized(string name, Transform parent, string key)
    {
        return Localized(Label(name, parent, ""), key);
    }

    /// <summary>A card in a list with its count; a tile clicked by the player hands the click on (CardContainer.OnCardClick).</summary>
    static CardContainer Tile(string name, Transform parent, CardUI card, bool clickable)
    {
        var tile = New(name, parent).AddComponent<CardContainer>();
        tile.cardPrefab = card;
        tile.cardHolder = tile.transform;
        tile.cardsNumLabel = Label("Count", tile.transform, "").GetComponent<UILabel>();
        tile.cardsNumBackNormal = Hidden("CountBack", tile.transform);
        tile.cardsNumBackNoCards = Hidden("NoCards", tile.transform);
        if (clickable) { tile.gameObject.AddComponent<Pointer>(); tile.gameObject.AddComponent<Named>(); }
        Parts(tile);
        return tile;
    }

    /// <summary>A button that sends its method to the target with itself as the argument (UIButtonMessage).</summary>
    static GameObject Message(string name, Transform parent, string text, MonoBehaviour target, string method)
    {
        GameObject go = Label(name, parent, text);
        MessageTo(go, target.gameObject, method);
        return go;
    }

    /// <summary>A place for a button (ButtonReference) whose button sends the method to the target.</summary>
    static ButtonReference Reference(string name, Transform parent, MonoBehaviour target, string method)
    {
        var reference = New(name, parent).AddComponent<ButtonReference>();
        GameObject button = Message(name + "Button", reference.transform, name, target, method);
        GameButton(button);
        return reference;
    }

    /// <summary>An object playing an animation with events: while it shows, each event's method is sent to the
    /// target half a second apart (through its own MessageSender when it has one), then it hides if it ends.</summary>
    static GameObject Clip(string name, Transform parent, GameObject target, bool ends, params string[] events)
    {
        var clip = New(name, parent).AddComponent<ClipEvents>();
        clip.target = target;
        clip.ends = ends;
        clip.events = events;
        clip.gameObject.SetActive(false);
        return clip.gameObject;
    }

    class ClipEvents : MonoBehaviour
    {
        public GameObject target;
        public bool ends;
        public string[] events;

        void OnEnable() { StartCoroutine(Play()); }

        IEnumerator Play()
        {
            foreach (string e in events)
            {
                yield return new WaitForSeconds(0.5f);
                MessageSender sender = GetComponent<MessageSender>();
                if (sender != null) sender.SendMessageToObject(e);
                else target.SendMessage(e);
            }
            yield return new WaitForSeconds(0.5f);
            if (ends) gameObject.SetActive(false);
        }
    }

    /// <summary>Names a cell or tile after the id of the card it shows ("Cell 1"), so a click can pick it.</summary>
    class Named : MonoBehaviour
    {
        string _name;

        void Awake() { _name = name.Replace("(Clone)", ""); }

        void Update()
        {
            SelroVan.GameData.CardData card = GetComponentInChildren<CardContainer>().GetCard();
            string shown = card == null ? _name : _name + " " + card.id;
            if (name != shown) name = shown;
        }
    }

    /// <summary>Plays the pointer for a card tile: Unity tells a collider under the pointer OnMouseOver; NGUI delivers a
    /// click as the mouse button goes up, which CardContainer.OnCardClick checks, and UICamera.Click does not move Input,
    /// so the tile releases the left button and hands the click on in the frame that sees it up.</summary>
    class Pointer : MonoBehaviour
    {
        bool _clicked;

        void OnHover(bool over)
        {
            if (over) SendMessage("OnMouseOver");
        }

        void OnClick()
        {
            Input.ClickMouseButton(0);
            _clicked = true;
        }

        void Update()
        {
            if (!_clicked || !Input.GetMouseButtonUp(0)) return;
            _clicked = false;
            GetComponent<CardContainer>().OnCardClick();
        }
    }
}
