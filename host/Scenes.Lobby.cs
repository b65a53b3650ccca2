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
        lobby.allGuiContainer.AddComponent<LobbyUI>();
        // the screens' window frame: its top centre slides in, and the screen hears when it ends
        Frame frame = New("WindowFrame", lobby.transform).AddComponent<Frame>();
        frame.topCeneter = New("TopCenter", frame.transform).AddComponent<TweenPosition>().transform;
        frame.gameObject.SetActive(false);
        Placeholders.Supplied[typeof(Frame)] = frame;
        lobby.loadingScreen = Label("LoadingScreen", lobby.allGuiContainer.transform, "Loading...");
        lobby.loadingScreen.AddComponent<SwitchableScreen>();
        lobby.loadingScreen.SetActive(false);
        Placeholders.Mark(lobby.gameObject);
    }
}
