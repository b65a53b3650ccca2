/*
 * Builds a quick-time event screen by hand from bare objects, a button and four sector sprites,
 * hands it to the manager, and taps the button twenty times. It then checks three things: the
 * event is still running one second in, it has ended after four seconds, and its result is the
 * bonus of the last fully filled sector.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleSceneTests : EngineTest
{
    [Fact]
    public void TheRageTapChallengeGivesTheBonusOfTheLastFullSectorReached()
    {
        var ui = new GameObject("qte").AddComponent<QuickTimeEventUI>();
        ui.clickButton = new GameObject("tap");
        var button = ui.clickButton.AddComponent<UIButton>();
        // The click is wired to the UI's OnClick by method name, so UICamera.Click on the button
        // reaches the event's tap handling.
        button.onClick.Add(new EventDelegate(ui, "OnClick"));
        ui.percentSectors = Enumerable.Range(0, 4).Select(i => new GameObject("sector").AddComponent<UISprite>()).ToArray();
        ui.percentSectorsFull = Enumerable.Range(0, 4).Select(i => new GameObject("full").AddComponent<UISprite>()).ToArray();
        var qte = new GameObject("manager").AddComponent<QuickTimeEventManager>();
        qte.ui = ui;

        qte.StartQuickTimeEvent();
        // 20 taps of 3 % reach 160 of 100..200: 2.4 of 4 sectors, so the bonus is 2 sectors = 50 %
        for (int i = 0; i < 20; i++) UICamera.Click(button.gameObject);
        Run(1f);
        Assert.True(qte.IsRunning());
        Run(3f);
        Assert.False(qte.IsRunning());
        Assert.Equal(50, qte.GetResult());
        // Sector 1 is the second sector and must be full, while sector 2 holds the 0.4 left over
        // from 2.4.
        Assert.Equal(1f, ui.percentSectors[1].fillAmount);
        Assert.Equal(0.4f, ui.percentSectors[2].fillAmount, 3);
    }
}
