/*
 * Drives the lobby's deck, craft, shop, starter-pack and help screens with named clicks on the
 * offline starting account. Each test reads the live account from ServerRequest to see what the
 * clicks changed. Screens change across frames, so the tests run frames after the actions that
 * animate before they read labels or counts. Refusals are checked by comparing the popup or
 * message text with the localized string.
 */
using System.Linq;
using SelroVan.GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The lobby's card screens as the host builds them, played by clicks on the offline starting account.</summary>
public class LobbyCardsTests : LobbyTest
{
    /// <summary>
    /// Card ids whose names build the cell, tile and deck-card object names below.
    /// </summary>
    const int Bolter = 4, Advance = 7;

    /// <summary>Opens a screen's tab; the account the lobby plays.</summary>
    static AccountData Open(string tab)
    {
        // A null tab leaves the lobby on the screen it is already showing.
        if (tab != null) Click(tab);
        Run(1);
        // The same account object the lobby edits, so later asserts see its counts change.
        return ServerRequest.account;
    }

    static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

    /// <summary>
    /// Counts the cards in the power armour deck, which these tests treat as full at the start.
    /// </summary>
    static int PowerArmorDeck(AccountData account) { return account.decks[(int)AccountData.ArmorType.PowerArmor].GetCardsCount(); }

    [Fact]
    public void TheDeckEditorRefusesAFullDeckTakesOutAndPutsBackCardsSavingEachAndFilters()
    {
        AccountData account = Open("DeckScreenTab");
        Click("FilterButton", "Common", "FilterApply");   // the newest cards come first: the first ones on one page
        Click("PowerArmorDeck");
        Run(1);
        Click("Cell " + Advance);
        // The deck is already at its maximum, so adding this copy must be refused with the limit
        // popup.
        Click("LevelTile " + Advance);   // the spare copy
        Assert.Equal(Localization.Get("popup_deck_limit_reached"), Text("PopupText"));

        // Taking a copy out of the deck leaves it one below the maximum, so the tile click that
        // follows fits again.
        Click("DeckCard " + Advance);
        Assert.Equal(GameParameters.maxDeckSize - 1, PowerArmorDeck(account));
        Click("LevelTile " + Advance);
        Assert.Equal(GameParameters.maxDeckSize, PowerArmorDeck(account));

        Click("CraftScreenTab");
        Open("DeckScreenTab");
        Assert.Equal(GameParameters.maxDeckSize, PowerArmorDeck(account));   // an open deck left for another tab keeps its cards

        // Clicking Common again switches it off, so Bolter, a Rare card, shows and Advance does
        // not.
        Click("FilterButton", "Common", "Rare", "FilterApply");   // Common off, Rare on
        Assert.NotNull(GameObject.Find("Cell " + Bolter));
        Assert.Null(GameObject.Find("Cell " + Advance));
    }

    [Fact]
    public void EvolvingAsksBeforeLeavingTheDeckIncompleteAndMergesTwoCopies()
    {
        AccountData account = Open("DeckScreenTab");
        Click("FilterButton", "Common", "FilterApply");
        Click("Cell 1");
        Click("LevelTile 2");   // evolving into level 2
        Click("EvolveButton");
        Click("EvolveConfirm");
        Assert.Equal(Localization.Get("popup_deck_will_not_complete"), Text("MessageText"));
        // The right button declines, so both copies of card 1 stay owned.
        Click("MessageRightButton");
        Assert.Equal(2, account.GetOwnedCount(1));

        Click("EvolveConfirm");
        // The left button accepts, and the two copies of card 1 become one of card 2, taking one
        // card out of the deck.
        Click("MessageLeftButton");
        Run(2);
        Assert.Equal(0, account.GetOwnedCount(1));
        Assert.Equal(1, account.GetOwnedCount(2));
        Assert.Equal(GameParameters.maxDeckSize - 1, PowerArmorDeck(account));
    }

    [Fact]
    public void DisassemblingPaysPartsUndoTakesThemBackAndCardsTheDecksNeedAreRefused()
    {
        AccountData account = Open("DeckScreenTab");
        // Parts are cash slot 1, and they are read before the disassembly so the reward can be
        // measured.
        int parts = account.cash[1];
        Click("FilterButton", "Common", "FilterApply");
        Click("Cell " + Advance);
        Click("LevelTile " + Advance);
        Click("DisassembleButton");
        Click("DisassembleConfirm");
        Run(1.5f);
        int reward = account.cash[1] - parts;
        Assert.True(reward > 0);
        // Undo returns the parts paid, so the balance is back to its starting value.
        Click("Undo");
        Assert.Equal(parts, account.cash[1]);

        Click("DisassembleConfirm");
        Run(1.5f);
        Click("DisassembleConfirm");   // the other two copies are in the power armour deck
        Assert.Equal(Localization.Get("popup_not_can_complete_deck"), Text("PopupText"));
        Click("CraftScreenTab");   // leaving the screen commits
        // One copy was disassembled after the undo and the next was refused, so two remain and the
        // parts grew by one reward only.
        Assert.Equal(2, account.GetOwnedCount(Advance));
        Assert.Equal(parts + reward, account.cash[1]);
    }

