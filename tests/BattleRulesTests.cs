using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelroVan;
using SelroVan.AI;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.GameOperations;
using SelroVan.Operations;
using SelroVan.QuestEvents;
using UnityEngine;
using Xunit;

/// <summary>Battles on the shipped levels, played as ServerRequest's offline path plays them: each request
/// runs on the ServerGameLogic, the events go to the users.</summary>
public class BattleRulesTests : EngineTest
{
    class Player : AbstractUser
    {
        public readonly List<AbstractEvent> events = new List<AbstractEvent>();
        public AccountData account;
        public override AccountData GetAccountData() { return account; }
        public override void SendServerEvent(AbstractEvent e) { events.Add(e); }
        public override bool IsAi() { return account == null; }
        public T Last<T>() where T : AbstractEvent { return events.OfType<T>().LastOrDefault(); }
    }

    Player human, enemy;
    ServerGameLogic logic;
    LevelData level;

    ServerGameLogic Battle(string scene, int missionId, Stream saved = null, AccountData account = null, bool pvp = false)
    {
        GameDataManager.CheckDataIsLoaded();
        logic = new ServerGameLogic(MissionsDB.Get(missionId), pvp);
        logic.RegisterUser(human = new Player { account = account ?? new AccountData() }, true);
        logic.RegisterUser(enemy = new Player(), false);
        logic.EndRegistration();
        logic.Init(File("Export/" + scene), File("Export/" + scene + "_events"), 0, saved);
        level = logic.GetLevel();
        Run(new ClientReadyRequest());
        logic.Start();
        return logic;
    }

    static Stream File(string path) { return new MemoryStream(Resources.Load<TextAsset>(path).bytes); }
    AbstractResponse Run(AbstractGameOperation op) { return op.Execute(logic); }
    ServerUnit Unit(int i, int j) { return level.FindUnit(level.map.GetCellData(i, j)); }

    AbstractResponse Use(ServerUnit u, int index, byte action, int i = -1, int j = -1, int dir = -1, int slot = 0)
    {
        var card = u.GetCard(index);
        return Run(new UseCardRequest { unitId = u.id, cardIndex = index, cardId = card != null ? card.id : 0, action = action, targetCellI = i, targetCellJ = j, moveDirection = dir, equipSlot = slot, qtePercent = 0 });
    }

    [Fact]
    public void TutorialTurnMoveWithFacingEquipAndRefusals()
    {
        Battle("Tutorial", 100);
        Assert.Equal(0, human.Last<GameReadyEvent>().team);
        Assert.Equal(1, enemy.Last<GameReadyEvent>().team);
        Assert.Equal(2, human.events.OfType<SpawnedUnitEvent>().Count());
        var hero = Unit(0, 0);
        var cultist = Unit(0, 4);
        Assert.Equal(hero.id, human.Last<UnitTurnEvent>().unitId);
        Assert.Equal(new[] { 7, 1 }, hero.GetCardsIdsFromHand());

        Assert.IsNotType<UseCardResponse>(Use(hero, 0, 1, 0, 4));           // onto the cultist's cell
        Assert.IsType<UseCardResponse>(Use(hero, 0, 1, 0, 2, (int)ServerUnit.Direction.Right));
        Assert.Same(hero, Unit(0, 2));
        Assert.Equal(ServerUnit.Direction.Right, hero.direction);
        Use(hero, 0, 3, slot: 0);                                          // equip the bolt pistol
        Assert.Equal(6, hero.GetEquipment()[0].ammoCapacity);
        Assert.Equal(0, hero.GetActionsCount());
        Assert.IsNotType<UseCardResponse>(Use(hero, 6, 2, 0, 4));          // no action points left
        Assert.Equal(cultist.maxHealth, cultist.health);

        Run(new EndTurnRequest());                       // the cultist starts with effort 4: the hero's 3 goes first
        Assert.Equal(hero.id, human.Last<UnitTurnEvent>().unitId);
        Assert.Equal(1, cultist.GetEffort());
    }

