using System;
using System.IO;
using System.Linq;
using SelroVan.GameData;
using UnityEngine;
using Xunit;
using static SelroVan.GameData.AccountData;

/// <summary>The lobby rules on the offline starting account, called the way the lobby screens call them.</summary>
public class AccountTests : EngineTest
{
    private readonly AccountData _account;

    public AccountTests()
    {
        GameDataManager.CheckDataIsLoaded();
        // as Utils.LoadAccount reads it when there is no saved account yet
        _account = new AccountData(new MemoryStream(((TextAsset) Resources.Load("Export/fake_account_data")).bytes));
    }

    [Fact]
    public void CraftTakesThePriceAndAddsTheCard()
    {
        // CraftScreen.OnCraftClick, CraftCardRequest, CraftScreen.OnCraftResponse
        int[] price = OperationsCalculator.GetCraftCost(AccountUtils.CraftLevel.Level2, true);
        Assert.True(_account.HasEnoughCash(price));
        _account.ChargeCash(price, AccountUtils.CashOperationType.CraftCard);
        int cardId = AccountUtils.CreateCard(AccountUtils.CraftLevel.Level2, _account, false);
        int before = _account.GetOwnedCount(cardId);
        AccountUtils.AddAccountCard(_account, cardId, 1);

        Assert.Equal(before + 1, _account.GetOwnedCount(cardId));
        Assert.Equal(0, CardsDB.Get(cardId).level);
        Assert.NotEqual(CardData.Rarity.Common, CardsDB.Get(cardId).rarity); // level 2 never draws commons
        Assert.Equal(new[] {500, 50 - GameParameters.craft2Cost, 3, 2, 1}, _account.cash);
    }

    [Fact]
    public void NotEnoughCashIsRefusedAndNothingIsTaken()
    {
        int[] price = OperationsCalculator.GetArmorUnlockPrice(ArmorType.Scout);
        Assert.False(_account.HasEnoughCash(price));
        Assert.Throws<InvalidOperationException>(() => AccountUtils.UnlockArmor(_account, ArmorType.Scout));
        Assert.False(_account.IsArmorUnlocked(ArmorType.Scout));
        Assert.Equal(500, _account.cash[0]);
    }

    [Fact]
    public void BoosterGivesItsCardsForOneBooster()
    {
        // OpenBoosterRequest draws the cards, BoostersScreenUI.OnOpenBoosterResponse adds them and pays
        Assert.Equal(1, OperationsCalculator.GetBoosters(_account.cash));
        int owned = _account.cardsOwned.Values.Sum(c => c.count);
        var cards = Enumerable.Range(0, GameParameters.boosterCardsCount)
            .Select(i => AccountUtils.CreateCard(AccountUtils.CraftLevel.Booster, _account, i == GameParameters.boosterCardsCount - 1)).ToList();
        AccountUtils.AddAccountCards(_account, cards.GroupBy(c => c).ToDictionary(g => g.Key, g => g.Count()));
        _account.ChargeCash(OperationsCalculator.GetOpenBoosterPrice(), AccountUtils.CashOperationType.Booster);

        Assert.Equal(owned + 3, _account.cardsOwned.Values.Sum(c => c.count));
        Assert.NotEqual(CardData.Rarity.Common, CardsDB.Get(cards.Last()).rarity);
        Assert.Equal(0, OperationsCalculator.GetBoosters(_account.cash));
    }

    [Fact]
    public void EvolvingTwoCopiesLeavesTheDeckIncomplete()
    {
        // DeckCardsEditor2UI.CheckCanUpgrade and SaveUpgradeCards: both bolt pistols sit in the power armour deck
        Assert.False(AccountUtils.CanUpgradeCard(_account, 3, 1));
        Assert.True(AccountUtils.CanUpgradeCard(_account, 1, 1));
        AccountDeck[] changes = AccountUtils.UpgradeCard2(_account, 1, 1);

        Assert.Equal(0, _account.GetOwnedCount(1));
        Assert.Equal(1, _account.GetOwnedCount(2));
        Assert.Equal(new[] {(1, -2), (2, 1)}, changes[0].cards.Select(c => (c.cardId, c.count)));
        Assert.Empty(changes[1].cards);
        // SquadConfigScreen refuses to start with it: "popup_not_complete_deck"
        Assert.Equal(GameParameters.maxDeckSize - 1, _account.decks[(int) ArmorType.PowerArmor].GetCardsCount());
    }

