/*
 * Integration tests that run the online build against a local server registered by
 * Online.Register. Each test drives real scenes, clicks UI objects found by name and polls with
 * Until. The constructor and Dispose share static state: ServerRequest.account, isPvp, the
 * connection address and the server. The constructor sets them up before each test, and Dispose
 * disconnects and clears them so the next test starts from a fresh login.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;
using SelroVan.Rating;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The online build against the game-server stand-in: the connection scene, the daily reward, a PvP game with a bot
/// (its turn clock, abort and rating), the skulls arena, a lost connection.</summary>
public class OnlineTests : EngineTest
{
    public OnlineTests()
    {
        // The skulls tutorial is marked as seen; the first-start test deletes this key to get the
        // tutorial battle instead of the lobby.
        PlayerPrefs.SetInt("Skulls_tutorial", 1);
        Scenes.Register(false);
        Online.Register();
        ServerRequest.account = Utils.LoadAccount();
        // Zero days in game is expected to skip the daily reward scene; the reward test sets it to
        // 1.
        ServerRequest.account.daysInGame = 0;
        // Every tutorial up to and including TapCardToPutItIntoDeck is marked done, so logins land
        // in the lobby without tutorial prompts.
        for (int tutorial = 0; tutorial <= (int)TutorialManager.TutorialSequence.TutorialIndex.TapCardToPutItIntoDeck; tutorial++)
            GameUtils.SetTutorialCompleted(ServerRequest.account, tutorial);
    }

    /// <summary>Runs frames until the condition holds; the Photon stand-in is served by the game's own thread in real time.</summary>
    static void Until(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            // A 20-second wall-clock limit turns a hang into a failed assertion with the message
            // "timed out".
            Assert.True(watch.Elapsed.TotalSeconds < 20, "timed out");
            // Each round advances the game by 0.1 s and then sleeps 10 ms, so the server's answers
            // can arrive between frames.
            Run(0.1f);
            Thread.Sleep(10);
        }
    }

    static void Login()
    {
        SceneManager.LoadScene("ConnectionScene");
        // Reaching the lobby scene is the sign that connection and authorization finished; later
        // tests rely on that.
        Until(() => SceneManager.GetActiveScene().name == LobbyLogic.SCENE_NAME);
    }

    [Fact]
    public void LoginAndAuthorizationOpenTheLobby()
    {
        Login();
        Assert.True(ServerRequest.IsAuthorized());
        Assert.False(ServerRequest.isOfflinePlay);
    }

    [Fact]
    public void OnAFirstStartTheTutorialBattlesVictoryLeadsToTheLobby()
    {
        PlayerPrefs.DeleteKey("Skulls_tutorial");
        SceneManager.LoadScene("ConnectionScene");
        Until(() => SingletonOneScene<GameLogic>.IsExists() && GameLogic.Instance().GetCurrentUnit() != null);
        // the tutorial battle is played locally: its cultist dies (a shortcut to its end) and the turn passed wins it
        BattleHudTests.Server().GetLevel().units.Find(u => u.team != 0).Kill(null);
        GameLogic.Instance().PassTurn();
        Until(() =>
        {
            // The continue button is clicked on every poll while it exists, so the victory screens
            // are passed in turn until the lobby loads and the account is authorized.
            if (GameObject.Find("ContinueButton") != null)
            {
                UICamera.Click(GameObject.Find("ContinueButton"));
            }
            return SceneManager.GetActiveScene().name == LobbyLogic.SCENE_NAME && ServerRequest.IsAuthorized();
        });
        Assert.True(ConnectionLogic.IsTutorialPassed());
    }

    [Fact]
    public void NoServerAtTheAddressShowsTheErrorAndTheRetryConnects()
    {
        // No server is registered under this address, so connecting fails and the scene shows its
        // retry button.
        ConnectionLogic.serverConnectionAdress = "nowhere";
        SceneManager.LoadScene("ConnectionScene");
        Until(() => GameObject.Find("RetryButton") != null);
        Assert.Equal(LocalizationUtils.LocalizeText("label_connection_error"), GameObject.Find("Status").GetComponent<UILabel>().text);

        // Registering the server under the same address lets the retry reach it without changing
        // any scene setting.
        ExitGames.Client.Photon.PhotonPeer.RegisterServer("nowhere", Online.server);
        UICamera.Click(GameObject.Find("RetryButton"));
        Until(() => SceneManager.GetActiveScene().name == LobbyLogic.SCENE_NAME);
    }

    [Fact]
    public void DailyRewardIsDrawnGrantedAndShownOnTheWheel()
    {
        ServerRequest.account.daysInGame = 1;
        int credits = ServerRequest.account.cash[0];
        SceneManager.LoadScene("ConnectionScene");
        // The wait ends only when credits grew by exactly day 1's reward: from 500 with a reward
        // of 100, at 600.
        Until(() => ServerRequest.account.cash[0] == credits + DailyRewardsDB.Get(1).credits);

        Assert.Equal("DailyRewardScene", SceneManager.GetActiveScene().name);
        Until(() => GameObject.Find("OkButton") != null);   // the wheel settles on day 1's only reward
    }

    [Fact]
    public void PvpSearchFindsNoOneAndPlayWithBotStartsTheBattle()
    {
        Login();
        bool searching = false, aborted = false;
        // The true argument and the callback on the first answer mark a PvP search in progress.
        // Aborting it with true leads to a game against the bot.
        ServerRequest.StartGame(-1, 0, new AccountData.PlayerUnits[0], ServerRequest.account.selectedArmor, true, r => searching = true);
        Until(() => searching);
        ServerRequest.AbortMatchMaking(true, r => aborted = ((AbortMatchMakingResponse)r).isAborted);

        // missionData is read with ?. because it stays unset until the battle's mission is known.
        Until(() => aborted && SceneManager.GetActiveScene().name == ServerRequest.missionData?.sceneName);
        Assert.True(ServerRequest.isPvp);
        Assert.Equal("Bot", ServerRequest.opponentData.name);
    }

    /// <summary>A PvP search answered by play-with-bot, on to the battle.</summary>
    static GameUI PlayWithBot()
    {
        Login();
        bool searching = false;
        ServerRequest.StartGame(-1, 0, new AccountData.PlayerUnits[0], ServerRequest.account.selectedArmor, true, r => searching = true);
        Until(() => searching);
        ServerRequest.AbortMatchMaking(true, null);
        Until(() => SingletonOneScene<GameLogic>.IsExists());
        return GameLogic.Instance().gameUi;
    }

    [Fact]
    public void APvpTurnWhoseTimeRunsOutEndsAndThePlayersNextTurnIsAfk()
    {
        GameUI ui = PlayWithBot();
        // The turn gets 5000 and the AFK turn 1000. The later rotate check shows that 1000 leaves
        // too little time to set a facing.
        GameParameters.pvpTurnTime = 5000;
        GameParameters.pvpAfkTurnTime = 1000;
        // The timer panel must be shown too, so the wait ends only once the hero's timed turn is
        // really running.
        Func<bool> heroTurn = () => GameLogic.Instance().GetCurrentUnit() != null && GameLogic.Instance().GetCurrentUnit().IsMainHero() && ui.timerPanel.activeSelf;
        Until(heroTurn);
        Assert.True(ui.IsUnitAbleToRotate());   // more than a second left
        int turn = ServerRequest.unitTurnIndex;
        // a move whose facing is left untapped goes out facing where it walked when the time runs out
        Unit hero = GameLogic.Instance().GetCurrentUnit();
        GameLogic.Instance().UseCard(hero.GetHand().FindIndex(c => c.CanBeUsedAsMove()), true);
        Cell to = hero.GetCell().GetAllNeighbours().First(c => !c.isBusy);
        // The first tap picks the free neighbour and the second confirms it, which leaves the move
        // waiting in SelectDirection.
        BattleHudTests.Tap(to);
        BattleHudTests.Tap(to);
        Until(() => ((MoveLogic)GameLogic.Instance().GetLogicProcessor().GetLogic()).GetCurrentState() == MoveLogic.State.SelectDirection);

        // A higher turn index with the hero acting again shows that the clock ended the turn and
        // the bot's turn passed.
        Until(() => ServerRequest.unitTurnIndex > turn && heroTurn());
        Assert.False(ui.IsUnitAbleToRotate());  // the AFK time only
        // The move the server received ends on the tapped cell, facing the direction the hero has
        // locally.
        Assert.Equal((to.data, Utils.GetDirection(hero)), (hero.GetServerUnit().GetCell(), hero.GetServerUnit().direction));
    }

    [Fact]
    public void AnAbortedPvpGameIsWonByTheOtherSideAndMovesThePlayersRating()
    {
        ServerRequest.account.pvpRating = 1500;
        GameUI ui = PlayWithBot();
        // Both sides sit at 1500, so the loss delta is computed for equal ratings, and the same
        // delta must appear in both the account and the battle reward.
        int change = ELORating.CalculateRatingDelta(1500, false, 1500);   // the bot plays at the player's rating
        ui.OnAbortConfirmed();

        Until(() => ui.defeatDialog.activeSelf);
        Assert.False(GameLogic.Instance().IsPlayerWinner());
        Assert.Equal(1500 + change, ServerRequest.account.pvpRating);
        Assert.Equal(change, GameLogic.Instance().GetLevel().questEventManager.GetReward().ratingChange);
    }

    [Fact]
    public void TheSkullsArenaShowsItsSkullsAndItsStopEndsItWithTheReward()
    {
        Login();
        UICamera.Click(GameObject.Find("SkullsTab"));
        // The Play button is found as a child of the SkullsScreen, which the tab click opens.
        UICamera.Click(UnityEngine.Object.FindObjectOfType<SkullsScreen>().transform.Find("Play").gameObject);
        Until(() => SingletonOneScene<GameLogic>.IsExists() && GameLogic.Instance().GetCurrentUnit() != null && UnityEngine.Object.FindObjectOfType<UICamera>() != null);
        GameUI ui = GameLogic.Instance().gameUi;
        Assert.True(ui.skullsPanel.activeSelf);
        Assert.Equal("x 0", ui.skullsCounter.text);

        // The reward button stops the arena; stopping counts as a win and yields a reward.
        UICamera.Click(ui.rewardButton);
        Until(() => GameLogic.Instance().IsPlayerWinner());
        Assert.NotNull(GameLogic.Instance().GetLevel().questEventManager.GetReward());
    }

    [Fact]
    public void AShotInAnOnlineMissionComesBackAsItsActionAndTheBattleGoesOn()
    {
        Login();
        // A non-PvP start of mission 1 with no extra units.
        ServerRequest.StartGame(1, 0, new AccountData.PlayerUnits[0], ServerRequest.account.selectedArmor, false, null);
        Until(() => SingletonOneScene<GameLogic>.IsExists() && GameLogic.Instance().GetCurrentUnit() != null);
        GameLogic game = GameLogic.Instance();
        Unit hero = game.GetCurrentUnit();
        game.EquipCard(hero.GetHand().FindIndex(c => c.IsEquip()), 0, false);
        // Waiting for one action left and no running logic makes sure the equip has been applied
        // before the equipped item is used.
        Until(() => hero.GetActionsLeft() == 1 && game.GetLogicProcessor().GetLogic() == null);
        game.UseEquip(0);
        Run(0.1f);
        var select = ((UseCardLogic)game.GetLogicProcessor().GetLogic()).GetSelectLogic();
        // The first call picks target 0 and the second confirms it.
        select.UnitSelected(0);
        select.UnitSelected(0);
        Until(() => hero.GetActionsLeft() == 0 && game.GetLogicProcessor().GetLogic() == null);
        // The scene is unchanged, so the server's returned action did not end or reload the
        // battle.
        Assert.Equal(ServerRequest.missionData.sceneName, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheMenusRestartAtAnotherDifficultyStartsANewBattleOfTheMissionAtIt()
    {
        Login();
        ServerRequest.StartGame(1, 0, new AccountData.PlayerUnits[0], ServerRequest.account.selectedArmor, false, null);
        Until(() => SingletonOneScene<GameLogic>.IsExists() && GameLogic.Instance().GetCurrentUnit() != null && UnityEngine.Object.FindObjectOfType<UICamera>() != null);
        GameLogic game = GameLogic.Instance();
        foreach (string name in new[] { "MenuButton", "DifficultyTab", "HardButton", "RestartLevelButton" })
        {
            UICamera.Click(GameObject.Find(name));
            // Half a second per click lets each panel open before the next button is looked up by
            // name.
            Run(0.5f);
        }

        // A GameLogic different from the old one proves a new battle loaded, not just a reset of
        // the old one.
        Until(() => SingletonOneScene<GameLogic>.IsExists() && GameLogic.Instance() != game && GameLogic.Instance().GetCurrentUnit() != null);
        Assert.Equal(LevelData.Difficulty.Hard, GameLogic.Instance().GetLevel().GetDifficultyLevel());
        Assert.False(GameLogic.Instance().gameUi.defeatDialog.activeSelf);
    }

    [Fact]
    public void DroppedConnectionReplaysTheHeldRequestAndAKickReturnsToTheConnectionScene()
    {
        Login();
        // after a battle, whose GameLogic listens while it lasts, the connection scene's controller reconnects
        ServerRequest.StartGame(1, 0, new AccountData.PlayerUnits[0], ServerRequest.account.selectedArmor, false, null);
        Until(() => SingletonOneScene<GameLogic>.IsExists());
        // Leaving the battle for the lobby hands reconnection back to the connection scene's
        // controller.
        SceneManager.LoadScene(LobbyLogic.SCENE_NAME);
        Run(1);
        // the lobby's own requests are answered first, so that no late answer of theirs clears the request held over the drop
        bool settled = false;
        ServerRequest.UpdateDiscounts(r => settled = true);
        Until(() => settled);
        Online.server.DropConnections();
        bool answered = false;
        // This request is sent over the dropped connection; its answer shows it was held, then
        // replayed after the reconnect.
        ServerRequest.UpdateDiscounts(r => answered = true);
        Until(() => answered);
        Assert.True(ServerRequest.CanSendRequest());   // authorized again: a mission or a PvP search can start

        // A Disconnect event from the server kicks the client back to the connection scene, which
        // then logs in again on its own.
        Online.server.SendToAll(new AbstractEvent(EventId.Disconnect));
        Until(() => SceneManager.GetActiveScene().name == "ConnectionScene");
        Until(() => SceneManager.GetActiveScene().name == LobbyLogic.SCENE_NAME && ServerRequest.IsAuthorized());
    }

    [Fact]
    public void AServerMessageShowsInTheLobbysMessageBox()
    {
        Login();
        Online.server.SendToAll(new MessageFromServerEvent { messageType = MessageFromServerEvent.MessageType.SystemMessage, systemMessage = "Restart at noon" });
        Until(() => MessageBox.IsShowing());
        Assert.Equal("Restart at noon", GameObject.Find("MessageText").GetComponent<UILabel>().text);
    }

    public override void Dispose()
    {
        ServerRequest.Disconnect();
        // ServerRequest.Update is pumped directly while waiting, so the disconnect is processed
        // before the server stops.
        Until(() => { ServerRequest.Update(); return !ServerRequest.IsConnected(); });
        ServerRequest.isPvp = false;
        ServerRequest.account = null;
        ConnectionLogic.serverConnectionAdress = null;
        // The server is stopped last, after the client has let go, so no callback from this test
        // reaches the next one.
        Online.server.Stop();
        base.Dispose();
    }
}