    [Fact]
    public void TheHeroPlaysTheAccountsDeckWithItsUpgrades()
    {
        var account = new AccountData();
        account.GetDeck(AccountData.ArmorType.PowerArmor).cards.Add(new AccountData.DeckCard { cardId = 8, count = 3 });
        account.upgrades.Add(1);                         // two stimulants more
        account.upgrades.Add(4);                         // buff 2 (the next slot)
        account.upgrades.Add(5);                         // a terminator upgrade: not for power armour
        Battle("Tutorial", 1, account: account);    // as a campaign mission: the tutorial mission plays its level's deck
        var hero = Unit(0, 0);
        var cards = hero.GetHand().Concat(hero.GetDeck()).Select(c => c.id).OrderBy(id => id);
        Assert.Equal(new[] { 8, 8, 8, 10, 10 }, cards);
        Assert.Single(hero.GetBuffs());

        // resumed from its save, the hero keeps the buff: his next move card draws two cards
        Battle("Tutorial", 1, new MemoryStream(GameUtils.CreateSaveGame(logic)), account);
        hero = Unit(0, 0);
        int hand = hero.GetHand().Count;
        Assert.IsType<UseCardResponse>(Use(hero, hero.GetHand().FindIndex(c => c.id == 8), 1, 0, 1, (int)ServerUnit.Direction.Up));
        Assert.Equal(hand + 1, hero.GetHand().Count);
    }

    [Fact]
    public void CardsOfEachActionTypeEquipReloadAndDroppingTwoCards()
    {
        Battle("Tutorial", 100);
        var hero = Unit(0, 0);
        var cultist = Unit(0, 4);
        hero.AddActionPoints(10);
        hero.health -= 6;
        hero.GetHand().Clear();
        hero.AddCards(new[] { 25, 10, 11, 23, 17, 19 });
        hero.SetCell(level.map.GetCellData(0, 3));

        Use(hero, 0, 3, slot: 1);                        // storm shield into slot 1, then raised
        Use(hero, 7, 2, 0, 3);
        Assert.Equal(2, hero.defencePoints);
        Use(hero, 0, 2, 0, 3);                           // stimulant heals 4
        Assert.Equal(hero.maxHealth - 2, hero.health);
        int effort = hero.GetEffort();
        Use(hero, 0, 2, 0, 3);                           // combat focus
        Assert.Equal(effort - 2, hero.GetEffort());
        Use(hero, 0, 2, 0, 3);                           // battle fury
        Assert.Equal(20, (int)hero.GetRagePercent());
        Use(hero, 0, 2, 0, 4);                           // serrated strike: a bleeding status on the cultist
        Assert.Single(cultist.GetStatuses());

        Assert.IsNotType<UseCardResponse>(Use(hero, 0, 2, 0, 4));   // frag grenade: the cultist is too close
        Assert.IsType<UseCardResponse>(Use(hero, 0, 2, 2, 4));
        var grenade = level.units.Single(u => u.IsGrenade());
        Assert.Same(hero, grenade.owner);
        Assert.Equal(20, grenade.deathCard.id);

        hero.AddCards(new[] { 1, 1 });                   // bolt pistols: one equipped and fired, one to reload
        Use(hero, 0, 3, slot: 0);
        Use(hero, 6, 2, 0, 4);
        Assert.Equal(cultist.maxHealth - 3, cultist.health);
        hero.GetEquipment()[0].ammoCapacity = 0;
        Assert.IsNotType<UseCardResponse>(Use(hero, 6, 2, 0, 4));   // out of ammo
        Use(hero, 0, 4, slot: 0);
        Assert.Equal(6, hero.GetEquipment()[0].ammoCapacity);

        hero.AddCards(new[] { 14, 3, 7 });
        Use(hero, 0, 2, 0, 3);                           // auspex scan draws two
        Assert.Equal(4, hero.GetHand().Count);
        var deck = hero.GetDeck().Take(2).Select(c => c.id).ToArray();
        Run(new DropCardsRequest { cardsToDrop = new[] { 0, 1 } });
        Assert.Equal(deck, human.Last<CardsDroppedEvent>().cardsDrawed);
        Assert.Equal(4, hero.GetHand().Count);

        Run(new EndTurnRequest());                       // the cultist's turn starts with a bleed
        Assert.Same(cultist, logic.GetCurrentUnit());
        Assert.Equal(cultist.maxHealth - 4, cultist.health);
        Assert.Equal(1, cultist.GetStatuses().Single().duration);
    }

