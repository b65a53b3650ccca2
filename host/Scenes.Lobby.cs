/*
 * Builds the lobby scene as placeholder objects. Lobby creates LobbyLogic with its scene
 * containers and a GUI root that carries LobbyUI, then calls the screen builders. Each builder
 * adds a hidden SwitchableScreen under that root, and most add a tab on the control panel. The
 * shared window frame goes into Placeholders.Supplied first, because Screen reads it for every
 * screen it makes. Buttons reach their handlers by method-name strings, and later steps (the Play
 * dialog, Tutorials) find objects by the names given here, so those names must stay in step.
 */
using System;
using System.Linq;
using Assets._Scripts.Camera;
using SelroVan.GameData;
using UnityEngine;

/// <summary>The lobby scene: LobbyLogic, the lobby's GUI with its screens, the window frame.</summary>
public static partial class Scenes
{
    /// <summary>
    /// offline is copied into LobbyLogic.stayOffline. The external scene names are the same names
    /// the Lobby_0 builder gives its root objects.
    /// </summary>
    static void Lobby(bool offline)
    {
        LobbyLogic lobby = New("Lobby", null).AddComponent<LobbyLogic>();
        lobby.stayOffline = offline;
        lobby.externalLobbySceneName = "LobbyScene";
        lobby.externalSquadSceneName = "SquadScene";
        lobby.externalStarterPackScemeName = "StarterPackScene";
        lobby.externalSpecialOfferSceneName = "SpecialOfferScene";
        lobby.externalSkullsSceneName = "SkullsScene";
        // Both containers and the GUI root are children of the lobby object, so every part built
        // below sits under it.
        lobby.lobbySceneContainer = New("LobbySceneContainer", lobby.transform).transform;
        lobby.squadSceneContainer = New("SquadSceneContainer", lobby.transform).transform;
        lobby.allGuiContainer = New("AllGui", lobby.transform);
        LobbyUI ui = lobby.allGuiContainer.AddComponent<LobbyUI>();
        // the screens' window frame: its top centre slides in, and the screen hears when it ends
        Placeholders.Supplied[typeof(Frame)] = WindowFrame(lobby.transform);
        // The loading screen, popup and progress dialog start inactive and are shown only when the
        // lobby needs them.
        lobby.loadingScreen = Label("LoadingScreen", lobby.allGuiContainer.transform, "Loading...");
        lobby.loadingScreen.AddComponent<SwitchableScreen>();
        lobby.loadingScreen.SetActive(false);
        ui.statusLabel = Label("Status", lobby.allGuiContainer.transform, "").GetComponent<UILabel>();
        ui.popup = New("Popup", lobby.allGuiContainer.transform).AddComponent<PopupMessageUI>();
        ui.popup.textLabel = Label("PopupText", ui.popup.transform, "").GetComponent<UILabel>();
        ui.popup.gameObject.SetActive(false);
        ui.messageBox = MessageBoxIn(lobby.allGuiContainer.transform);
        ui.progressDialog = New("Progress", lobby.allGuiContainer.transform).AddComponent<ProgressDialogUI>();
        ui.progressDialog.textLabel = Label("Text", ui.progressDialog.transform, "").GetComponent<UILabel>();
        ui.progressDialog.gameObject.SetActive(false);

        // the control panel: a tab for each screen it opens
        ui.controlTabs = New("ControlTabs", lobby.allGuiContainer.transform);
        // The main screen is built before any tab exists and becomes ui.defaultScreen. Tutorials
        // later looks up Play and PlayDialog under it.
        ui.defaultScreen = MainScreen(ui);
        // a blank model for each unit (no art)
        var models = New("CharactersModels", lobby.allGuiContainer.transform).AddComponent<CharactersModelsManager>();
        // Each unit in UnitsDB gets one inactive object, registered under its id in iteration
        // order; for example, unit id 7 gives "Model 7".
        foreach (UnitData unit in UnitsDB.Iterator())
        {
            GameObject model = New("Model " + unit.id, models.transform);
            model.SetActive(false);
            models.models.Add(new CharactersModelsManager.Model { unitDataId = unit.id, prefab = model });
        }
        // MissionConfig is built first so the map can hold it. Only the map gets a tab; the config
        // screen is reached through the map's Select button.
        Tab(ui, MissionsMap(ui, MissionConfig(ui)));
        Tab(ui, Settings(ui));
        Tab(ui, Help(ui));
        PvpScreens(ui);
        CardScreens(ui);
        SquadScreens(ui);
        // This runs after the screens above exist, so their references can be filled. Skulls and
        // Tutorials are built after it.
        Placeholders.FillReferences(lobby.gameObject);
        Skulls(ui);
        // Tutorials comes last because it looks up objects by name across screens built by the
        // other builders.
        Tutorials(ui);
    }

