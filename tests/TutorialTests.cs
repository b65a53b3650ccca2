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

    [Fact]
    public void TheLobbysDeckEditorTutorialLeadsThroughItsClicksAndIsNotRepeated()
    {
        ServerRequest.account = new AccountData();
        var lobby = New("Lobby", null);
        var screen = New("DeckEditor", lobby.transform, false);
        var o = new TutorialSetup.LobbyObjects
        {
            craftButton = New("Craft", lobby.transform, false),
            craftScreen = New("CraftScreen", lobby.transform, false).AddComponent<CraftScreen>(),
            playButton = New("Play", lobby.transform, false),
            deckButton = New("Deck", lobby.transform),
            deckEditorScreen = screen,
            deckGrid = New("DeckGrid", screen.transform),
            cardsGrid = New("CardsGrid", screen.transform),
        };
        GameObject oldCard = New("OldCard", o.deckGrid.transform), newCard = New("NewCard", o.cardsGrid.transform);

        TutorialManager manager = TutorialSetup.ForLobby(lobby.transform, lobby.transform, o);
        Run(0.1f);
        HintUI hint = manager.GetHintWindow();
        Assert.Equal(Localization.Get("tutorial_deck_button_0"), hint.text.text);
        UICamera.Click(o.deckButton);
        screen.SetActive(true); // the deck button's own work
        Run(0.1f);
        Assert.Equal(Localization.Get("tutorial_deck_0"), hint.text.text);
        UICamera.Click(oldCard);
        Run(0.1f);
        Assert.Equal(Localization.Get("tutorial_deck_1"), hint.text.text);
        UICamera.Click(newCard);
        Run(0.1f);
        Assert.False(hint.IsEnabled());
        Assert.Null(UICamera.fixedInputHandler);
        Assert.True(Utils.IsTutorialCompleted((int)TutorialIndex.DeckEditor));

        Object.Destroy(manager.gameObject);
        manager = TutorialSetup.ForLobby(lobby.transform, lobby.transform, o);
        Run(0.1f);
        Assert.DoesNotContain(manager.tutorialSequences, s => s.index == TutorialIndex.DeckEditor);
        Assert.False(manager.GetHintWindow().IsEnabled());
    }
}