    [Fact]
    public void ReachingTheExitCompletesTheChallengeAndKillingAllWinsWithTheReward()
    {
        Battle("Chapter1_Mission1", 1);
        var hero = Unit(0, 0);
        hero.GetHand().Clear();
        hero.AddCards(new[] { 8, 7 });
        Use(hero, 0, 1, 5, 0);
        Use(hero, 0, 1, 6, 0);
        var challenge = level.questEventManager.GetEvents()[1];   // after the victory quest, shown first
        Assert.True(challenge.IsComplete());
        Assert.False(logic.IsGameEnded());

        var enemies = level.units.Where(u => u.team == 1).ToList();
        enemies[0].Kill(hero);
        enemies[1].Kill(hero);
        logic.ProcessDeaths(hero);                       // two kills bring reinforcements from the spawner
        var reinforcement = Unit(6, 3);
        Assert.Equal(1, reinforcement.team);
        enemies[2].Kill(hero);
        logic.ProcessDeaths(hero);
        Assert.False(logic.IsGameEnded());
        reinforcement.Kill(hero);
        logic.ProcessDeaths(hero);
        var spawn = human.Last<GameEndedEvent>().triggeredEvents.OfType<SpawnEvent>().Single();
        Assert.Equal(reinforcement.id, spawn.unitId);
        var reward = human.Last<MissionCompletedEvent>().reward;
        Assert.Equal(new[] { 38 }, reward.completedChallenges);
        Assert.Equal(new[] { 38 }, human.account.completedChallenges);   // not paid again on a replay
        Assert.Equal(100, reward.cash.Sum() - 20);
        Assert.Equal(reward.cash, human.account.cash);
        Assert.Equal(0, human.Last<GameEndedEvent>().winnerTeamId);
        Assert.Null(enemy.Last<MissionCompletedEvent>());
    }

    [Fact]
    public void APvpWinPaysTheWinnersPvpGroupReward()
    {
        var account = new AccountData { pvpRating = 1400 };
        Battle("Chapter1_Mission1", 1, account: account, pvp: true);
        for (int n = 0; n < 5 && !logic.IsGameEnded(); n++)
        {
            foreach (var u in level.units.Where(u => u.team == 1 && !u.IsDead()).ToList())
                u.Kill(null);
            logic.ProcessDeaths(null);
        }
        var reward = human.Last<MissionCompletedEvent>().reward;
        Assert.Equal(new[] { 0, AccountData.GetPvpGroup(1400).victoryCreditsReward, 0, 0, 0 }, reward.cash);
        Assert.Equal(reward.cash, account.cash);
        Assert.Equal(1400 + reward.ratingChange, account.pvpRating);
    }

    [Fact]
    public void AnAreaInitedAgainForAnotherCellHoldsOnlyItsNewCells()
    {
        var area = SelroVan.Areas.AreaFactory.Create(CardData.AreaType.RangedLine);   // reused so by the AI
        area.Init(0, 0, ServerUnit.Direction.Up, 1, 2);
        area.Init(4, 0, ServerUnit.Direction.Up, 1, 2);
        var cells = new List<int>();
        area.PrepareForIterate();
        while (area.GetNextCell(out int i, out int j)) cells.Add(i * 10 + j);
        Assert.Equal(new[] { 31, 32, 41, 42, 51, 52 }, cells.OrderBy(c => c));
        Assert.False(area.IsInside(0, 1));
    }

