/*
 * Tests for lobby widgets built straight from new GameObjects, with the private fields a scene
 * would fill set through reflection. One test covers a tab row where tabs hold their button
 * directly or through a child. One covers a progress bar that eases or jumps. One covers the card
 * collection, which groups card levels under one entry and caps the deck by the copies owned.
 */
using System.Linq;
using System.Reflection;
using SelroVan.GameData;
using UnityEngine;
using Xunit;

public class LobbyUiTests : EngineTest
{
    /// <summary>Sets a field the scene would fill (serialized private fields).</summary>
    static void Set(object o, string field, object value)
    {
        // A misspelled field name makes GetField return null, so the test fails with a
        // NullReferenceException instead of running with an unset field.
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }

    static ButtonReference Tab(string buttonName)
    {
        // The button sits on a child object, so this tab is reached only through the
        // ButtonReference; the test reads that button back through instance.
        var tab = new GameObject("tab " + buttonName).AddComponent<ButtonReference>();
        new GameObject(buttonName).AddComponent<GameButtonUI>().transform.parent = tab.transform;
        return tab;
    }

    [Fact]
    public void TabsHighlightTheClickedTabAndAHiddenTabShiftsTheOnesAfterIt()
    {
        var controller = new GameObject("tabs").AddComponent<TabsControllerUI>();
        var own = new GameObject("own").AddComponent<GameButtonUI>();
        own.highlight = new GameObject("glow");
        var referenced = Tab("ref");
        Set(controller, "tabs", new[] { own.gameObject, referenced.gameObject });

        // The tabs mix a direct GameButtonUI with a referenced one, so one click checks both: the
        // direct tab loses both its highlight flag and its glow object.
        controller.OnTabClick(1);
        Assert.False(own.IsHighlight() || own.highlight.activeSelf);
        Assert.True(referenced.instance.IsHighlight());

        // Hiding tab 0 moves the tabs after it by the given offset; the referenced tab, at x 0
        // before, ends at -100.
        controller.EnableTab(0, false, false, new Vector3(-100f, 0f, 0f));
        Assert.False(own.gameObject.activeSelf);
        Assert.Equal(-100f, referenced.instance.transform.localPosition.x);
    }

    [Fact]
    public void ABarFillsSmoothlyToItsProgressOrJumpsWhenForced()
    {
        var bar = new GameObject("bar");
        bar.AddComponent<SmoothValue>().duration = 0.5f;
        var fill = new GameObject("fill").AddComponent<UITiledSlicedSprite>();
        fill.width = 200;
        var progress = bar.AddComponent<ProgressBarUI>();
        progress.fill = fill;

        // With a fill width of 200, 50 percent aims at a clipped width of 100. A quarter second
        // into the half-second SmoothValue the width lies between 30 and 70, and after that it
        // settles at 100.
        progress.SetProgress(50f);
        Run(0.25f);
        Assert.InRange(fill.clippedWidth, 30, 70);
        Run(0.5f);
        Assert.Equal(100, fill.clippedWidth);

        // Forcing sets 10 percent of 200, which is 20, at once, and further frames leave it there.
        progress.SetProgress(10f, true);
        Assert.Equal(20, fill.clippedWidth);
        Run(1f);
        Assert.Equal(20, fill.clippedWidth);
    }

    [Fact]
    public void TheCardsCollectionGroupsLevelsAndKeepsTheDeckWithinTheCopiesOwned()
    {
        // Card ids 1 and 2 are two levels of one card, so the shown list holds only entry 1, and
        // its container counts 2 + 1 = 3 copies.
        GameDataManager.CheckDataIsLoaded();
        var collection = new CardsCollectionData2();
        collection.AddToCollection(1, 2);
        collection.AddToCollection(2, 1);   // bolt pistol level 2: same entry as level 1
        collection.AddToCollection(3, 1);
        collection.AddToCollection(4, 1);
        int[] Shown() => collection.GetShown().Select(c => c.GetInitialCard().id).ToArray();

        Assert.Equal(new[] { 4, 3, 1 }, Shown());   // the newest first

        CardLevelsContainerData2 pistol = collection.FindContainerData(2);
        Assert.Equal(3, pistol.GetCardsNum());
        // Two level 2 copies can't go into the deck when only one is owned; a single one can.
        Assert.False(pistol.AddCardToDeck(2, 2));   // only one level 2 pistol
        Assert.True(pistol.AddCardToDeck(2, 1) && pistol.DecreaseCardsNum(2, 1));
        Assert.Equal(1, pistol.GetCardsInDeck());
        // The same decrease that just succeeded is refused the second time.
        Assert.False(pistol.DecreaseCardsNum(2, 1));
    }
}
