using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NguiTests : EngineTest
{
    [Fact]
    public void ClickingTheSpeedButtonRunsTheGamesHandlerUnlessATutorialHoldsTheInput()
    {
        var speed = new GameObject("game").AddComponent<GameSpeed>();
        var button = new GameObject("speed up").AddComponent<UIButton>();
        button.onClick.Add(new EventDelegate(speed, "IncreaseSpeed"));

        // a tutorial keeps the input on its own object: the click goes nowhere
        UICamera.fixedInputHandler = new GameObject("tutorial");
        UICamera.Click(button.gameObject);
        Run(1f);
        Assert.Equal(1f, Time.timeScale);

        UICamera.fixedInputHandler = null;
        UICamera.Click(button.gameObject);
        Assert.Same(button.gameObject, UICamera.lastObjectThatReceivedMessage);
        Run(2f);
        Assert.Equal(2f, Time.timeScale);
    }

    [Fact]
    public void ATweenEndsAfterItsDurationAndRunsTheGamesCallbackForItsDirection()
    {
        var speed = new GameObject("game").AddComponent<GameSpeed>();
        var tween = new GameObject("panel").AddComponent<TweenPosition>();
        tween.enabled = false;
        tween.to = new Vector3(100f, 0f, 0f);
        tween.duration = 0.5f;
        tween.onFinishedForward.Add(new EventDelegate(speed, "IncreaseSpeed"));
        tween.onFinishedReverse.Add(new EventDelegate(speed, "DecreaseSpeed"));

        tween.PlayForward();
        Run(0.3f);
        Assert.InRange(tween.transform.localPosition.x, 40f, 80f);
        Assert.False(speed.enabled);
        Run(0.3f);
        Assert.Equal(100f, tween.transform.localPosition.x);
        Assert.False(tween.enabled);
        Run(2f);
        Assert.Equal(2f, Time.timeScale);

        tween.PlayReverse();
        Run(3f);
        Assert.Equal(0f, tween.transform.localPosition.x);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LocalizationGivesTheTextOfTheCurrentLanguageAndRelabelsOnSwitch()
    {
        Localization.Set("English", new Dictionary<string, string> { { TextsKeys.BUTTON_OK, "OK" } });
        Localization.loader = lang => lang == "Russian" ? new Dictionary<string, string> { { TextsKeys.BUTTON_OK, "Да" } } : null;
        var label = new GameObject("ok").AddComponent<UILabel>();
        label.gameObject.AddComponent<UILocalize>().key = TextsKeys.BUTTON_OK;
        Run(0.1f);
        Assert.Equal("OK", label.text);

        Localization.language = "Russian";
        Assert.Equal("Да", Localization.Get(TextsKeys.BUTTON_OK));
        Assert.Equal("Да", label.text);
        Assert.Equal(TextsKeys.BUTTON_BACK, Localization.Get(TextsKeys.BUTTON_BACK));
        Localization.language = "Klingon";
        Assert.Equal("Russian", Localization.language);
    }
}