    /// <summary>The shipped levels are what the game's own save code writes for these boards.</summary>
    [Fact]
    public void ShippedLevelFilesAreWrittenByTheGamesSaveCode()
    {
        GameDataManager.CheckDataIsLoaded();
        // Tutorial: 5x6, a crate at (2,2); the hero at (0,0) facing up, a cultist at (0,4) facing down, a
        // chainsword equipped and effort 4, so the hero's second turn comes first and the cultist's run then meets
        // the hero's overwatch.
        var level = Board(5, 6, 2, 2);
        Add(level, 1, 0, 0, 0, ServerUnit.Direction.Up, AccountData.PlayerUnits.Hero, Brain.BehaviorType.Agressive, 7, 1, 23, 14, 22, 10, 11, 8, 7, 1, 25, 24);
        var cultist = Add(level, 23, 1, 0, 4, ServerUnit.Direction.Down, AccountData.PlayerUnits.None, Brain.BehaviorType.Agressive, 8, 3, 7, 3, 7);
        cultist.ShiftEffort(4);
        cultist.GetEquipment()[0].card = CardsDB.Get(3);
        var quests = new QuestEventManager(null, level);
        var win = new QuestEvent(level) { textId = "quest_tutorial_kill", challengeId = 1000, isShowAsObjective = true };
        win.GetConditions().Add(new QuestCondition(QuestCondition.Type.TeamDead, 1));
        win.GetEffects().Add(new QuestEffect(QuestEffect.Type.WinMission, 0));
        quests.AddEvent(win);
        Write("Tutorial", level, quests);
        // The skulls arena (mission 4133): 7x7, the hero at (0,0) and five cultists; each kill is a skull
        // (Total_counter), and five skulls are its wave, challenge 4134.
        level = Board(7, 7);
        Add(level, 1, 0, 0, 0, ServerUnit.Direction.Up, AccountData.PlayerUnits.Hero, Brain.BehaviorType.Agressive, 7, 4, 8, 1, 10, 25, 7, 19, 22, 23);
        foreach (int[] cell in new[] { new[] { 6, 6 }, new[] { 3, 6 }, new[] { 0, 6 }, new[] { 6, 3 }, new[] { 6, 0 } })
            Add(level, 23, 1, cell[0], cell[1], ServerUnit.Direction.Down, AccountData.PlayerUnits.None, Brain.BehaviorType.Agressive, 3, 7, 3, 7);
        quests = new QuestEventManager(null, level);
        var skull = new QuestEvent(level) { isReusable = true };
        skull.GetConditions().Add(new QuestCondition(QuestCondition.Type.KillUnits, 1, 1));
        skull.GetEffects().Add(new QuestEffect(QuestEffect.Type.ChangeGlobalParam, 0, 1));
        quests.AddEvent(skull);
        var wave = new QuestEvent(level) { textId = "quest_skulls_wave", challengeId = 4134, isShowAsObjective = true };
        wave.GetConditions().Add(new QuestCondition(QuestCondition.Type.GlobalParam, 0, 5));
        wave.GetEffects().Add(new QuestEffect(QuestEffect.Type.Reward, 12));
        quests.AddEvent(wave);
        quests.GetGlobalParameterNames().Add("Total_counter");
        quests.GetGlobalParameters().Add(0);
        Write("SkullsArena", level, quests);

        // Chapter 1, mission 1: 7x7, crates at (3,3) and (3,4); the hero at (0,0), a chaos marine with a bolter
        // equipped standing guard at (6,6) and two cultists with chainswords equipped: one comes at the hero from
        // (0,6), effort 2 (the hero's first turns come first), the other stands guard at (2,6) until the hero comes
        // within 5 cells or hurts it, so that the enemies come one at a time. Challenge 38: reach (6,0); two enemies
        // killed bring a cultist from the spawner at (6,3)/(5,3); victory, the objective shown first: no enemy left.
        level = Board(7, 7, 3, 3, 3, 4);
        Add(level, 1, 0, 0, 0, ServerUnit.Direction.Up, AccountData.PlayerUnits.Hero, Brain.BehaviorType.Agressive, 7, 4, 8, 1, 10, 25, 7, 19, 22, 23);
        var marine = Add(level, 3, 1, 6, 6, ServerUnit.Direction.Down, AccountData.PlayerUnits.None, Brain.BehaviorType.Standing, 4, 7, 1, 7, 10, 7);
        marine.GetEquipment()[0].card = CardsDB.Get(4);
        marine.GetEquipment()[0].ammoCapacity = CardsDB.Get(4).ammoCapacity;
        Add(level, 23, 1, 2, 6, ServerUnit.Direction.Down, AccountData.PlayerUnits.None, Brain.BehaviorType.Standing, 3, 7, 3, 7).GetEquipment()[0].card = CardsDB.Get(3);
        cultist = Add(level, 23, 1, 0, 6, ServerUnit.Direction.Down, AccountData.PlayerUnits.None, Brain.BehaviorType.Agressive, 3, 7, 3, 7);
        cultist.GetEquipment()[0].card = CardsDB.Get(3);
        cultist.ShiftEffort(2);
        level.spawners.Add(new SpawnerData { questObjectId = 1, cells = { new[] { 6, 3 }, new[] { 5, 3 } }, units = { new[] { 23, 1, 1, (int)Brain.BehaviorType.Agressive, 3, 7, 3, 7 } } });
        quests = new QuestEventManager(null, level);
        win = new QuestEvent(level) { textId = "quest_kill_all", isShowAsObjective = true };
        win.GetConditions().Add(new QuestCondition(QuestCondition.Type.TeamDead, 1) { textId = "quest_condition_kill_all" });
        win.GetEffects().Add(new QuestEffect(QuestEffect.Type.WinMission, 0));
        quests.AddEvent(win);
        var exit = new QuestEvent(level) { textId = "quest_reach_exit", challengeId = 38, isShowAsObjective = true };
        exit.GetConditions().Add(new QuestCondition(QuestCondition.Type.UnitInZone, 0, 6, 0, 0) { textId = "quest_condition_reach_exit" });
        exit.GetEffects().Add(new QuestEffect(QuestEffect.Type.Reward, 12));
        quests.AddEvent(exit);
        var reinforce = new QuestEvent(level) { textId = "quest_kill_two" };
        reinforce.GetConditions().Add(new QuestCondition(QuestCondition.Type.KillUnits, 1, 2) { textId = "quest_condition_kill" });
        reinforce.GetEffects().Add(new QuestEffect(QuestEffect.Type.SpawnUnits, 0));
        reinforce.GetEffects().Add(new QuestEffect(QuestEffect.Type.ChangeGlobalParam, 2, 1));
        quests.AddEvent(reinforce);
        // the kill counter: each enemy killed counts one, the spawned cultist adds one to the enemies
        var kills = new QuestEvent(level) { isReusable = true };
        kills.GetConditions().Add(new QuestCondition(QuestCondition.Type.KillUnits, 1, 1));
        kills.GetEffects().Add(new QuestEffect(QuestEffect.Type.ChangeGlobalParam, 1, 1));
        quests.AddEvent(kills);
        // the mission is played on a difficulty chosen before it starts; the kill counter's killed and all enemies
        quests.GetGlobalParameterNames().AddRange(new[] { "Difficulty", Constants.PVE_ENEMIES_KILLED_VAR_ID, Constants.PVE_ENEMIES_COUNT_VAR_ID });
        quests.GetGlobalParameters().AddRange(new[] { 0, 0, 3 });
        Write("Chapter1_Mission1", level, quests);

        // Chapter 1, mission 2 (forced mate 11, who stands by the hero with the mates): 7x7, the pass between crates at (2,3)
        // and (4,3); the hero at (3,0), a chaos marine with a bolter equipped at (3,6), cultists with chainswords at (1,5) and
        // (5,5). Challenge 1048: reach (6,6); victory, the objective shown first: no enemy left; the kill counter.
        level = Board(7, 7, 2, 3, 4, 3);
        Add(level, 1, 0, 3, 0, ServerUnit.Direction.Up, AccountData.PlayerUnits.Hero, Brain.BehaviorType.Agressive, 7, 4, 8, 1, 10, 25, 7, 19, 22, 23);
        marine = Add(level, 3, 1, 3, 6, ServerUnit.Direction.Down, AccountData.PlayerUnits.None, Brain.BehaviorType.Standing, 4, 7, 1, 7, 10, 7);
        marine.GetEquipment()[0].card = CardsDB.Get(4);
        marine.GetEquipment()[0].ammoCapacity = CardsDB.Get(4).ammoCapacity;
        Add(level, 23, 1, 1, 5, ServerUnit.Direction.Down, AccountData.PlayerUnits.None, Brain.BehaviorType.Agressive, 3, 7, 3, 7).GetEquipment()[0].card = CardsDB.Get(3);
        Add(level, 23, 1, 5, 5, ServerUnit.Direction.Down, AccountData.PlayerUnits.None, Brain.BehaviorType.Agressive, 3, 7, 3, 7).GetEquipment()[0].card = CardsDB.Get(3);
        quests = new QuestEventManager(null, level);
        win = new QuestEvent(level) { textId = "quest_kill_all", isShowAsObjective = true };
        win.GetConditions().Add(new QuestCondition(QuestCondition.Type.TeamDead, 1) { textId = "quest_condition_kill_all" });
        win.GetEffects().Add(new QuestEffect(QuestEffect.Type.WinMission, 0));
        quests.AddEvent(win);
        exit = new QuestEvent(level) { textId = "quest_reach_exit", challengeId = 1048, isShowAsObjective = true };
        exit.GetConditions().Add(new QuestCondition(QuestCondition.Type.UnitInZone, 0, 6, 6, 0) { textId = "quest_condition_reach_exit" });
        exit.GetEffects().Add(new QuestEffect(QuestEffect.Type.Reward, 12));
        quests.AddEvent(exit);
        kills = new QuestEvent(level) { isReusable = true };
        kills.GetConditions().Add(new QuestCondition(QuestCondition.Type.KillUnits, 1, 1));
        kills.GetEffects().Add(new QuestEffect(QuestEffect.Type.ChangeGlobalParam, 1, 1));
        quests.AddEvent(kills);
        quests.GetGlobalParameterNames().AddRange(new[] { "Difficulty", Constants.PVE_ENEMIES_KILLED_VAR_ID, Constants.PVE_ENEMIES_COUNT_VAR_ID });
        quests.GetGlobalParameters().AddRange(new[] { 0, 0, 3 });
        Write("Chapter1_Mission2", level, quests);
    }