    /// <summary>The lobby's screens of cards, decks, boosters and the shop (Scenes.Lobby.Cards.cs).</summary>
    static partial void CardScreens(LobbyUI ui);

    /// <summary>The lobby's squad, mates and upgrades screens (Scenes.Lobby.Squad.cs).</summary>
    static partial void SquadScreens(LobbyUI ui);

    /// <summary>The main screen: the hero in the lobby's 3D scene, a button on each character who speaks and the dialogue window.</summary>
    static MainLobbyScreen MainScreen(LobbyUI ui)
    {
        // The screen is named "MainScreen" and parented under ui like every screen.
        var main = Screen<MainLobbyScreen>(ui, "MainScreen");
        main.mainHeroObjectName = "MainHeroModel";
        // There is one button per LobbyCharacter value, named and labelled by the enum name. Each
        // click calls OnLobbyCharacterClick on the main screen, and LobbyCharacterUI.type tells
        // which character was clicked.
        foreach (LobbyCharacter character in Enum.GetValues(typeof(LobbyCharacter)))
            Button(character.ToString(), main.transform, character.ToString(), main, "OnLobbyCharacterClick").AddComponent<LobbyCharacterUI>().type = character;
        // Play: a dialog of the campaign's map and PvP
        GameObject play = Label("PlayDialog", main.transform, "");
        // Play has no target; its lambda only shows the dialog.
        Button("Play", main.transform, "Play", null, null).GetComponent<UIButton>().onClick.Add(new EventDelegate(() => play.SetActive(true)));
        // Each iteration's lambda captures its own screen string. The screen is found by name
        // under ui when clicked, not now, so "Pvp", built later by PvpScreens, is already there.
        // These strings must match the names passed to Screen.
        foreach (string screen in new[] { "Missions", "Pvp" })
            Button("Play" + screen, play.transform, screen, null, null).GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            {
                play.SetActive(false);
                ui.ActivateScreen(ui.transform.Find(screen).GetComponent<SwitchableScreen>());
            }));
        // The dialog stays hidden until Play is clicked, and each inner button hides it again
        // before switching screens.
        play.SetActive(false);
        main.messageDialog = New("Dialogue", main.transform).AddComponent<GameMessageUI>();
        main.messageDialog.nameLabel = Label("Name", main.messageDialog.transform, "").GetComponent<UILabel>();
        main.messageDialog.textLabel = Label("Text", main.messageDialog.transform, "").GetComponent<UILabel>();
        // the window's background fades in, then its labels show
        main.messageDialog.background = New("Background", main.messageDialog.transform).AddComponent<UISprite>();
        // The tween starts disabled, so it plays only when started. When it finishes,
        // OnEndAnimateBackground on the dialog shows the labels.
        var fade = main.messageDialog.background.gameObject.AddComponent<TweenAlpha>();
        fade.enabled = false;
        fade.onFinished.Add(new EventDelegate(main.messageDialog, "OnEndAnimateBackground"));
        main.messageDialog.gameObject.SetActive(false);
        return main;
    }

    /// <summary>The missions map: a tab per chapter, the chapter's mission buttons (named by mission id), the mission's info and Select.</summary>
    static MissionsMapScreenUI MissionsMap(LobbyUI ui, MissionConfigScreenUI config)
    {
        var map = Screen<MissionsMapScreenUI>(ui, "Missions");
        map.missionConfigScreen = config;
        // Only positive chapter numbers are kept, with no duplicates and in ascending order; for
        // example, missions in chapters 2, 1, 1, 0, 3 give [1, 2, 3]. A mission in chapter 0 gets
        // no button or screen.
        int[] chapters = MissionsDB.Iterator().Select(m => m.chapter).Where(c => c > 0).Distinct().OrderBy(c => c).ToArray();
        // chapterButtons and chapterScreens are built from the same chapters array, so index i in
        // both refers to the same chapter.
        map.chapterButtons = chapters.Select(c => Button("Chapter" + c, map.transform, "Chapter " + c, null, null).AddComponent<GameButtonUI>()).ToArray();
        // Every chapter button sends OnChapterClick to the map.
        foreach (GameButtonUI chapter in map.chapterButtons) MessageTo(chapter.gameObject, map.gameObject, "OnChapterClick");
        map.chapterScreens = chapters.Select(c =>
        {
            GameObject screen = New("Missions" + c, map.transform);
            // Missions are read again for each chapter, in MissionsDB order. ToArray runs the
            // Select at once, so all screens and buttons exist before the map is returned.
            foreach (MissionData mission in MissionsDB.Iterator().Where(m => m.chapter == c))
            {
                // The ButtonReference and its inner label both carry the mission id as their name;
                // for example, mission 12 gives "12" inside "12".
                var reference = New(mission.id.ToString(), screen.transform).AddComponent<ButtonReference>();
                GameObject button = Label(mission.id.ToString(), reference.transform, "");
                button.AddComponent<GameButtonUI>().label = button.GetComponent<UILabel>();
                var marks = button.AddComponent<MissionButtonUI>();
                marks.missionName = button.GetComponent<UILabel>();
                marks.imageFinished = Label("ChallengeDone", button.transform, "a challenge done");
                marks.imageFinishedAll = Label("AllChallengesDone", button.transform, "all challenges done");
                // The label is localised by key; for example, mission 12 uses "mission_name_12".
                button.AddComponent<UILocalize>().key = "mission_name_" + mission.id;
                MessageTo(button, map.gameObject, "OnMissionClick");
            }
            return screen;
        }).ToArray();
        // The info panel and Select sit directly on the map, beside the chapter screens. Tutorials
        // finds Select by that name.
        map.missionInfoScreen = MissionInfo(map.transform);
        Button("Select", map.transform, "Select", map, "OnMissionSelectClick");
        return map;
    }

    static MissionInfoUI MissionInfo(Transform parent)
    {
        var info = New("MissionInfo", parent).AddComponent<MissionInfoUI>();
        info.labelMissionName = Label("Name", info.transform, "").GetComponent<UILabel>();
        // The name and description labels start with mission 1's localisation keys.
        info.labelMissionName.gameObject.AddComponent<UILocalize>().key = "mission_name_1";
        info.labelDescription = Label("Description", info.transform, "").GetComponent<UILabel>();
        info.labelDescription.gameObject.AddComponent<UILocalize>().key = "mission_description_1";
        var objective = Label("Objective", info.transform, "").AddComponent<ObjectiveUI>();
        objective.textLabel = objective.GetComponent<UILabel>();
        // The array has eight slots, and only slot 0 is filled, with the objective label; the
        // other seven stay null.
        info.challenges = new ObjectiveUI[8];
        info.challenges[0] = objective;
        return info;
    }

    /// <summary>Mission config: the squad (armour class, mates), the mission's info, difficulty and Play.</summary>
    static MissionConfigScreenUI MissionConfig(LobbyUI ui)
    {
        // Screen gives the config the shared frame, and this replaces it with the config's own
        // frame. That frame is placed under the config's parent, the GUI root.
        var config = Screen<MissionConfigScreenUI>(ui, "MissionConfig");
        // its frame's right button starts the mission too
        config.windowFramePrefab = WindowFrame(config.transform.parent);
        // The frame's Start button calls OnPlayClick on the config through target and
        // targetFunction, as the frame's other ButtonReferences would.
        config.windowFramePrefab.rightButton = Button("Start", config.windowFramePrefab.transform);
        config.windowFramePrefab.rightButton.target = config.gameObject;
        config.windowFramePrefab.rightButton.targetFunction = "OnPlayClick";
        config.loadingScreen = Label("Loading", config.transform, "Loading...");
        config.loadingScreen.SetActive(false);
        SetSerialized(config, "missionInfoScreen", MissionInfo(config.transform));
        SetSerialized(config, "goBackButton", Button("Back", config.transform, "Back", config, "OnBackClick"));
        SetSerialized(config, "startGameButton", Button("Play", config.transform, "Play", config, "OnPlayClick"));
        SetSerialized(config, "difficultyButton", Button("Difficulty", config.transform, "Difficulty", config, "OnDifficultyButtonClick"));
        var difficulty = New("DifficultyScreen", config.transform).AddComponent<DifficultyScreen>();
        // The toggle names Easy, Normal and Hard also build the handler names OnEasyClick,
        // OnNormalClick and OnHardClick on the DifficultyScreen.
        foreach (string level in new[] { "Easy", "Normal", "Hard" })
            Toggle(level, difficulty.transform, level, difficulty, "On" + level + "Click");
        Button("PlayOnDifficulty", difficulty.transform, "Play", config, "OnPlayClick");
        SetSerialized(difficulty, "tabsController", difficulty.gameObject.AddComponent<TabsControllerUI>());
        // The tabs are found by the same three names, in the same order as the toggles. A renamed
        // toggle would not be found and would break this step.
        SetSerialized(difficulty.GetComponent<TabsControllerUI>(), "tabs", new[] { "Easy", "Normal", "Hard" }.Select(n => difficulty.transform.Find(n).gameObject).ToArray());
        SetSerialized(config, "difficultyScreen", difficulty);
        return config;
    }

    /// <summary>PvP: its config (the player's rating shield and the victory reward), the search for an opponent
    /// (play with a bot while searching, cancel) and the skulls arena with its rating counters.</summary>
    static void PvpScreens(LobbyUI ui)
    {
        // The search screen is stored on ui.screenPvpSearch and gets no tab; it is reached only
        // through that field.
        var search = ui.screenPvpSearch = Screen<PvpSearchScreenUI>(ui, "PvpSearch");
        search.playerAvatar = Avatar("Player", search.transform);
        search.enemyAvatar = Avatar("Opponent", search.transform);
        search.searchingEffect = Label("Searching", search.transform, "Searching for an opponent...");
        // "Opponent found" starts hidden while "Searching" shows.
        search.searchingSuccessEffect = Label("Found", search.transform, "Opponent found");
        search.searchingSuccessEffect.SetActive(false);
        // The bot button has no direct target; its click is sent to OnPlayWithBot on the search
        // screen through MessageTo.
        MessageTo(Button("PlayWithBot", search.transform, "Play with a bot", null, null), search.gameObject, "OnPlayWithBot");
        Button("Cancel", search.transform, "Cancel", search, "OnBackClick");

        // The Pvp config screen's Play button is labelled "Search" and calls OnPlayClick. Its tab
        // is added below, and the main screen's Play dialog also opens it by the name "Pvp".
        var pvp = Screen<PvpMissionConfigScreenUI>(ui, "Pvp");
        pvp.ratingAvatar = Avatar("Rating", pvp.transform);
        pvp.rewardLabel = Label("Reward", pvp.transform, "").GetComponent<UILabel>();
        SetSerialized(pvp, "startGameButton", Button("Play", pvp.transform, "Search", pvp, "OnPlayClick"));
        Button("RatingButton", pvp.transform, "Rating", pvp, "OnRatingClick");
        Tab(ui, pvp);

    }

    /// <summary>The skulls arena: the counters of the player's and everyone's skulls, and a pile of skulls for each in
    /// its background. Built after the blank parts are filled: it has no squad or mission parts.</summary>
    static void Skulls(LobbyUI ui)
    {
        // Skulls runs after Placeholders.FillReferences, so nothing under this screen goes through
        // that filling.
        var skulls = Screen<SkullsScreen>(ui, "Skulls");
        skulls.playerSkullsCounter = Label("PlayerSkulls", skulls.transform, "").GetComponent<UILabel>();
        skulls.totalSkullsCounter = Label("TotalSkulls", skulls.transform, "").GetComponent<UILabel>();
        Button("AddPlayerSkulls", skulls.transform, "+100", skulls, "OnPlayerSkullsClick");
        SetSerialized(skulls, "startGameButton", Button("Play", skulls.transform, "Play", skulls, "OnPlayClick"));
        skulls.screenBackground = New("Background", skulls.transform);
        Transform arena = New("Arena", skulls.screenBackground.transform).transform;
        // Each array element is an assignment, so the field and the pile object get the same
        // string; for example, playerSkullsObjectName and the pile are both "PlayerPile".
        foreach (string pile in new[] { skulls.playerSkullsObjectName = "PlayerPile", skulls.totalSkullsObjectName = "TotalPile" })
        {
            Transform skullsPile = New(pile, arena).transform;
            // Each pile gets four empty "Skull" children.
            for (int i = 0; i < 4; i++) New("Skull", skullsPile);
        }
        Tab(ui, skulls);
    }

    /// <summary>A rating shield: the player's name and the label of each subgroup of a rating group.</summary>
    static PvpRatingAvatar Avatar(string name, Transform parent)
    {
        var avatar = New(name, parent).AddComponent<PvpRatingAvatar>();
        avatar.playerName = Label("Name", avatar.transform, "").GetComponent<UILabel>();
        // The labels are made in the order I, II, III, named RankI to RankIII, so their list index
        // matches the subgroup.
        avatar.subgroupLabels = new[] { "I", "II", "III" }.Select(n => Label("Rank" + n, avatar.transform, "Rank " + n).GetComponent<UILabel>()).ToList();
        avatar.sGroupRating = Label("Place", avatar.transform, "").GetComponent<UILabel>();
        return avatar;
    }

    /// <summary>Settings: switches (lit when on), sound sliders, language, credits, rate us and the account's reset.</summary>
    static SettingsUI Settings(LobbyUI ui)
    {
        var settings = Screen<SettingsUI>(ui, "Settings");
        Transform t = settings.transform;
        settings.gridButton = Toggle("Grid", t, "Grid", settings, "OnGridClick");
        settings.qualityButton = Toggle("Quality", t, "Quality", settings, "OnQualityClick");
        // HasteAI calls a static SettingsUI method through a lambda that passes the toggle itself.
        // Its highlight is set once here, from the current setting.
        GameButtonUI haste = Toggle("HasteAI", t, "HasteAI", null, null);
        haste.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => SettingsUI.OnHasteAIButtonClick(haste)));
        haste.SetHighlight(SettingsUI.IsHasteAI());
        settings.endTurnDialogButton = Toggle("EndTurnConfirm", t, "EndTurnConfirm", null, null);
        MessageTo(settings.endTurnDialogButton.gameObject, settings.gameObject, "OnShowEndTurnDialogClick");
        settings.combatCameraZoomButton = Toggle("CameraZoom", t, "CameraZoom", null, null);
        MessageTo(settings.combatCameraZoomButton.gameObject, settings.gameObject, "OnCombatCameraZoomClick");
        settings.fullscreenToggle = Toggle("Fullscreen", t, "Fullscreen", null, null);
        settings.windowedToggle = Toggle("Windowed", t, "Windowed", null, null);
        // Fullscreen and Windowed both send the same OnFullscreenClick message.
        MessageTo(settings.fullscreenToggle.gameObject, settings.gameObject, "OnFullscreenClick");
        MessageTo(settings.windowedToggle.gameObject, settings.gameObject, "OnFullscreenClick");
        // Each name builds both the slider's name and its handler; for example, "Music" gives
        // MusicVolume and OnMusicVolumeChanged. The array keeps the order Master, Music, Sound,
        // Amb.
        settings.volumeSliders = new[] { "Master", "Music", "Sound", "Amb" }.Select(name =>
        {
            var slider = New(name + "Volume", t).AddComponent<UISlider>();
            slider.onChange.Add(new EventDelegate(settings, "On" + name + "VolumeChanged"));
            return slider;
        }).ToArray();
        settings.userName = Label("UserName", t, "").GetComponent<UILabel>();
        settings.userId = Label("UserId", t, "").GetComponent<UILabel>();
        settings.pvpRating = Label("PvpRating", t, "").GetComponent<UILabel>();
        Button("Languages", t, "Language", settings, "OnLanguagesClick");
        Button("RatingButton", t, "Rating", settings, "OnRatingClick");
        Button("AchievementsButton", t, "Achievements", settings, "OnAchievementsListClick");
        // The language dialog sits under the GUI root, not under the settings screen, and holds a
        // reference back to the settings object.
        GameObject dialog = New("LanguagesDialog", ui.transform);
        dialog.SetActive(false);
        var languages = settings.languagesDialog = dialog.AddComponent<LanguagesUI>();
        languages.settings = settings.gameObject;
        languages.buttonsGrid = languages.gameObject.AddComponent<UIGrid>();
        // One toggle is made per entry in LanguagesDB, in iteration order. All of them share NGUI
        // toggle group 1, so only one can be on at a time.
        SetSerialized(languages, "buttons", LanguagesDB.Iterator().Select(l =>
        {
            var toggle = Label("Language", languages.transform, "").AddComponent<UIToggle>();
            toggle.group = 1;
            toggle.onChange.Add(new EventDelegate(languages, "OnLanguageClick"));
            return toggle;
        }).ToArray());
        Button("Confirm", languages.transform, "OK", languages, "OnConfirmClick");
        Button("Credits", t, "Credits", settings, "OnCreditsClick");
        settings.creditsDialog = Label("CreditsDialog", t, "Made by the studio's team.");
        settings.creditsDialog.SetActive(false);
        var rateUs = New("RateUs", t).AddComponent<RateUs>();
        Button("RateUsButton", t, "Rate us", rateUs, "OpenRateAppDialog");
        Button("ResetProgress", t, "Reset progress", settings, "ShowDialogReset");
        // The reset dialog starts hidden. Submitting its input calls ResetUserAccount on the
        // settings.
        settings.resetAccountDialog = New("ResetDialog", t);
        settings.userIdInput = Label("UserIdInput", settings.resetAccountDialog.transform, "").AddComponent<UIInput>();
        settings.userIdInput.label = settings.userIdInput.GetComponent<UILabel>();
        settings.userIdInput.onSubmit.Add(new EventDelegate(settings, "ResetUserAccount"));
        settings.resetAccountDialog.SetActive(false);
        // The KeyboardManager object is placed under the GUI root, beside the screens.
        New("Keyboard", ui.transform).AddComponent<KeyboardManager>();
        return settings;
    }

    /// <summary>Help: a page per tab (its header and text), the first shown on opening.</summary>
    static SwitchableScreen Help(LobbyUI ui)
    {
        var help = Screen<SwitchableScreen>(ui, "Help");
        help.tabsType = SwitchableScreen.TabsPanelType.Help;
        var menu = New("HelpMenu", help.transform).AddComponent<HelpMenu>();
        SetSerialized(menu, "headerText", Label("Header", menu.transform, "").GetComponent<UILabel>());
        SetSerialized(menu, "helpText", Label("Text", menu.transform, "").GetComponent<UILabel>());
        string[] pages = { "move", "attack", "cards" };
        // Each page key builds its entry; for example, "move" gives header "help_move", text
        // "help_text_move" and video "Help/move".
        SetSerialized(menu, "helpMenuPages", pages.Select(p => new HelpMenu.HelpMenuItem { headerId = "help_" + p, textId = "help_text_" + p, videoPath = "Help/" + p }).ToArray());
        // Tabs are named by index ("0", "1", "2") in the same order as the pages, so a tab's name
        // is its page's index. Each tab sends OnTabClick to the menu.
        SetSerialized(menu, "tabs", pages.Select((p, i) =>
        {
            var tab = New(i.ToString(), menu.transform).AddComponent<ButtonReference>();
            GameObject button = Label(i.ToString(), tab.transform, p);
            button.AddComponent<GameButtonUI>();
            MessageTo(button, menu.gameObject, "OnTabClick");
            return tab;
        }).ToArray());
        return help;
    }

    /// <summary>The lobby's tutorials (craft, the deck editor, going to a mission, disassemble and evolve) on the
    /// lobby's own buttons and screens.</summary>
    static void Tutorials(LobbyUI ui)
    {
        // Inside this method, the local Screen function hides the generic Screen<T> and finds a
        // built screen by name under ui.
        Transform tabs = ui.controlTabs.transform, main = ui.defaultScreen.transform;
        GameObject Screen(string name) => ui.transform.Find(name).gameObject;
        // Tab lookups rely on Tab's naming, where a screen's tab is its name plus "Tab". Screens
        // are searched with inactive children included, because every screen starts hidden. The
        // craft level used is the last OnCraftLevelClick button found.
        TutorialSetup.ForLobby(ui.transform, ui.transform, new TutorialSetup.LobbyObjects
        {
            craftButton = tabs.Find("CraftScreenTab").gameObject,
            craftScreen = Screen("CraftScreen").GetComponent<CraftScreen>(),
            extremeCraftLevel = Screen("CraftScreen").GetComponentsInChildren<UIButtonMessage>(true).Last(m => m.functionName == "OnCraftLevelClick").gameObject,
            deckButton = tabs.Find("DeckScreenTab").gameObject,
            deckEditorScreen = Screen("DeckScreen").GetComponent<DeckCardsEditor2UI>().DeckGameObject,   // an open deck's cards
            deckGrid = Screen("DeckScreen").GetComponent<DeckCardsEditor2UI>().DeckGameObject,
            cardsGrid = Screen("DeckScreen").GetComponent<DeckCardsEditor2UI>().cardsTable.gameObject,
            playButton = main.Find("Play").gameObject,
            playDialog = main.Find("PlayDialog").gameObject,
            openMapButton = main.Find("PlayDialog/PlayMissions").gameObject,
            chaptersAndMapScreen = Screen("Missions"),
            missionInfo = Screen("Missions").GetComponentInChildren<MissionInfoUI>(true),
            openMissionConfigButton = Screen("Missions").transform.Find("Select").gameObject,
            configScreen = Screen("MissionConfig").GetComponent<MissionConfigScreenUI>(),
        });
    }

    /// <summary>The lobby's 3D scene (Lobby_0): the hero and the characters beside him.</summary>
    static void LobbyCharacters(Transform scene)
    {
        // Each character gets an empty "<Character>Model" object under the given scene root.
        foreach (LobbyCharacter character in Enum.GetValues(typeof(LobbyCharacter)))
            New(character + "Model", scene).AddComponent<LobbyCharacterUI>().type = character;
    }

    /// <summary>A screen's window frame (a prefab each screen copies): its top centre slides in and the screen hears
    /// when it ends; the back button, the cash.</summary>
    static Frame WindowFrame(Transform parent)
    {
        Frame frame = New("WindowFrame", parent).AddComponent<Frame>();
        // The frame stays inactive, and Screen hands this same object to every screen as
        // windowFramePrefab.
        frame.topCeneter = New("TopCenter", frame.transform).AddComponent<TweenPosition>().transform;
        frame.leftButton = Button("Back", frame.transform);
        frame.cashOverlay = New("Cash", frame.transform);
        // There is a single cash set of three labels, Cash0 to Cash2.
        frame.cashLabelsSets = new[] { new Frame.CashLabelsSet { cashLabels = Enumerable.Range(0, 3).Select(i => Label("Cash" + i, frame.cashOverlay.transform, "").GetComponent<UILabel>()).ToArray() } };
        frame.gameObject.SetActive(false);
        return frame;
    }

    /// <summary>A screen under the lobby's GUI, hidden until shown, with the lobby's window frame.</summary>
    static T Screen<T>(LobbyUI ui, string name) where T : SwitchableScreen
    {
        // The object is parented under ui, which is the AllGui root, and deactivated before the
        // component is added.
        GameObject go = New(name, ui.transform);
        go.SetActive(false);
        T screen = go.AddComponent<T>();
        // This cast reads the frame that Lobby stored before building any screen; calling Screen
        // before that step would fail here.
        screen.windowFramePrefab = (Frame)Placeholders.Supplied[typeof(Frame)];
        return screen;
    }

    /// <summary>A button whose click calls the method on the target, as the scene's inspector joins them.</summary>
    static GameObject Button(string name, Transform parent, string text, MonoBehaviour target, string method)
    {
        GameObject go = Label(name, parent, text);
        UIButton button = go.AddComponent<UIButton>();
        // With a null target no handler is added, and the caller wires the click itself, through a
        // lambda or MessageTo.
        if (target != null) button.onClick.Add(new EventDelegate(target, method));
        return go;
    }

    static void Tab(LobbyUI ui, SwitchableScreen screen)
    {
        // The tab is a label named after the screen plus "Tab"; for example, Settings gives
        // "SettingsTab". The lambda captures the screen, so clicking the tab activates that
        // screen.
        Label(screen.name + "Tab", ui.controlTabs.transform, screen.name).AddComponent<UIButton>().onClick.Add(new EventDelegate(() => ui.ActivateScreen(screen)));
    }

    /// <summary>
    /// This overload wraps a "&lt;name&gt;Button" label in a ButtonReference and wires no click.
    /// Callers such as MissionConfig set its target and targetFunction.
    /// </summary>
    static ButtonReference Button(string name, Transform parent)
    {
        var reference = New(name, parent).AddComponent<ButtonReference>();
        Label(name + "Button", reference.transform, name).AddComponent<GameButtonUI>();
        return reference;
    }
}
