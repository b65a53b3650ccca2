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
    [SendableClass]
    public class Chest
    {
        [Data(code = 0)] public string name;
        [Data(code = 1, isOptional = true)] public List<RewardItemData> items;
        [Data(code = 2, isOptional = true)] public SuggestionState offer;
    }

    public class BigChest : Chest
    {
        [Data(code = 3)] public int size;
        public BigChest() { name = "big"; }
    }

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
    public void DrawsSkipZeroWeights()
    {
        Assert.Equal(1, ProbabilityUtils.GetRandomObjectAccordingProbability(new Dictionary<int, int> {{0, 0}, {1, 5}}, -1));
        Assert.Equal(-1, ProbabilityUtils.GetRandomObjectAccordingProbability(new Dictionary<int, int> {{0, 0}}, -1));
    }

    [Fact]
    public void MissingColumnIsRejected()
    {
        IDatabase missions = new MissionsDB();
        Assert.Throws<InvalidDataException>(() => missions.AddItem(new ValuesMap {{"id", 7}, {"chapter", 1}}));
    }

    [Fact]
    public void DataRoundTripsThroughParametersAndStream()
    {
        var chest = new Chest
        {
            name = "chest",
            items = new List<RewardItemData> {new RewardItemData {rewardId = 5, type = RewardType.Credits, value = 10, valueMax = 20}},
            offer = new SuggestionState {strId = "offer", rewardId = 2000}
        };

        var copy = (Chest) Serializer.DeserializeValue(typeof(Chest), Serializer.ToData(chest));
        Assert.Equal(20, copy.items.Single().valueMax);
        Assert.Equal("offer", copy.offer.strId);

        var stream = new MemoryStream();
        chest.offer = null;
        Serializer.Save(chest, new BinaryWriter(stream));
        stream.Position = 0;
        var loaded = new Chest {offer = new SuggestionState()};
        Serializer.Load(loaded, new BinaryReader(stream));
        Assert.True(loaded.items.Single().IsCashFromRange());
        Assert.NotNull(loaded.offer); // left out when null, kept when read

        Assert.Throws<InvalidDataException>(() => Serializer.FromData(new Dictionary<byte, object>(), new Chest()));

        // a subclass comes back as itself, told apart by the base fields its constructor sets
        var big = (BigChest) Serializer.DeserializeValue(typeof(Chest), Serializer.ToData(new BigChest {size = 3}));
        Assert.Equal(3, big.size);
    }
}