    static ServerUnit Add(LevelData level, int dataId, int team, int i, int j, ServerUnit.Direction dir, AccountData.PlayerUnits pu, Brain.BehaviorType ai, params int[] deck)
    {
        var u = level.SpawnUnit(null, dataId, team, level.map.GetCellData(i, j), dir, 1);
        u.playerUnitType = pu;
        u.aiBehavior = ai;
        var cards = new List<CardData>();
        foreach (var c in deck) cards.Add(CardsDB.Get(c));
        u.SetDeck(cards);
        return u;
    }

    /// <summary>Compares with the shipped files, or rewrites them when LEVEL_FILES_DIR names their folder.</summary>
    static void Write(string scene, LevelData level, QuestEventManager quests)
    {
        var levelFile = new MemoryStream();
        var w = new BinaryWriter(levelFile);
        w.Write(ServerGameLogic.SAVE_FORMAT);
        level.Save(w);
        var eventsFile = new MemoryStream();
        quests.Save(eventsFile);
        var dir = System.Environment.GetEnvironmentVariable("LEVEL_FILES_DIR");
        if (!string.IsNullOrEmpty(dir))
        {
            System.IO.File.WriteAllBytes(Path.Combine(dir, scene + ".bytes"), levelFile.ToArray());
            System.IO.File.WriteAllBytes(Path.Combine(dir, scene + "_events.bytes"), eventsFile.ToArray());
        }
        Assert.Equal(levelFile.ToArray(), Resources.Load<TextAsset>("Export/" + scene).bytes);
        Assert.Equal(eventsFile.ToArray(), Resources.Load<TextAsset>("Export/" + scene + "_events").bytes);
    }

    static LevelData Board(int w, int h, params int[] crates)
    {
        var level = new LevelData();
        var blocked = new HashSet<(int, int)>();
        for (int n = 0; n < crates.Length; n += 2) blocked.Add((crates[n], crates[n + 1]));
        for (int i = 0; i < w; i++) for (int j = 0; j < h; j++) level.map.Add(blocked.Contains((i, j)) ? Crate(i, j) : new CellData(i, j));
        return level;
    }

    /// <summary>A crate's cell as a level file holds it: blocked, low enough to jump over, stopping shots.</summary>
    static CellData Crate(int i, int j)
    {
        var cell = new MemoryStream();
        var w = new BinaryWriter(cell);
        w.Write(i);
        w.Write(j);
        w.Write(true);
        w.Write(true);
        w.Write(false);
        cell.Position = 0;
        return CellData.Load(new BinaryReader(cell));
    }
}
