using System;
using System.IO;
using System.Linq;
using SelroVan.GameData;
using UnityEngine;
using Xunit;
using static SelroVan.GameData.AccountData;

/// <summary>The account rules on the offline starting account that the lobby's screen tests do not reach, called as the game calls them.</summary>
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
    public void CraftLevelTwoAndABoostersLastCardDrawNoCommonsAndOnlyAnUpgradableCardEvolves()
    {
        // CraftCardRequest and OpenBoosterRequest draw through CreateCard; the deck editor asks CanUpgradeCard
        for (int i = 0; i < 20; i++)
        {
            Assert.NotEqual(CardData.Rarity.Common, CardsDB.Get(AccountUtils.CreateCard(AccountUtils.CraftLevel.Level2, _account, false)).rarity);
            Assert.NotEqual(CardData.Rarity.Common, CardsDB.Get(AccountUtils.CreateCard(AccountUtils.CraftLevel.Booster, _account, true)).rarity);
        }
        Assert.False(AccountUtils.CanUpgradeCard(_account, 3, 1));
        Assert.True(AccountUtils.CanUpgradeCard(_account, 1, 1));
    }

    [Fact]
    public void AFinishedMissionSendsTheMatesToRestAndOnlyUnlockedSlotsKeepTheirUpgrades()
    {
        // GameUI retires the mates of a finished mission; UpgradeScreenUI applies the chosen upgrades
        AccountUtils.RetireMates(_account);
        Assert.False(_account.GetMateData(PlayerUnits.Mate1).IsRested());

        _account.level = 2;
        AccountUtils.UnlockUpgradeSlot(_account, UpgradeData.TargetType.HeroPowerArmor, 0, 1);
        AccountUtils.ApplyUpgrades(_account, new[] {2, 3});
        Assert.Equal(new[] {2}, _account.upgrades);
    }

    [Fact]
    public void SquadAndDeckSurviveSaveAndReload()
    {
        // DeckCardsEditor2UI.SaveDeck: cards the account lacks are refused, a swap is kept
        var deck = _account.GetDeck(ArmorType.PowerArmor).ToCardsDictionary();
        Assert.Throws<System.Exception>(() => AccountUtils.ModifyDeck(_account, ArmorType.PowerArmor, new System.Collections.Generic.Dictionary<int, int> {{5, 1}}));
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
}
