using System;
using System.Linq;
using Assets._Scripts.Camera;
using UnityEngine;

/// <summary>The lobby scene: LobbyLogic, the lobby's GUI with its screens, the window frame.</summary>
public static partial class Scenes
{
    static void Lobby(bool offline)
    {
        LobbyLogic lobby = New("Lobby", null).AddComponent<LobbyLogic>();
        lobby.stayOffline = offline;
        lobby.externalLobbySceneName = "LobbyScene";
        lobby.externalSquadSceneName = "SquadScene";
        lobby.externalStarterPackScemeName = "StarterPackScene";
        lobby.externalSpecialOfferSceneName = "SpecialOfferScene";
        lobby.externalSkullsSceneName = "SkullsScene";
        lobby.allGuiContainer = New("AllGui", lobby.transform);
        LobbyUI ui = lobby.allGuiContainer.AddComponent<LobbyUI>();
        // the screens' window frame: its top centre slides in, and the screen hears when it ends
        Frame frame = New("WindowFrame", lobby.transform).AddComponent<Frame>();
        frame.topCeneter = New("TopCenter", frame.transform).AddComponent<TweenPosition>().transform;
        frame.leftButton = Button("BackButton", frame.transform);
        frame.cashOverlay = New("Cash", frame.transform);
        frame.cashLabelsSets = new[] { new Frame.CashLabelsSet { cashLabels = Enumerable.Range(0, 3).Select(i => Label("Cash" + i, frame.cashOverlay.transform, "").GetComponent<UILabel>()).ToArray() } };
        frame.gameObject.SetActive(false);
        Placeholders.Supplied[typeof(Frame)] = frame;
        lobby.loadingScreen = Label("LoadingScreen", lobby.allGuiContainer.transform, "Loading...");
        lobby.loadingScreen.AddComponent<SwitchableScreen>();
        lobby.loadingScreen.SetActive(false);
        ui.statusLabel = Label("Status", lobby.allGuiContainer.transform, "").GetComponent<UILabel>();

        // the control panel: a tab for each screen it opens
        ui.controlTabs = New("ControlTabs", lobby.allGuiContainer.transform);
        ui.defaultScreen = MainScreen(ui);
        CardScreens(ui);
        SquadScreens(ui);
        Placeholders.FillReferences(lobby.gameObject);
    }

    /// <summary>The lobby's screens of cards, decks, boosters and the shop (Scenes.Lobby.Cards.cs).</summary>
    static partial void CardScreens(LobbyUI ui);

    /// <summary>The lobby's squad, mates and upgrades screens (Scenes.Lobby.Squad.cs).</summary>
    static partial void SquadScreens(LobbyUI ui);

    /// <summary>The main screen: the hero in the lobby's 3D scene, a button on each character who speaks and the dialogue window.</summary>
    static MainLobbyScreen MainScreen(LobbyUI ui)
    {
        var main = Screen<MainLobbyScreen>(ui, "MainScreen");
        main.mainHeroObjectName = "MainHero";
        foreach (LobbyCharacter character in Enum.GetValues(typeof(LobbyCharacter)))
            Button(character.ToString(), main.transform, character.ToString(), main, "OnLobbyCharacterClick").AddComponent<LobbyCharacterUI>().type = character;
        main.messageDialog = New("Dialogue", main.transform).AddComponent<GameMessageUI>();
        main.messageDialog.nameLabel = Label("Name", main.messageDialog.transform, "").GetComponent<UILabel>();
        main.messageDialog.textLabel = Label("Text", main.messageDialog.transform, "").GetComponent<UILabel>();
        // the window's background fades in, then its labels show
        main.messageDialog.background = New("Background", main.messageDialog.transform).AddComponent<UISprite>();
        var fade = main.messageDialog.background.gameObject.AddComponent<TweenAlpha>();
        fade.enabled = false;
        fade.onFinished.Add(new EventDelegate(main.messageDialog, "OnEndAnimateBackground"));
        main.messageDialog.gameObject.SetActive(false);
        return main;
    }

    /// <summary>The lobby's 3D scene (Lobby_0): the hero and the characters beside him.</summary>
    static void LobbyCharacters(Transform scene)
    {
        foreach (LobbyCharacter character in Enum.GetValues(typeof(LobbyCharacter)))
            New(character.ToString(), scene).AddComponent<LobbyCharacterUI>().type = character;
    }

    /// <summary>A screen under the lobby's GUI, hidden until shown, with the lobby's window frame.</summary>
    static T Screen<T>(LobbyUI ui, string name) where T : SwitchableScreen
    {
        GameObject go = New(name, ui.transform);
        go.SetActive(false);
        T screen = go.AddComponent<T>();
        screen.windowFramePrefab = (Frame)Placeholders.Supplied[typeof(Frame)];
        return screen;
    }

    /// <summary>A button whose click calls the method on the target, as the scene's inspector joins them.</summary>
    static GameObject Button(string name, Transform parent, string text, MonoBehaviour target, string method)
    {
        GameObject go = Label(name, parent, text);
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return go;
    }

    static void Tab(LobbyUI ui, SwitchableScreen screen)
    {
        Label(screen.name + "Tab", ui.controlTabs.transform, screen.name).AddComponent<UIButton>().onClick.Add(new EventDelegate(() => ui.ActivateScreen(screen)));
    }

    static ButtonReference Button(string name, Transform parent)
    {
        var reference = New(name, parent).AddComponent<ButtonReference>();
        Label("Button", reference.transform, name).AddComponent<GameButtonUI>();
        return reference;
    }
}