    [Fact]
    public void DisassembleUndoAndCommit()
    {
        // DeckCardsEditor2UI: a spare copy goes, undo charges its parts back, closing the panel commits
        int spare = _account.cardsOwned.Keys.First(id => _account.GetOwnedCount(id) > _account.HowManyCardsUsed(id));
        int used = _account.cardsOwned.Keys.First(id => _account.GetOwnedCount(id) == _account.HowManyCardsUsed(id));
        Assert.False(AccountUtils.CanDisassembleCard(_account, used, 0));
        Assert.True(AccountUtils.CanDisassembleCard(_account, spare, 0));
        int[] reward = OperationsCalculator.GetDisassembleReward(spare, 1);
        Assert.True(reward[1] > 0);

        _account.AddCash(reward);
        _account.ChargeCash(reward, AccountUtils.CashOperationType.DisassembleCard, -1);
        Assert.Equal(50, _account.cash[1]);

        int owned = _account.GetOwnedCount(spare);
        _account.AddCash(reward);
        AccountUtils.RemoveAccountCards(_account, spare, 1);
        Assert.Equal((owned - 1, 50 + reward[1]), (_account.GetOwnedCount(spare), _account.cash[1]));
    }

    [Fact]
    public void MateLevelsUpRestsAndFinishesRestForCredits()
    {
        // SquadUpgradeScreenUI.PerformLevelUp
        int[] price = OperationsCalculator.GetMateLevelUpPrice(_account, Mate.Mate1);
        UpgradeData upgrade = UpgradesDB.Get(MateToTarget(Mate.Mate1), _account.GetMateData(Mate.Mate1).level + 1);
        AccountUtils.LevelUpMate(_account, Mate.Mate1, upgrade != null ? upgrade.id : 0);
        Assert.Equal(2, _account.GetMateData(Mate.Mate1).level);
        Assert.Equal(500 - price[0], _account.cash[0]);

        // GameUI sends the mates of a finished mission to rest; SquadScreenUI.PerformFinish ends it
        AccountUtils.RetireMates(_account);
        MateData mate = _account.GetMateData(PlayerUnits.Mate1);
        Assert.False(mate.IsRested());
        int[] restPrice = OperationsCalculator.GetInstantRestPrice(mate.level, mate.timeWhenRested);
        Assert.True(restPrice[0] > 0);
        _account.ChargeCash(restPrice, AccountUtils.CashOperationType.FinishMateRest);
        mate.timeWhenRested = 0;
        Assert.True(mate.IsRested());
        Assert.Equal(500 - price[0] - restPrice[0], _account.cash[0]);
    }

    [Fact]
    public void UpgradeSlotOpensAtItsLevelForCredits()
    {
        // UpgradeScreenUI: a slot above the hero's level is refused, an open one is paid and its upgrade selected
        _account.level = 2;
        Assert.Throws<InvalidOperationException>(() => AccountUtils.UnlockUpgradeSlot(_account, UpgradeData.TargetType.HeroPowerArmor, 1, 3));
        Assert.True(_account.HasAvailableUpgradeSlots(UpgradeData.TargetType.HeroPowerArmor));
        int[] cost = OperationsCalculator.GetUpgradeSlotCost(UpgradeSlotsDB.Get(UpgradesDB.Get(1)));
        AccountUtils.UnlockUpgradeSlot(_account, UpgradeData.TargetType.HeroPowerArmor, 0, 1);

        Assert.True(_account.IsUpgradeSlotUnlocked(2));
        Assert.Equal(500 - cost[0], _account.cash[0]);
        AccountUtils.ApplyUpgrades(_account, new[] {2, 3});
        Assert.Equal(new[] {2}, _account.upgrades);
        Assert.False(_account.HasAvailableUpgradeSlots(UpgradeData.TargetType.HeroPowerArmor));
    }