    [Fact]
    public void CraftingChargesPartsAndShowsTheCardOrIsRefusedWithoutParts()
    {
        AccountData account = Open("CraftScreenTab");
        Click("1");   // craft level 2
        Click("CraftButton");
        Run(3);
        // The account starts with 50 in slot 1, so crafting level 2 leaves 50 minus its cost.
        Assert.Equal(50 - GameParameters.craft2Cost, account.cash[1]);
        Assert.NotNull(GameObject.Find("CraftedCard").GetComponent<CardUI>().GetCard());

        account.cash[1] = 0;
        // The cash is zeroed directly, so the change event is fired by hand for the screen to see
        // it.
        SingletonOneScene<LobbyLogic>.Instance().FireAccountCashChanged();
        Click("CraftButton");
        Assert.Equal(Localization.Get("popup_no_parts"), Text("PopupText"));
    }

    [Fact]
    public void OpeningABoosterAddsItsCardsTurnedOneByOne()
    {
        AccountData account = Open("CraftScreenTab");
        // Sums the copies owned across all cards, so the booster's cards add exactly
        // boosterCardsCount.
        int owned = account.cardsOwned.Values.Sum(c => c.count);
        Click("OpenBoosterButton");
        Run(2);
        Assert.Equal("0", Text("BoostersCount"));
        Assert.Equal(owned + GameParameters.boosterCardsCount, account.cardsOwned.Values.Sum(c => c.count));
        // Cards land face down, and a card's face appears only after it is clicked.
        Assert.Null(GameObject.Find("BoosterCardFace0"));
        Click("BoosterCard0");
        Assert.NotNull(GameObject.Find("BoosterCardFace0"));
    }

    [Fact]
    public void AConversionPackIsBoughtAfterAskingAndRefusedWithoutTheCredits()
    {
        AccountData account = Open("ShopScreenTab");
        Click("CraftRunesPack1");   // 50 credits, all the account has
        Click("MessageLeftButton");
        Assert.Equal(0, account.cash[1]);
        // Copied so the refused purchase can be shown to leave every slot unchanged.
        int[] cash = (int[])account.cash.Clone();

        Click("BoosterPack1");
        Click("MessageLeftButton");
        Assert.Equal(cash, account.cash);
        // The message names the cost of the first conversion pack, formatted as cash.
        Assert.Equal(LocalizationUtils.LocalizeText("dialog_text_insufficient_founds", Utils.CashToString(OperationsCalculator.GetCashConversionPackCost(0))), Text("MessageText"));
    }

    [Fact]
    public void APromoCodeTooShortIsRefusedAndAValidOneGrantsItsReward()
    {
        AccountData account = Open("ShopScreenTab");
        Click("PromoCodeButton");
        var input = GameObject.Find("PromoCodeInput").GetComponent<UIInput>();
        // Three characters are refused as an invalid code without granting anything.
        input.value = "ABC";
        Click("PromoCodeOk");
        Assert.Equal(Localization.Get("dialog_text_invalid_promo_code"), Text("MessageText"));

        input.value = "ABCDEFGH";
        Click("PromoCodeOk");
        Run(0.5f);
        Assert.Equal(1000, account.cash[0]);
        Assert.NotNull(GameObject.Find("Reward"));
    }

    [Fact]
    public void TheStarterPackShowsItsOfferAndBuyingItsCreditsEndsUnpaid()
    {
        AccountData account = Open(null);
        Click("StarterPackOffer");   // the offer's button on the main screen, with its time left
        Assert.Equal("StarterPackScreen", LobbyUI.Instance().GetCurrentScreenName());
        Assert.Equal("1000", Text("OfferCredits"));
        Assert.Equal("-50%", Text("Discount"));
        int[] cash = (int[])account.cash.Clone();

        Click("BuyButton");
        // Only the text before the first placeholder is compared, because the rest is filled in at
        // run time.
        Assert.StartsWith(Localization.Get("dialog_text_failed_inapp").Split('{')[0], Text("MessageText"));
        // The offline purchase fails, so no credits are added.
        Assert.Equal(cash, account.cash);
    }

    [Fact]
    public void TheCardsHelpTurnsItsPages()
    {
        Open("HelpCardsScreenTab");
        // The help opens on the first of three pages.
        Assert.Equal("1/3", Text("Page"));
        Click("NextPage");
        Assert.Equal("2/3", Text("Page"));
        Assert.NotNull(GameObject.Find("help_cards_page_2"));
    }
}
