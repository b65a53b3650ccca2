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
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }

    static ButtonReference Tab(string buttonName, GameObject target, string function)
    {
        var tab = new GameObject("tab " + buttonName).AddComponent<ButtonReference>();
        new GameObject(buttonName).AddComponent<GameButtonUI>().transform.parent = tab.transform;
        if (target != null) { tab.target = target; tab.targetFunction = function; }
        return tab;
    }

    [Fact]
    public void ClickingAHelpTabShowsItsPageAndDisablesThatTabWhileTheVideoLoads()
    {
        var menu = new GameObject("help");
        menu.SetActive(false);
        var help = menu.AddComponent<HelpMenu>();
        var header = new GameObject("header").AddComponent<UILabel>();
        Set(help, "headerText", header);
        Set(help, "helpText", new GameObject("text").AddComponent<UILabel>());
        Set(help, "tex", new GameObject("video").AddComponent<UITexture>());
        Set(help, "helpMenuPages", new[] { new HelpMenu.HelpMenuItem { headerId = "help_move", videoPath = "m" }, new HelpMenu.HelpMenuItem { headerId = "help_attack", videoPath = "a" } });
        var tabs = new[] { Tab("0", menu, "OnTabClick"), Tab("1", menu, "OnTabClick") };
        Set(help, "tabs", tabs);

        menu.SetActive(true);
        Run(0.2f);
        Assert.Equal("help_move", header.text);
        Assert.False(tabs[0].instance.IsEnabled());

        UICamera.Click(tabs[1].instance.gameObject);
        Assert.Equal("help_attack", header.text);
        Assert.True(tabs[0].instance.IsEnabled());
        Assert.False(tabs[1].instance.IsEnabled());
        UICamera.Click(tabs[0].instance.gameObject);   // the page's video is still loading
        Assert.Equal("help_attack", header.text);
        Run(0.2f);
        UICamera.Click(tabs[0].instance.gameObject);
        Assert.Equal("help_move", header.text);
    }

    [Fact]
    public void TabsHighlightTheClickedTabAndAHiddenTabShiftsTheOnesAfterIt()
    {
        var controller = new GameObject("tabs").AddComponent<TabsControllerUI>();
        var own = new GameObject("own").AddComponent<GameButtonUI>();
        own.highlight = new GameObject("glow");
        var referenced = Tab("ref", null, null);
        Set(controller, "tabs", new[] { own.gameObject, referenced.gameObject });

        controller.OnTabClick(1);
        Assert.False(own.IsHighlight() || own.highlight.activeSelf);
        Assert.True(referenced.instance.IsHighlight());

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

        progress.SetProgress(50f);
        Run(0.25f);
        Assert.InRange(fill.clippedWidth, 30, 70);
        Run(0.5f);
        Assert.Equal(100, fill.clippedWidth);

        progress.SetProgress(10f, true);
        Assert.Equal(20, fill.clippedWidth);
        Run(1f);
        Assert.Equal(20, fill.clippedWidth);
    }

    [Fact]
    public void FilterButtonsLightForEachChosenFlagAndAllOnlyForEverything()
    {
        var ui = new GameObject("filter").AddComponent<FilterAndSortUI>();
        foreach (FieldInfo f in typeof(FilterAndSortUI).GetFields().Where(f => f.FieldType == typeof(GameButtonUI)))
            f.SetValue(ui, new GameObject(f.Name).AddComponent<GameButtonUI>());

        ui.UpdateFilterButton(CardsCollectionData2.FilterRare.Common | CardsCollectionData2.FilterRare.Epic, CardsCollectionData2.FilterType.Move);
        ui.UpdateSortButton(CardsCollectionData2.SortType.Effort);
        Assert.True(ui.ButtonRareCommon.IsHighlight() && ui.ButtonRareEpic.IsHighlight() && ui.ButtonTypeMove.IsHighlight());
        Assert.False(ui.ButtonRareAll.IsHighlight() || ui.ButtonRareRare.IsHighlight() || ui.ButtonTypeAll.IsHighlight());
        Assert.True(ui.ButtonSortEffort.IsHighlight());
        Assert.False(ui.ButtonSortDefault.IsHighlight());

        ui.UpdateFilterButton(CardsCollectionData2.FilterRare.All, CardsCollectionData2.FilterType.All);
        Assert.True(ui.ButtonRareAll.IsHighlight() && ui.ButtonRareLegendary.IsHighlight() && ui.ButtonTypeAll.IsHighlight());
    }

    [Fact]
    public void TheCardsCollectionGroupsLevelsFiltersSortsAndKeepsTheDeckWithinTheCopiesOwned()
    {
        GameDataManager.CheckDataIsLoaded();
        var collection = new CardsCollectionData2();
        collection.AddToCollection(1, 2);
        collection.AddToCollection(2, 1);   // bolt pistol level 2: same entry as level 1
        collection.AddToCollection(3, 1);
        collection.AddToCollection(4, 1);
        int[] Shown() => collection.GetShown().Select(c => c.GetInitialCard().id).ToArray();

        Assert.Equal(new[] { 4, 3, 1 }, Shown());   // the newest first
        collection.ApplyFilter(CardsCollectionData2.FilterRare.Rare, CardsCollectionData2.FilterType.All);
        Assert.Equal(new[] { 4 }, Shown());
        collection.ApplyFilter(CardsCollectionData2.FilterRare.All, CardsCollectionData2.FilterType.All);
        collection.SetSortType(CardsCollectionData2.SortType.Range);
        Assert.Equal(new[] { 4, 1, 3 }, Shown());

        CardLevelsContainerData2 pistol = collection.FindContainerData(2);
        Assert.Equal(3, pistol.GetCardsNum());
        Assert.False(pistol.AddCardToDeck(2, 2));   // only one level 2 pistol
        Assert.True(pistol.AddCardToDeck(2, 1) && pistol.DecreaseCardsNum(2, 1));
        Assert.Equal(1, pistol.GetCardsInDeck());
        Assert.False(pistol.DecreaseCardsNum(2, 1));
    }
}
