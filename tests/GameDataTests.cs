/*
 * Loads the shipped data and checks that the cards table is among the hashes and survives a save
 * and reload. Also checks that a missions row carrying only an id and a chapter is refused.
 */
using System.IO;
using SelroVan.GameData;
using SelroVan.Utils;
using Xunit;

public class GameDataTests : EngineTest
{
    [Fact]
    public void ShippedDataLoadsIntoTheTables()
    {
        GameDataManager.CheckDataIsLoaded();
        Assert.Contains("cards", GameDataManager.GetDataHashes().Keys);

        // a table survives its binary form
        IDatabase cards = new CardsDB();
        var stream = new MemoryStream();
        cards.Save(stream);
        // Clear empties the table, so the lookup that follows can only succeed from the reloaded
        // bytes.
        cards.Clear();
        cards.Load(new MemoryStream(stream.ToArray()));
        Assert.Equal(new[] {4, 0, 0}, CardsDB.Get(2).actionParameters);
    }

    [Fact]
    public void MissingColumnIsRejected()
    {
        IDatabase missions = new MissionsDB();
        // The row carries only id and chapter, and AddItem must throw rather than accept it.
        Assert.Throws<System.Exception>(() => missions.AddItem(new ValuesMap {{"id", 7}, {"chapter", 1}}));
    }
}
