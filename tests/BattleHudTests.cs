/*
 * Plays the Chapter1_Mission1 battle through its HUD. Each test loads the registered scene and
 * advances game time. It then clicks objects found by name or path with UICamera.Click, taps cells
 * through simulated mouse input, or presses keys, and treats an object as shown when
 * GameObject.Find finds it. The helpers need a fixed order: EquipTheWeapon before AimTheWeapon,
 * whose Use leaves a UseCardLogic to read the targets from. Shortcuts to a win, a loss or a spawn
 * change units on the local server's battle, reached by reflection on ServerRequest, and then let
 * the client catch up by running time.
 */
using System.Linq;
using System.Reflection;
using SelroVan;
using SelroVan.GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A battle of Chapter1_Mission1 as the host builds its scene, played through GameUI's own buttons.</summary>
public class BattleHudTests : EngineTest
{
    /// <summary>
    /// Registers the host's scene set-ups (passing true) and queues the mission load. The two
    /// seconds of game time let the scene's set-up and start-up code run before
    /// GameLogic.Instance() is read.
    /// </summary>
    static GameLogic LoadBattle()
    {
        Scenes.Register(true);
        SceneManager.LoadScene("Chapter1_Mission1");
        Run(2f);
        return GameLogic.Instance();
    }

    /// <summary>
    /// Fails with the name when GameObject.Find finds nothing; otherwise clicks it and runs half a
    /// second so that what the click starts has time to happen before the next step.
    /// </summary>
    static void Click(string name)
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, name + " is not shown");
        UICamera.Click(go);
        Engine.Run(0.5f);
    }

    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>
    /// The HUD's hand slots are named by hand index, taken from the first card matching the
    /// predicate: a weapon at index 2 gives Card2. With no match, FindIndex gives -1, the name
    /// becomes Card-1, and the following Click fails on it.
    /// </summary>
    static string CardSlot(Unit unit, System.Predicate<SelroVan.GameData.CardData> match) { return "Card" + unit.GetHand().FindIndex(match); }

    /// <summary>The hand's weapon card into slot 0 by the HUD: its card, Equip, the slot.</summary>
    static void EquipTheWeapon(Unit hero)
    {
        // Follows the HUD's order: select the card, choose Equip, then the target slot. Each Click
        // already runs half a second, and the closing two seconds let the equip play out.
        Click(CardSlot(hero, c => c.IsEquip()));
        Click("EquipButton");
        Click("EquipSlot0");
        Run(2f);
    }

    /// <summary>The equipped weapon's card, Use; the one target it offers.</summary>
    static Unit AimTheWeapon(GameLogic game)
    {
        // Clicking the equipped slot selects its card, and Use starts the card's use. The cast
        // throws if the current logic is not a UseCardLogic, and Single throws unless exactly one
        // target is offered.
        Click("EquipSlot0");
        Click("UseButton");
        return ((UseCardLogic)game.GetLogicProcessor().GetLogic()).GetSelectLogic().GetTargets().Single();
    }

    [Fact]
    public void TheHudShowsTheHeroHandEquipmentAndEndTurn()
    {
        Unit hero = LoadBattle().GetCurrentUnit();
        // Slots Card0 to Card5 must be shown exactly below the hand size: with five cards, Card0
        // to Card4 are shown and Card5 is not.
        for (int i = 0; i < 6; i++) Assert.Equal(i < hero.GetHandSize(), Shown("Card" + i));
        Assert.Equal("2", GameObject.Find("ActionsLeft").GetComponent<UILabel>().text);
        Assert.Equal(Localization.Get("armor_type_0"), GameObject.Find("GameUI/CurrentUnit/Name").GetComponent<UILabel>().text);
        Assert.True(Shown("EquipSlot0") && Shown("EndTurnButton") && Shown("DropCardsButton"));

        hero.GetComponent<UnitHUD>().highlight = null;   // a unit with no highlight keeps its info panel
        Run(0.2f);
        Assert.Contains(Object.FindObjectOfType<GameUI>().unitsInfoPanels[0].GetUnitsUI(), ui => ui.GetOwner() == hero);
    }

    [Fact]
    public void AWeaponCardIsEquippedThenShotAtTheEnemyByItsTargetIcon()
    {
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        EquipTheWeapon(hero);
        Assert.NotNull(hero.GetCardFromEquipment(0));
        // Equipping spent one of the turn's two actions, so the label drops from 2 to 1.
        Assert.Equal("1", GameObject.Find("ActionsLeft").GetComponent<UILabel>().text);

        Unit target = AimTheWeapon(game);
        // The target icon is clicked twice in every shot of these tests; the three seconds after
        // let the shot and the server's answer play out.
        Click("Target0");
        Click("Target0");
        Run(3f);
        Assert.Equal(target.GetServerUnit().health, target.GetHealth().health); // hit or missed, as the server has it
        // Equip and the shot together used both actions, which the NoActionsLeft object then
        // shows.
        Assert.Equal(0, hero.GetActionsLeft());
        Assert.True(Shown("NoActionsLeft"));
    }

    [Fact]
    public void AnotherBoltWeaponReloadsTheEquippedOneOnceItHasShot()
    {
        // A fresh account gets six of card id 4 in its power-armor deck before the battle loads,
        // so the later search of the hand for a weapon card depends on this deck.
        ServerRequest.account = new SelroVan.GameData.AccountData();
        ServerRequest.account.GetDeck(SelroVan.GameData.AccountData.ArmorType.PowerArmor).cards.Add(new SelroVan.GameData.AccountData.DeckCard { cardId = 4, count = 6 });
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        EquipTheWeapon(hero);
        AimTheWeapon(game);
        Click("Target0");
        Click("Target0");
        Run(3f);
        // The capacity is read from the equipped card, not from the equipment, as the full value;
        // after one shot the equipment's count must be below it.
        int full = hero.GetCardFromEquipment(0).ammoCapacity;
        Assert.True(hero.GetEquipment()[0].ammoCapacity < full);

        // Both actions are spent, so End Turn passes without the YesButton confirmation. The loop
        // then runs up to 60 seconds of game time until the turn is the hero's again.
        Click("EndTurnButton");
        for (int i = 0; i < 60 && game.GetCurrentUnit() != hero; i++) Run(1f);
        Click(CardSlot(hero, c => c.IsWeapon()));
        Click("ReloadButton");
        Click("EquipSlot0");
        Run(2f);
        // Reload must bring the equipment back to the card's capacity, and the client's count must
        // agree with the server unit's.
        Assert.Equal(full, hero.GetEquipment()[0].ammoCapacity);
        Assert.Equal(hero.GetServerUnit().GetEquipment()[0].ammoCapacity, hero.GetEquipment()[0].ammoCapacity);
    }

    internal static void Tap(Cell cell)
    {
        // Points the mouse at the cell's screen position through the main camera, then clicks
        // button 0 and runs half a second.
        Input.mousePosition = Camera.main.WorldToScreenPoint(cell.transform.position);
        Input.ClickMouseButton(0);
        Engine.Run(0.5f);
    }

    [Fact]
    public void TheMoveCardTakesTheHeroToTheTappedCellFacingTheNextTap()
    {
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        Click(CardSlot(hero, c => c.CanBeUsedAsMove()));
        Click("MoveButton");
        Assert.True(Shown("CurrentCard"));
        // The destination is the first free neighbouring cell; First throws if none is free.
        Cell to = hero.GetCell().GetAllNeighbours().First(c => !c.isBusy);
        // The cell is tapped twice before the move goes ahead. The tap after the move, on another
        // neighbour of the destination, sets the facing; hero.GetCell() is read only when that
        // line runs.
        Tap(to);
        Tap(to);
        Run(2f);
        Tap(to.GetAllNeighbours().First(c => c != hero.GetCell()));
        Run(2f);
        // The move costs one of the two actions, and the CurrentCard panel closes once it is done.
        Assert.Same(to, hero.GetCell());
        Assert.Equal("1", GameObject.Find("ActionsLeft").GetComponent<UILabel>().text);
        Assert.False(Shown("CurrentCard"));
    }

    [Fact]
    public void EndTurnAsksWhileActionsAreLeftThenTheAIPlaysAndTheHeroComesBack()
    {
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        EquipTheWeapon(hero);   // the effort it costs lets the cultist coming at the hero (effort 2) play before him
        Click("EndTurnButton");
        // With actions still left, End Turn asks for confirmation first.
        Assert.True(Shown("EndTurnConfirm"));
        Click("YesButton");
        // Polls every 0.1 s, for up to three seconds, for the enemy-turn banner; it is
        // instantiated, so its name carries the (Clone) suffix the cloner gives.
        for (int i = 0; i < 30 && !Shown("EnemyTurn(Clone)"); i++) Run(0.1f);
        Assert.True(Shown("EnemyTurn(Clone)"));
        Assert.False(Shown("UnitControls"));
        Assert.True(game.GetCurrentUnit().IsControllerByAi());
        // Up to 60 one-second steps for the AI units to play and the turn to come back to the
        // hero.
        for (int i = 0; i < 60 && game.GetCurrentUnit() != hero; i++) Run(1f);
        Assert.Same(hero, game.GetCurrentUnit());
        Assert.True(Shown("EndTurnButton"));
    }

    [Fact]
    public void TwoChosenCardsAreDroppedForNewOnesAtTheCostOfAnAction()
    {
        Unit hero = LoadBattle().GetCurrentUnit();
        // kept is the hand without its first two cards. After Card0 and Card1 are dropped, those
        // cards stay in order at the front and two new ones follow: a hand of six keeps four and
        // has six again.
        var kept = hero.GetHand().Skip(2).ToList();
        Click("DropCardsButton");
        Assert.True(Shown("DropCardsHint"));
        Click("Card0");
        Click("Card1");
        // The hint goes away once the second card is chosen.
        Assert.False(Shown("DropCardsHint"));
        Click("DropCardsConfirm");
        Run(2f);
        Assert.Equal(kept, hero.GetHand().Take(kept.Count));
        Assert.Equal(kept.Count + 2, hero.GetHandSize());
        // The drop cost one of the two actions.
        Assert.Equal("1", GameObject.Find("ActionsLeft").GetComponent<UILabel>().text);
    }

    [Fact]
    public void AfterADropThatTookTheLastActionEndTurnPassesTheTurn()
    {
        GameLogic game = LoadBattle();
        // Two drops spend both actions. Card0 and Card1 are picked again each time from the
        // refilled hand.
        for (int drop = 0; drop < 2; drop++)
        {
            Click("DropCardsButton");
            Click("Card0");
            Click("Card1");
            Click("DropCardsConfirm");
            Run(2f);
        }
        Assert.Equal(0, game.GetCurrentUnit().GetActionsLeft());
        // With no action left, End Turn asks nothing, and an AI unit has the turn within the half
        // second the click runs.
        Click("EndTurnButton");
        Assert.True(game.GetCurrentUnit().IsControllerByAi());
    }

    [Fact]
    public void TheMenuAbortsTheMissionBackToTheLobby()
    {
        // Set before the load, so the battle starts as one played from the lobby, which the abort
        // must lead back to.
        ServerRequest.isPlayingFromLobby = true;
        LoadBattle();
        Click("MenuButton");
        Assert.True(Shown("Menu") && Shown("RestartTab") && Shown("DifficultyTab"));
        Click("ResumeButton");
        Assert.False(Shown("Menu"));
        Click("MenuButton");
        Click("AbortTab");
        Click("AbortConfirm");
        Run(3f);
        // After the abort the lobby's logic exists and no GameLogic is left.
        Assert.NotNull(Object.FindObjectOfType<LobbyLogic>());
        Assert.Null(Object.FindObjectOfType<GameLogic>());
    }

    /// <summary>The local server's copy of the battle (a shortcut to a battle's end).</summary>
    internal static ServerGameLogic Server()
    {
        // Reads the private static _serverGameLogic of ServerRequest. If that field is renamed or
        // made an instance field, GetField returns null and this line throws a
        // NullReferenceException.
        return (ServerGameLogic)typeof(ServerRequest).GetField("_serverGameLogic", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    /// <summary>
    /// Equips the weapon and shoots the one enemy in its line, every other enemy being dead already on the server;
    /// with full rage (its tap challenge left alone) the shot cannot miss.
    /// </summary>
    static void ShootTheLastEnemy(GameLogic game)
    {
        Unit hero = game.GetCurrentUnit();
        // Rage is raised on both the client's server unit and the local server's own unit, since
        // the shot draws on both.
        hero.GetServerUnit().AddRage(100);
        Server().GetLevel().FindUnit(hero.id).AddRage(100);
        EquipTheWeapon(hero);
        Unit target = AimTheWeapon(game);
        // On the server, every other enemy is killed and the target is left at 1 health, so the
        // one hit ends the battle.
        foreach (ServerUnit u in Server().GetLevel().units.Where(u => u.team != hero.team))
            if (u.id == target.id) u.health = 1; else u.Kill(null);
        Click("Target0");
        Click("Target0");
        // Polls for up to ten seconds of game time (100 steps of 0.1 s) until the player has won.
        for (int i = 0; i < 100 && !game.IsPlayerWinner(); i++) Run(0.1f);
    }

    [Fact]
    public void KillingTheLastEnemyWinsShowsTheVictoryScreenThenGoesBackToTheLobby()
    {
        ServerRequest.isPlayingFromLobby = true;
        GameLogic game = LoadBattle();
        // the exit's reward as the server drew it, which the victory screen counts up once the exit is reached
        Assert.NotEmpty(game.GetLevel().questEventManager.GetPrecalculatedChallengeRewarsdForUserAndChallenge(ServerRequest.account.id, 38));
        ShootTheLastEnemy(game);
        Assert.True(game.IsPlayerWinner());
        Assert.True(Shown("Victory"));
        Assert.False(Shown("UnitControls"));
        Run(3f);
        Assert.True(Shown("VictoryScreen"));
        Assert.True(Shown("Challenge(Clone)"));
        // Presses Continue as long as it is shown, at most three times, through the screens after
        // the victory.
        for (int i = 0; i < 3 && Shown("ContinueButton"); i++) Click("ContinueButton");
        Run(3f);
        Assert.NotNull(Object.FindObjectOfType<LobbyLogic>());
        Assert.Contains(1, ServerRequest.account.completedMissions);   // the next mission is open
    }

    /// <summary>The hero dies on the local server (a shortcut to a lost battle).</summary>
    static void KillTheHero(Unit hero)
    {
        // Kills on the server and runs its death processing; the three seconds let the defeat
        // reach the client.
        Server().GetLevel().FindUnit(hero.id).Kill(null);
        Server().ProcessDeaths(null);
        Run(3f);
    }

    [Fact]
    public void TheSecondKillBringsTheSpawnersCultistIntoTheSceneAndItTakesItsTurn()
    {
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        // ToList snapshots the matching enemies, so the kills do not change the sequence being
        // walked. Deaths are processed after each kill, and the second one brings the spawn.
        foreach (Unit cultist in game.GetUnits().Where(u => u.IsEnemy() && u.dataId == 23).ToList())
        {
            Server().GetLevel().FindUnit(cultist.id).Kill(null);
            Server().ProcessDeaths(null);
        }
        // The spawned unit is taken as the last in the server's unit list, read before the turn
        // ends.
        int spawned = Server().GetLevel().units.Last().id;
        Click("EndTurnButton");   // the deaths and the spawn reach the client with the turn's end
        Click("YesButton");
        for (int i = 0; i < 60 && game.GetCurrentUnit() != hero; i++) Run(1f);
        Assert.Same(hero, game.GetCurrentUnit());   // the spawned cultist's turn went by
        Unit reinforcement = game.FindUnit(spawned);
        Assert.True(reinforcement.IsEnemy() && !reinforcement.IsDead());
        CellData cell = Server().GetLevel().FindUnit(spawned).GetCell();   // where its moves took it
        // Compared by grid indices, because the client's cell and the server's CellData are
        // different objects.
        Assert.Equal((cell.i, cell.j), (reinforcement.GetCell().i, reinforcement.GetCell().j));
    }

    [Fact]
    public void TheHerosDeathLosesAndTheDefeatDialogRestartsTheMission()
    {
        GameLogic game = LoadBattle();
        KillTheHero(game.GetCurrentUnit());
        Assert.True(Shown("Defeat") && Shown("ReviveButton"));
        Assert.False(Shown("UnitControls"));
        Click("RestartButton");
        Run(3f);
        // Restart builds a new GameLogic, whose current unit starts with two actions again.
        Assert.NotSame(game, GameLogic.Instance());
        Assert.Equal(2, GameLogic.Instance().GetCurrentUnit().GetActionsLeft());
        Assert.True(Shown("EndTurnButton"));
    }

    [Fact]
    public void ARevivesRuneBringsTheDeadHeroBackToTheBattle()
    {
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        // The rune count is taken from the account's cash before the death; using one must leave
        // one fewer.
        int runes = OperationsCalculator.GetReviveRunes(ServerRequest.account.cash);
        KillTheHero(hero);
        Click("ReviveButton");
        Click("UseRuneButton");
        Run(3f);
        Assert.False(Shown("Defeat"));
        Assert.False(hero.IsDead());
        Assert.True(Shown("EndTurnButton") && Shown("MenuButton"));
        Assert.Equal(runes - 1, OperationsCalculator.GetReviveRunes(ServerRequest.account.cash));
        // back in the squad panel and the turn queue (which Tab goes through), his stats shown
        Assert.All(game.gameUi.unitsInfoPanels, panel => Assert.Contains(panel.GetUnitsUI(), entry => entry.GetOwner() == hero));
        Assert.True(hero.GetHUD().GetStatsInstance().gameObject.activeSelf);
    }

    [Fact]
    public void HasteAIDoublesTheGameSpeedWhileTheAIPlays()
    {
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        Click("HasteAIButton");
        // The On child under the button shows that the toggle is pressed.
        Assert.True(Shown("GameUI/ControlPanel/HasteAIButton/On"));
        EquipTheWeapon(hero);
        Click("EndTurnButton");
        Click("YesButton");
        Assert.True(game.GetCurrentUnit().IsControllerByAi());
        Run(0.5f);
        for (int i = 0; i < 10 && Time.timeScale < 1.99f && game.GetCurrentUnit().IsControllerByAi(); i++) Run(0.1f);   // each AI unit's turn ramps it up again
        // With precision 1, xUnit rounds both values to one decimal place, so 1.99 and 2 compare
        // equal.
        Assert.Equal(2f, Time.timeScale, 1);
        for (int i = 0; i < 60 && game.GetCurrentUnit() != hero; i++) Run(1f);
        // One more second after the hero's turn is back lets the speed return to 1.
        Run(1f);
        Assert.Equal(1f, Time.timeScale, 1);
    }

    [Fact]
    public void TheObjectivesButtonListsTheMissionsChallenges()
    {
        LoadBattle();
        Click("ObjectivesButton");
        Assert.True(Shown("Objectives"));
        Assert.True(Shown("GameUI/Objectives/Objective0"));
        Click("GameUI/Objectives/CloseButton");
        Assert.False(Shown("Objectives"));
    }

    [Fact]
    public void AQuestsMessageShowsInTheHeroDialogUntilTappedAway()
    {
        GameLogic game = LoadBattle();
        // The event is sent straight into the client's level, and the dialog must show its key's
        // localized text until it is clicked.
        game.GetLevel().SendGameEvent(new SelroVan.GameEvents.GameMessageEvent(1, "tutorial_welcome_0"));
        Run(1f);
        Assert.True(Shown("HeroDialog"));
        Assert.Equal(Localization.Get("tutorial_welcome_0"), GameObject.Find("GameUI/GameMessages/HeroDialog/Text").GetComponent<UILabel>().text);
        Click("HeroDialog");
        Assert.False(Shown("HeroDialog"));
    }

    [Fact]
    public void WithFullRageTheShotStartsTheTapChallengeBeforeItIsFired()
    {
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        hero.GetServerUnit().AddRage(100);
        Server().GetLevel().FindUnit(hero.id).AddRage(100);
        EquipTheWeapon(hero);
        AimTheWeapon(game);
        Click("Target0");
        Click("Target0");
        Run(1f);
        // The shot opens the tap challenge instead of firing at once. The twenty clicks are sent
        // with no time run between them, and the five seconds after let the challenge close and
        // the shot go.
        Assert.True(Shown("TapButton"));
        for (int i = 0; i < 20; i++) UICamera.Click(GameObject.Find("TapButton"));
        Run(5f);
        Assert.False(Shown("TapChallenge"));
        Assert.Equal(0, hero.GetActionsLeft());
        Assert.Equal(0, (int)hero.GetServerUnit().GetRagePercent());   // the rage attack spent the rage
        Assert.Equal(0, (int)Server().GetLevel().FindUnit(hero.id).GetRagePercent());
    }

    [Fact]
    public void AnotherDifficultyInTheMenuAsksToRestartTheMission()
    {
        GameLogic game = LoadBattle();
        Click("MenuButton");
        Click("DifficultyTab");
        // Easy is the starting difficulty, marked by the On child under its button.
        Assert.True(Shown("GameUI/Menu/DifficultyScreen/Levels/EasyButton/On"));
        Click("HardButton");
        Assert.True(Shown("RestartDialog"));
        Click("RestartLevelButton");
        Run(3f);
        Assert.NotSame(game, GameLogic.Instance());
        Assert.Equal(LevelData.Difficulty.Hard, GameLogic.Instance().GetLevel().GetDifficultyLevel());
        // Both the client's level and the local server take the new difficulty after the restart;
        // the server holds it as an int.
        Assert.Equal((int)LevelData.Difficulty.Hard, Server().difficulty);
    }

    [Fact]
    public void TheCameraFollowsTheTurnAndItsKeysGoToTheNextUnitAndBack()
    {
        GameLogic game = LoadBattle();
        // The camera pivot starts within 0.01 of the current unit's position.
        Transform pivot = game.GetCameraMovement().rootTransform;
        Vector3 hero = game.GetCurrentUnit().GetTransform().position;
        Assert.True(Vector3.Distance(hero, pivot.position) < 0.01f);
        Input.PressKey(KeyCode.Tab); // the first of the queue (the hero), then the next one
        Run(1f);
        Input.PressKey(KeyCode.Tab);
        Run(1f);
        Assert.Contains(game.GetUnits(), u => u.IsEnemy() && Vector3.Distance(u.GetTransform().position, pivot.position) < 0.01f);
        // Home brings the pivot back to the hero's position.
        Input.PressKey(KeyCode.Home);
        Run(1f);
        Assert.True(Vector3.Distance(hero, pivot.position) < 0.01f);
    }

    [Fact]
    public void AnEquippedWeaponFiresOverwatchAtAnEnemyMovingInItsLineOnTheAIsTurn()
    {
        GameLogic game = LoadBattle();
        Unit hero = game.GetCurrentUnit();
        EquipTheWeapon(hero);
        // Ammo is read after equipping. The loop records whether the Overwatch banner appeared at
        // any step, since it may be gone by the time the hero's turn is back. The overwatch shot
        // must cost exactly one round.
        int ammo = hero.GetEquipment()[0].ammoCapacity;
        Click("EndTurnButton");
        Click("YesButton");
        bool overwatch = false;
        for (int i = 0; i < 300 && game.GetCurrentUnit() != hero; i++) { Run(0.1f); overwatch |= Shown("Overwatch(Clone)"); }
        Assert.True(overwatch);
        Assert.Equal(ammo - 1, hero.GetEquipment()[0].ammoCapacity);
    }

    [Fact]
    public void QuittingFromTheMenuSavesTheBattleAndTheNextLoadGoesOnFromIt()
    {
        Unit hero = LoadBattle().GetCurrentUnit();
        EquipTheWeapon(hero);
        int card = hero.GetCardFromEquipment(0).id;
        Click("MenuButton");
        Click("QuitTab");
        Click("QuitConfirm");
        // Once the quit request is checked it is cancelled, and the mission is loaded again
        // directly by scene name.
        Assert.True(Application.quitRequested);
        Application.CancelQuit();

        SceneManager.LoadScene("Chapter1_Mission1");
        Run(2f);
        GameLogic game = GameLogic.Instance();
        // The reloaded battle must come from the save made at quit, with the same equipped card
        // and its slot icon shown.
        Assert.True(game.IsGameFromSave());
        Assert.Equal(card, game.GetUnits().Single(u => u.IsMainHero()).GetCardFromEquipment(0).id);
        Assert.True(Shown("GameUI/UnitControls/EquipSlot0/BigSlot0/Icon"));
        Assert.Equal("1", GameObject.Find("ActionsLeft").GetComponent<UILabel>().text);   // the turn goes on as saved
    }
}
