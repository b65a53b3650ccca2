using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelroVan;
using SelroVan.GameData;
using SelroVan.Utils;
using Xunit;

public class GameDataTests : EngineTest
{
    [Fact]
    public void ShippedDataLoadsIntoTheTables()
    {
        GameDataManager.CheckDataIsLoaded();

        CardData pistol = CardsDB.Get(1);
        Assert.True(pistol.IsActiveEquip() && pistol.IsWeapon());
        Assert.Equal(AmmoType.Bolt, pistol.weapon.ammoType);
        Assert.Equal(3, pistol.GetDamage());
        Assert.True(pistol.IsOneOfLevelUpgrade(CardsDB.Get(pistol.greaterCardId)));
        Assert.Equal(new[] {1, 2, 3, 4, 5, 6}, MissionsDB.GetMissionsChain());
        Assert.Equal(new[] {38}, ChallengesDB.GetChallenges(MissionsDB.GetMissionsChain()[0]));
        Assert.Equal("Tutorial", MissionsDB.Get(100).sceneName);
        Assert.Equal(2, RewardsDB.GetRewards(12).Count(r => r.IsCash()));
        Assert.Contains("cards", GameDataManager.GetDataHashes().Keys);
        Assert.Equal(20, GameParameters.maxDeckSize);
        Assert.Equal(2, GameParameters.GetArmorFreeDeckId(AccountData.ArmorType.Scout));
        Assert.Equal("Русский", LanguagesDB.GetLanguageData("Russian").localizedName);

        // every action type a card can carry has a card
        var types = CardsDB.Iterator().Select(c => c.actionType).ToList();
        Assert.All(Enum.GetValues(typeof(CardData.ActionType)).Cast<CardData.ActionType>(), t => Assert.Contains(t, types));

        // a table survives its binary form
        IDatabase cards = new CardsDB();
        var stream = new MemoryStream();
        cards.Save(stream);
        cards.Clear();
        cards.Load(new MemoryStream(stream.ToArray()));
        Assert.Equal(new[] {4, 0, 0}, CardsDB.Get(2).actionParameters);
    }

    [Fact]
    public void MissingColumnIsRejected()
    {
        IDatabase missions = new MissionsDB();
        Assert.Throws<InvalidDataException>(() => missions.AddItem(new ValuesMap {{"id", 7}, {"chapter", 1}}));
    }
}
