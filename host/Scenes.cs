using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelroVan.GameData;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes the game loads, as placeholder content: the root objects with the game's components that the code
/// finds, names or expects there, and only the inspector values the code reads.
/// </summary>
public static class Scenes
{
    public static void Register(bool offline)
    {
        ConnectionLogic.serverConnectionAdress = Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS") ?? "localhost:5055";

        SceneManager.Register("BundlesLoadingScene", () =>
        {
            BundlesLoader loader = New("BundlesLoader", null).AddComponent<BundlesLoader>();
            GameObject progress = New("Progress", loader.transform);
            loader.progressBar = New("Bar", progress.transform).AddComponent<UIProgressBar>();
            loader.progressLabel = New("Label", progress.transform).AddComponent<UILabel>();
            progress.SetActive(false);
            Placeholders.Mark(loader.gameObject);
        });

        SceneManager.Register("LaunchGameScene", () =>
        {
            ShowLogoLogic logic = New("LaunchGame", null).AddComponent<ShowLogoLogic>();
            logic.panel = New("Panel", logic.transform).AddComponent<UIPanel>();
            logic.texture = New("Logo", logic.panel.transform).AddComponent<UITexture>();
            logic.texturesToShow = new Texture[] { Logo("publisher_logo"), Logo("studio_logo") };
            // The fade animation: a fade-in while the screen shows, a fade-out (its twin) while it is hidden.
            logic.screen = New("Screen", logic.transform);
            GameObject fadeOut = New("FadeOut", logic.transform);
            fadeOut.SetActive(false);
            logic.screen.AddComponent<Fade>().logic = logic;
            fadeOut.AddComponent<Fade>().logic = logic;
            TwinObject twin = logic.screen.AddComponent<TwinObject>();
            twin.inverse = true;
            twin.twin = fadeOut;
            logic.loadingScreen = Label("LoadingScreen", logic.transform, "Loading...");
            logic.loadingScreenAnimation = New("LoadingAnimation", logic.loadingScreen.transform);
            logic.warning = Label("EarlyAccessWarning", logic.transform, "Early access: the game is still being made.");
            GameObject skip = Label("SkipButton", logic.warning.transform, "Continue");
            skip.AddComponent<UIButton>().onClick.Add(new EventDelegate(logic, "OnApologizeSkip"));
            foreach (GameObject hidden in new[] { logic.loadingScreen, logic.loadingScreenAnimation, logic.warning }) hidden.SetActive(false);
            Placeholders.Mark(logic.gameObject);
        });

        SceneManager.Register("ConnectionScene", () => Placeholders.Mark(New("Connection", null).AddComponent<ConnectionLogic>().gameObject));

        SceneManager.Register("DailyRewardScene", () => Placeholders.Mark(New("DailyRewards", null).AddComponent<DailyRewardsListUI>().gameObject));

        SceneManager.Register(LobbyLogic.SCENE_NAME, () =>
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
        });

        SceneManager.Register("Lobby_0", () =>
        {
            foreach (string name in new[] { "LobbyScene", "SquadScene", "StarterPackScene", "SpecialOfferScene", "SkullsScene" })
                Placeholders.Mark(New(name, null));
        });

        foreach (string loading in new[] { "LoadingScreen", "PvpLoadingScreen" })
            SceneManager.Register(loading, () => Placeholders.Mark(Label(loading, null, "Loading...")));

        // The missions' scenes, as the game data names them: a battle where a level file is shipped.
        GameDataManager.CheckDataIsLoaded();
        foreach (MissionData mission in MissionsDB.Iterator())
        {
            string name = mission.sceneName;
            if (Resources.Load<TextAsset>("Export/" + name) != null) SceneManager.Register(name, () => Level(name));
            else SceneManager.Register(name, () => Placeholders.Mark(New(name, null)));
        }
    }

    /// <summary>A level scene: its grid (a cell per cell of the level file), sound, input, a camera above it and GameLogic.</summary>
    static void Level(string scene)
    {
        var level = new LevelData();
        using (var stream = Utils.LoadBinary("/Export/" + scene))
        {
            var reader = new System.IO.BinaryReader(stream);
            level.Load(reader, reader.ReadByte());
        }
        New("materials", null).AddComponent<MaterialManager>();
        var sound = New("sound", null).AddComponent<SoundManager>();
        sound.ambientMusic = new[] { new SoundManager.AmbientMusic { type = sound.locationType, sound = AudioClip.Create("ambient", 100, 1, 100, false) } };
        var map = New("grid", null).AddComponent<CellMap>();
        foreach (CellData data in level.map.cells)
        {
            var cell = new GameObject("cell " + data.i + "," + data.j, typeof(MeshRenderer)).AddComponent<Cell>();
            cell.transform.parent = map.transform;
            cell.transform.position = cell.position = new Vector3(data.i, 0, data.j);
            cell.i = data.i; cell.j = data.j; cell.size = 1; cell.neighbours = new List<Cell>();
        }
        Cell[] cells = map.GetComponentsInChildren<Cell>();
        foreach (Cell a in cells) foreach (Cell b in cells) if (a.CanBeNeighbour(b)) a.AddNeighbour(b);
        var camera = New("camera", null).AddComponent<Camera>();
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(3, 20, 3);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        New("input", null).AddComponent<InputManager>();
        var game = New("GameLogic", null);
        game.AddComponent<MissionParams>();
        var logic = game.AddComponent<GameLogic>();
        logic.cellMap = map;
        logic.unitPrefabs = level.units.Select(u => u.dataId).Distinct().Select(id =>
        {
            var unit = new GameObject("unit " + id, typeof(Health)).AddComponent<Unit>();
            unit.dataId = id;
            return unit;
        }).ToArray();
    }

    static GameObject New(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Label(string name, Transform parent, string text)
    {
        GameObject go = New(name, parent);
        go.AddComponent<UILabel>().text = text;
        return go;
    }

    static Texture Logo(string name)
    {
        return new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = name };
    }

    /// <summary>Plays the part of the logo scene's fade animation: one second after it shows, its end event reaches the logic.</summary>
    class Fade : MonoBehaviour
    {
        public ShowLogoLogic logic;

        void OnEnable()
        {
            StartCoroutine(End());
        }

        IEnumerator End()
        {
            yield return new WaitForSeconds(1f);
            logic.OnFadeFinished();
        }
    }
}

public static partial class Program
{
    static partial void RegisterScenes(bool offline)
    {
        Scenes.Register(offline);
    }
}
