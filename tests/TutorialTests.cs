using SelroVan.GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using TutorialIndex = TutorialManager.TutorialSequence.TutorialIndex;

public class TutorialTests : EngineTest
{
    static GameObject New(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    [Fact]
    public void TheFirstStartsTutorialMissionLeadsToTheMoveByItsMessages()
    {
        Constants.IS_OFFLINE_BUILD = true;
        Scenes.Register(true);
        SceneManager.LoadScene("LaunchGameScene");
        Run(6);
        UICamera.Click(GameObject.Find("SkipButton"));
        Run(3);
        HintUI hint = Object.FindObjectOfType<TutorialManager>().GetHintWindow();
        foreach (string key in new[] { "welcome_0", "welcome_1", "choose_move_0", "action_move_0" })
        {
            Assert.Equal(Localization.Get("tutorial_" + key), hint.text.text);
            // a welcome message closes by a tap on it; a step holding the input is done by a tap there
            UICamera.Click(key.StartsWith("welcome") ? hint.closeCollider.gameObject : UICamera.fixedInputHandler);
            Run(0.5f);
        }
        Assert.Equal(Localization.Get("tutorial_move_0"), hint.text.text);
    }

    public override void Dispose()
    {
        Constants.IS_OFFLINE_BUILD = false;
        base.Dispose();
    }
}

/// <summary>A lobby tutorial as the host's lobby runs it: the deck editor's, the only one not done yet.</summary>
public class LobbyTutorialTests : LobbyTest
{
    public LobbyTutorialTests() : base(TutorialIndex.DeckEditor) { }

    [Fact]
    public void TheDeckEditorTutorialLeadsThroughItsClicksAndIsNotRepeated()
    {
        HintUI hint = Object.FindObjectOfType<TutorialManager>().GetHintWindow();
        Assert.Equal(Localization.Get("tutorial_deck_button_0"), hint.text.text);
        Assert.Equal(GameObject.Find("DeckScreenTab"), UICamera.fixedInputHandler);
        Click("DeckScreenTab");
        Click("PowerArmorDeck");
        Run(1);
        Assert.Equal(Localization.Get("tutorial_deck_0"), hint.text.text);
        UICamera.Click(UICamera.fixedInputHandler);   // the deck's first card
        Run(0.5f);
        Assert.Equal(Localization.Get("tutorial_deck_1"), hint.text.text);
        UICamera.Click(UICamera.fixedInputHandler);   // the card the hint points at
        Run(0.5f);
        Assert.False(hint.IsEnabled());
        Assert.True(Utils.IsTutorialCompleted((int)TutorialIndex.DeckEditor));

        SceneManager.LoadScene(LobbyLogic.SCENE_NAME);   // the lobby again: the finished tutorial does not start
        Run(3);
        TutorialManager manager = Object.FindObjectOfType<TutorialManager>();   // with every sequence done it stops
        Assert.True(manager == null || manager.tutorialSequences.TrueForAll(s => s.index != TutorialIndex.DeckEditor));
        Assert.Null(UICamera.fixedInputHandler);
    }
}