    [Fact]
    public void SquadAndDeckSurviveSaveAndReload()
    {
        // DeckCardsEditor2UI.SaveDeck: cards the account lacks are refused, a swap is kept
        var deck = _account.GetDeck(ArmorType.PowerArmor).ToCardsDictionary();
        Assert.Throws<InvalidOperationException>(() => AccountUtils.ModifyDeck(_account, ArmorType.PowerArmor, new System.Collections.Generic.Dictionary<int, int> {{5, 1}}));
        int spare = _account.cardsOwned.Keys.First(id => _account.GetOwnedCount(id) > _account.HowManyCardsUsed(id));
        int swapped = deck.Keys.First(id => id != spare);
        deck[swapped]--;
        deck[spare] = deck.TryGetValue(spare, out int n) ? n + 1 : 1;
        AccountUtils.ModifyDeck(_account, ArmorType.PowerArmor, deck);
        // SquadConfigScreen: squad of the hero and the second mate; the tutorial flag goes with the next request
        _account.selectedMates = new[] {PlayerUnits.Mate2};
        _account.SetPref(3, 1);
        Assert.NotNull(_account.GetPrefsIfChanged());
        Assert.Null(_account.GetPrefsIfChanged());

        string file = Path.Combine(Application.persistentDataPath, "account");
        Directory.CreateDirectory(Application.persistentDataPath);
        using (var stream = File.Create(file)) _account.Write(stream);
        AccountData loaded;
        using (var stream = File.OpenRead(file)) loaded = new AccountData(stream);

        Assert.Equal(GameParameters.maxDeckSize, loaded.decks[0].GetCardsCount());
        Assert.Equal(deck[spare], loaded.decks[0].GetCount(spare));
        Assert.Equal(new[] {PlayerUnits.Mate2}, loaded.selectedMates);
        Assert.True(loaded.IsMateUnlocked(PlayerUnits.Mate2) && loaded.GetMateData(Mate.Mate2).IsRested());
        Assert.Equal(1, loaded.GetPref(3));
        Assert.Equal(_account.cash, loaded.cash);
        Assert.Equal(GameParameters.prefabPowerArmor, loaded.GetPlayerUnitDataId(PlayerUnits.Hero));
    }

    [Fact]
    public void APromoCodeSentThroughTheOfflineServerGrantsItsRewardOnTheScreen()
    {
        ServerRequest.isOfflinePlay = true;
        ServerRequest.account = _account;
        try
        {
            new GameObject("keyboard").AddComponent<KeyboardManager>();
            var promo = Placeholders.Mark(new GameObject("promo")).AddComponent<PromoCodeManager>();
            int credits = _account.cash[0];

            promo.SubmitPromoCode("WELCOME");
            for (int i = 0; i < 5; i++) { Engine.Step(0.05f); ServerRequest.LocalUpdate(); }

            Assert.Equal(credits + 500, _account.cash[0]);
            Assert.Equal(1, _account.GetOwnedCount(5600));
        }
        finally
        {
            ServerRequest.isOfflinePlay = false;
            ServerRequest.account = null;
        }
    }

    [Fact]
    public void ConvertingCashToABoosterAsksFirstThenPays()
    {
        ServerRequest.isOfflinePlay = true;
        ServerRequest.account = _account;
        var box = Placeholders.Mark(new GameObject("box")).AddComponent<MessageBox>();
        MessageBox.SetInstance(box);
        _account.cash[1] = GameParameters.boostersPack1Price;
        int boosters = _account.cash[4];

        CreditsUtil.PurchaseCash(SelroVan.Operations.ConvertCashRequest.CashConversionPack.BoosterPack1);
        Assert.Equal(GameParameters.boostersPack1Price, _account.cash[1]);
        box.OnButtonClick(box.leftButton.gameObject); // the price button confirms

        Assert.Equal(0, _account.cash[1]);
        Assert.Equal(boosters + GameParameters.boostersPack1Count, _account.cash[4]);
    }
}
