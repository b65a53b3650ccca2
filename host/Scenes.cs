/*
 * Registers a builder for each scene the game loads, keyed by scene name, and builds each scene's
 * root objects with only the components and fields the game code uses. Register sets the server
 * address, adds the fixed scenes and the lobby, then adds one entry per mission scene taken from
 * the game data. The helpers New, Label and MessageBoxIn are shared with the lobby builders. Fade
 * stands in for the logo scene's animation by reporting its end after one second.
 */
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
public static partial class Scenes
{
    public static void Register(bool offline)
    {
        // The server address is taken from the GAME_SERVER_ADDRESS environment variable, or a
        // local default when it is not set.
        ConnectionLogic.serverConnectionAdress = Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS") ?? "localhost:5055";

        SceneManager.Register("BundlesLoadingScene", () =>
        {
            BundlesLoader loader = New("BundlesLoader", null).AddComponent<BundlesLoader>();
            GameObject progress = New("Progress", loader.transform);
            loader.progressBar = New("Bar", progress.transform).AddComponent<UIProgressBar>();
            loader.progressLabel = New("Label", progress.transform).AddComponent<UILabel>();
            // The progress group starts hidden.
            progress.SetActive(false);
            Placeholders.Mark(loader.gameObject);
        });

        SceneManager.Register("LaunchGameScene", () =>
        {
            ShowLogoLogic logic = New("LaunchGame", null).AddComponent<ShowLogoLogic>();
            logic.panel = New("Panel", logic.transform).AddComponent<UIPanel>();
            logic.texture = New("Logo", logic.panel.transform).AddComponent<UITexture>();
            // The logos are blank 1x1 textures, told apart only by their names.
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
            // The loading screen, its animation and the warning all start hidden.
            foreach (GameObject hidden in new[] { logic.loadingScreen, logic.loadingScreenAnimation, logic.warning }) hidden.SetActive(false);
            Placeholders.Mark(logic.gameObject);
        });

        SceneManager.Register("ConnectionScene", () => Placeholders.Mark(New("Connection", null).AddComponent<ConnectionLogic>().gameObject));

        SceneManager.Register("DailyRewardScene", () => Placeholders.Mark(New("DailyRewards", null).AddComponent<DailyRewardsListUI>().gameObject));

        SceneManager.Register(LobbyLogic.SCENE_NAME, () => Lobby(offline));

        SceneManager.Register("Lobby_0", () =>
        {
            foreach (string name in new[] { "LobbyScene", "SquadScene", "StarterPackScene", "SpecialOfferScene", "SkullsScene" })
                Placeholders.Mark(New(name, null));
            LobbyCharacters(GameObject.Find("LobbyScene").transform);
        });

        // Each iteration's lambda captures its own name, so each scene builds one label with its
        // own name.
        foreach (string loading in new[] { "LoadingScreen", "PvpLoadingScreen" })
            SceneManager.Register(loading, () => Placeholders.Mark(Label(loading, null, "Loading...")));

        // The missions' scenes, as the game data names them: a battle where a level file is shipped.
        GameDataManager.CheckDataIsLoaded();
        foreach (MissionData mission in MissionsDB.Iterator())
        {
            // The name is copied to a local variable in each iteration, so every lambda keeps its
            // own mission's scene name.
            string name = mission.sceneName;
            // A mission builds a battle level only when a TextAsset exists at
            // "Export/<sceneName>"; otherwise its scene is a single empty root.
            if (Resources.Load<TextAsset>("Export/" + name) != null) SceneManager.Register(name, () => Level(name));
            else SceneManager.Register(name, () => Placeholders.Mark(New(name, null)));
        }
    }

    static GameObject New(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the new object's local position, rotation and scale. A null parent
        // leaves it at the scene's root.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>The message box: its text and three buttons, each telling the box which was clicked.</summary>
    public static MessageBox MessageBoxIn(Transform parent)
    {
        var box = New("MessageBox", parent).AddComponent<MessageBox>();
        box.textLabel = Label("MessageText", box.transform, "").GetComponent<UILabel>();
        // Each part is a ButtonReference named "Message<name>" that holds a "Message<name>Button"
        // label. Every part sends OnButtonClick to the box.
        ButtonReference Part(string name)
        {
            var reference = New("Message" + name, box.transform).AddComponent<ButtonReference>();
            GameObject button = Label("Message" + name + "Button", reference.transform, "");
            button.AddComponent<GameButtonUI>().label = button.GetComponent<UILabel>();
            Message(button, box.gameObject, "OnButtonClick");
            return reference;
        }
        box.leftButton = Part("Left");
        box.middleButton = Part("Middle");
        box.rightButton = Part("Right");
        // The box starts hidden.
        box.gameObject.SetActive(false);
        return box;
    }

    static GameObject Label(string name, Transform parent, string text)
    {
        GameObject go = New(name, parent);
        go.AddComponent<UILabel>().text = text;
        return go;
    }

    static Texture Logo(string name)
    {
        // The texture is 1x1 in RGBA32 with no mipmaps; only its name is set.
        return new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = name };
    }

    /// <summary>Plays the part of the logo scene's fade animation: one second after it shows, its end event reaches the logic.</summary>
    class Fade : MonoBehaviour
    {
        public ShowLogoLogic logic;

        /// <summary>
        /// The coroutine starts on every enable, so each time the object is shown, OnFadeFinished
        /// is called once after one second. Deactivating the object first stops the coroutine, and
        /// that call does not happen.
        /// </summary>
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
    /// <summary>
    /// Scene registration is passed on to Scenes.Register with the same offline flag.
    /// </summary>
    static partial void RegisterScenes(bool offline)
    {
        Scenes.Register(offline);
    }
}
