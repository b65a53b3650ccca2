/*
 * Sets up an offline lobby for each test: it loads the account, marks tutorials done, registers
 * scenes, and loads and skips past the launch scene. Click finds each named active object, sends a
 * UICamera click and runs frames. LobbyTests then walks the main screen dialogue, mission start,
 * back navigation, settings, progress reset, the skulls rating and help through these clicks.
 */
using SelroVan.GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using TutorialIndex = TutorialManager.TutorialSequence.TutorialIndex;

/// <summary>Starts the offline build past the tutorial and waits in the lobby, as the host builds it.</summary>
public abstract class LobbyTest : EngineTest
{
    /// <param name="tutorials">the lobby tutorials not yet done (the others are), or none</param>
    protected LobbyTest(params TutorialIndex[] tutorials)
    {
        // A static flag, cleared in Dispose so that tests run later are not left offline.
        Constants.IS_OFFLINE_BUILD = true;
        PlayerPrefs.SetInt("Skulls_tutorial", 1);
        ServerRequest.account = Utils.LoadAccount();
        foreach (TutorialIndex index in System.Enum.GetValues(typeof(TutorialIndex)))
            if (System.Array.IndexOf(tutorials, index) < 0 && index != TutorialIndex.None) GameUtils.SetTutorialCompleted(ServerRequest.account, (int)index);
        Scenes.Register(true);
        SceneManager.LoadScene("LaunchGameScene");
        Run(6);
        // Skipping the launch scene leads on to the lobby, which the next four seconds let load.
        Click("SkipButton");
        Run(4);
    }

    public override void Dispose()
    {
        Constants.IS_OFFLINE_BUILD = false;
        base.Dispose();
    }

    /// <summary>The player's clicks, one after another, each followed by a few frames.</summary>
    protected static void Click(params string[] names)
    {
        foreach (string name in names)
        {
            GameObject go = GameObject.Find(name);
            // Fails with the missing name, since Find returns null for inactive or absent objects.
            Assert.True(go != null, "no active " + name);
            UICamera.Click(go);
            // Each click gets 0.2 s of frames so the screen can react before the next one.
            Run(0.2f);
        }
    }
}

/// <summary>The lobby's jobs through its screens: main screen, missions, settings, help.</summary>
public class LobbyTests : LobbyTest
{
    /// <summary>
    /// Prefix for label paths under the lobby's GUI root, used by Text.
    /// </summary>
    const string Gui = "Lobby/AllGui/";

    static string Text(string path) { return GameObject.Find(Gui + path).GetComponent<UILabel>().text; }

    static bool Lit(string name) { return GameObject.Find(name).GetComponent<GameButtonUI>().IsHighlight(); }

    [Fact]
    public void TheMainScreensCharacterSpeaksTheMissionsDialogueAndBackReturnsToIt()
    {
        Click("WolfPriest");
        Run(1);   // the window fades in, then its text shows
        Assert.Equal(Localization.Get("lobby_chapter1_briefing_1"), Text("MainScreen/Dialogue/Text"));
        Click("WolfPriest");
        Click("WolfPriest");
        Assert.Null(GameObject.Find("WolfPriest"));   // read through: the character is silent

        Click("MissionsTab");
        Click("Select");
        Assert.Equal("MissionConfig", LobbyUI.Instance().GetCurrentScreenName());
        Input.PressKey(KeyCode.Escape);
        Run(0.2f);
        Assert.Equal("Missions", LobbyUI.Instance().GetCurrentScreenName());
        Input.PressKey(KeyCode.Escape);
        Run(0.2f);
        Assert.Equal("MainScreen", LobbyUI.Instance().GetCurrentScreenName());
    }

    [Fact]
    public void AMissionStartsFromItsConfigOnTheChosenDifficultyOnlyWithACompleteDeck()
    {
        Click("MissionsTab");
        Assert.Equal(Localization.Get("mission_name_1"), Text("Missions/MissionInfo/Name"));
        Click("Select");
        int cardId = ServerRequest.account.decks[0].cards[0].cardId;
        // Taking one card out makes the first deck incomplete, so play must be refused.
        ServerRequest.account.decks[0].Change(cardId, -1);
        Click("Difficulty");
        Click("Hard");
        Assert.True(Lit("Hard"));
        Assert.Equal(LevelData.Difficulty.Hard, Object.FindObjectOfType<MissionConfigScreenUI>().GetDifficultyLevel());
        Click("PlayOnDifficulty");
        Assert.Equal(Localization.Get("popup_not_complete_deck"), Text("Popup/PopupText"));

        // Putting the card back completes the deck, and the mission scene loads.
        ServerRequest.account.decks[0].Change(cardId, 1);
        Click("PlayOnDifficulty");
        Run(2);
        Assert.Equal("Chapter1_Mission1", SceneManager.GetActiveScene().name);

        Click("Card0", "MenuButton", "AbortTab", "AbortConfirm");   // the chosen card's back action is left subscribed
        Run(3);
        Input.PressKey(KeyCode.Escape);   // back on the lobby's main screen asks to quit: the battle's back actions went with it
        Run(0.2f);
        Assert.Equal(Localization.Get("exit_game_text"), Text("MessageBox/MessageText"));
    }

    [Fact]
    public void SettingsSwitchAndAreKeptAndTheLanguageChanges()
    {
        Click("SettingsTab");
        Assert.False(Lit("Grid"));
        Click("Grid");
        Click("HasteAI");
        Assert.True(Lit("Grid") && SettingsUI.IsVisibleGrid() && SettingsUI.IsHasteAI());
        Click("EndTurnConfirm");
        Assert.False(SettingsUI.IsShowEndTurnConfirmation() || Lit("EndTurnConfirm"));
        GameObject.Find("MusicVolume").GetComponent<UISlider>().value = 0.3f;
        Assert.Equal(0.3f, SettingsUI.GetVolume(SettingsUI.SoundType.Music));

        Click("Languages");
        Click("Russian");
        Assert.Equal("Russian", Localization.language);
        Click("Confirm");
        Click("Quality");
        Assert.Equal(Localization.Get("dialog_text_restart_game_to_apply"), Text("MessageBox/MessageText"));
    }

    [Fact]
    public void ResettingProgressAsksForTheAccountsIdThenDropsTheAccountAndSavedGamesAndStartsAgain()
    {
        ServerRequest.account.cash[0] = 7;
        Utils.SaveAccount();
        // An empty saved game file, which the reset must delete along with the account.
        System.IO.File.WriteAllText(Application.persistentDataPath + "/Chapter1_Mission1_saved_game", "");
        Click("SettingsTab");
        Click("ResetProgress");
        var input = GameObject.Find("UserIdInput").GetComponent<UIInput>();
        // An id that does not match the account leaves the reset dialog open.
        input.value = "2";
        input.Submit();
        Assert.True(GameObject.Find("ResetDialog") != null);   // not this account's id
        input.value = ServerRequest.account.id.ToString();
        input.Submit();
        Run(4);
        Assert.Equal(1, PlayerPrefs.GetInt("is_account_reset"));
        // The reset leaves no file in the persistent data folder.
        Assert.Empty(System.IO.Directory.GetFiles(Application.persistentDataPath));
        Assert.Equal("Lobby_0", SceneManager.GetActiveScene().name);   // the tutorial is passed: the lobby again, on the shipped account
        Assert.Equal(500, ServerRequest.account.cash[0]);
    }

    [Fact]
    public void OfflineTheSkullsScreenGetsAnEmptyRating()
    {
        Click("SkullsTab");
        Run(1);
        Assert.Equal(("0", "0"), (Text("Skulls/PlayerSkulls"), Text("Skulls/TotalSkulls")));   // the rating's answer shown
    }

    [Fact]
    public void HelpShowsThePageOfTheClickedTabAndRateUsRemembersTheAnswer()
    {
        Click("HelpTab");
        Assert.Equal(Localization.Get("help_move"), Text("Help/HelpMenu/Header"));
        Run(0.5f);
        Click(Gui + "Help/HelpMenu/1/1");
        Assert.Equal(Localization.Get("help_text_attack"), Text("Help/HelpMenu/Text"));

        Click("SettingsTab");
        Click("Credits");
        Assert.NotNull(GameObject.Find("CreditsDialog"));
        Click("RateUsButton");
        // Answers the native rate dialog with "no", which is stored in PlayerPrefs as a decline.
        MobileNativeDialog.Shown.PickButton(Localization.Get("rate_us_button_no"));
        Assert.Equal(1, PlayerPrefs.GetInt("RateApp_is_user_declined"));
    }
}
