using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using SelroVan.Buffs;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.GameEvents;
using SelroVan.QuestEvents;
using SelroVan.Rating;
using SelroVan.Statuses;

namespace SelroVan
{
    /// <summary>
    /// Runs one battle for its users (one per team, in registration order). Turn order: the live movable
    /// unit with the least effort goes next (ties: the one that waited longest, then lower team, then lower id) and everyone's effort drops
    /// by its effort. A turn gives ACTIONS_PER_TURN action points and draws CARDS_PER_TURN cards; each
    /// card played or cards dropped cost one point and add the card's effort. A unit that ends its turn
    /// with points left and a loaded overwatch weapon fires it once at the first enemy that moves into
    /// the weapon's area. The mission is won through the quests; it is lost when the human team's main
    /// hero (or its last unit) dies — the hero may be revived once.
    /// </summary>
    public class ServerGameLogic
    {
        public const byte SAVE_FORMAT = 4;

        public int randomNumber;
        public int difficulty;
        public readonly bool isPvp;

        private readonly MissionData _mission;
        private readonly Dictionary<int, AbstractUser> _users = new Dictionary<int, AbstractUser>();
        private readonly Dictionary<int, bool> _humanity = new Dictionary<int, bool>();
        private readonly List<AbstractGameEvent> _triggeredEvents = new List<AbstractGameEvent>();
        private readonly HashSet<ServerUnit> _deathsHandled = new HashSet<ServerUnit>();
        private LevelData _level;
        private ServerUnit _currentUnit;
        private int _unitTurnIndex;
        private bool _canUnitTurn;
        private int _diedHeroId = -1;
        private bool _isHeroRevived;
        private bool _isGameEnded;
        private int _winnerTeam = -1;
        private bool _registrationEnded;
        private readonly List<int> _collectedRewards = new List<int>();

        public ServerGameLogic(MissionData mission, bool isPvp)
        {
            _mission = mission;
            this.isPvp = isPvp;
        }

        public void RegisterUser(AbstractUser user, bool isHuman)
        {
            if (_registrationEnded)
                throw new Exception("Registration ended");
            _humanity[_users.Count] = isHuman;
            _users[_users.Count] = user;
        }

        public void EndRegistration()
        {
            _registrationEnded = true;
        }

        public Dictionary<int, AbstractUser> GetUsers()
        {
            return _users;
        }

        public Dictionary<int, bool> GetTeamsHumanity()
        {
            return _humanity;
        }

        public LevelData GetLevel()
        {
            return _level;
        }

        public ServerUnit GetCurrentUnit()
        {
            return _currentUnit;
        }

        public int GetUnitTurnIndex()
        {
            return _unitTurnIndex;
        }

        public bool IsGameEnded()
        {
            return _isGameEnded;
        }

        /// <summary>
        /// Builds the level from the level file, or from a saved battle when one is given (its quests
        /// included), and the quests from the events file.
        /// </summary>
        public void Init(Stream levelStream, Stream eventsStream, int difficulty, Stream savedGame)
        {
            this.difficulty = difficulty;
            randomNumber = GameUtils.Random(100);
            _level = new LevelData(this);
            AbstractUser human;
            var account = _users.TryGetValue(0, out human) ? human.GetAccountData() : null;
            _level.questEventManager = new QuestEventManager(account, _level);
            if (savedGame != null)
            {
                var reader = new BinaryReader(savedGame);
                var saved = GameUtils.LoadSavedGame(reader, _level);
                _currentUnit = _level.FindUnit(saved.currentUnitId);
                _canUnitTurn = saved.canUnitTurn;
                _diedHeroId = saved.diedHeroId;
                _isHeroRevived = saved.isHeroRevived;
                _isGameEnded = saved.isGameEnded;
                _winnerTeam = saved.winnerTeam;
                _unitTurnIndex = reader.ReadInt32();
                randomNumber = reader.ReadInt32();
                this.difficulty = reader.ReadInt32();
                _level.questEventManager.Load(savedGame);
                foreach (var unit in _level.units)
                    if (unit.IsDead())
                        _deathsHandled.Add(unit);
                return;
            }
            var levelReader = new BinaryReader(levelStream);
            _level.Load(levelReader, levelReader.ReadByte());
            // The tutorial mission plays the hero of its level file, with the deck made for its steps.
            foreach (var hero in _level.units.FindAll(u => u.IsMainHero() && _users.ContainsKey(u.team)))
            {
                var owner = _users[hero.team].GetAccountData();
                if (owner != null && (_mission == null || _mission.id != GameParameters.tutorialMissionId))
                    foreach (var unit in AddSquad(_level, hero, owner, _mission))
                        Equip(unit, owner);
            }
            if (eventsStream != null)
                _level.questEventManager.Load(eventsStream);
            _level.questEventManager.PrecalculateAllChallengeRewards();
        }

        /// <summary>
        /// The account's squad on its main hero's team: the hero becomes the unit of the chosen armour, and the selected mates,
        /// then the mission's forced mate, stand on the free cells nearest him (the level file places the hero alone), facing
        /// as he does. Each has his unit's health at his level: the hero the account's, a mate his own, the forced mate 1.
        /// The client's copy of the level makes the same units. Returns the squad, the hero first.
        /// </summary>
        public static List<ServerUnit> AddSquad(LevelData level, ServerUnit hero, AccountData account, MissionData mission)
        {
            SetUnitData(hero, account.GetPlayerUnitDataId(AccountData.PlayerUnits.Hero), account.level);
            var squad = new List<ServerUnit> { hero };
            var mates = new List<AccountData.PlayerUnits>(account.selectedMates);
            if (mission != null && mission.forcedMateId > 0)
                mates.Add(AccountData.PlayerUnits.ForcedMate);
            foreach (var mate in mates)
            {
                var cell = level.map.cells.Where(c => !c.isBusy).OrderBy(c => AI.AIUtils.Distance(c, hero.GetCell()))
                    .ThenBy(c => c.i).ThenBy(c => c.j).FirstOrDefault();
                if (cell == null)
                    break;
                bool forced = mate == AccountData.PlayerUnits.ForcedMate;
                int dataId = forced ? mission.forcedMateId : account.GetPlayerUnitDataId(mate);
                var unit = level.SpawnUnit(null, dataId, hero.team, cell, hero.direction, 1);
                unit.playerUnitType = mate;
                SetUnitData(unit, dataId, forced ? 1 : account.GetMateData(mate).level);
                squad.Add(unit);
            }
            return squad;
        }

        private static void SetUnitData(ServerUnit unit, int dataId, int level)
        {
            var data = UnitsDB.Get(dataId);
            unit.dataId = dataId;
            unit.unitLevel = level;
            unit.maxHealth = unit.health = OperationsCalculator.GetUnitHealth(data.health, level, data.maxHealthCoeff1, data.maxHealthCoeff2);
        }

        /// <summary>A squad member plays the account's deck (shuffled) of the armour he wears, if it has one: the hero the chosen
        /// armour, a mate (the forced one too) the armour of the mate whose unit he is; and the account's upgrades.</summary>
        private static void Equip(ServerUnit unit, AccountData account)
        {
            var armor = unit.IsMainHero() ? account.selectedArmor : AccountData.GetMateArmorType(Enum.GetValues(typeof(AccountData.Mate))
                .Cast<AccountData.Mate>().FirstOrDefault(m => account.GetPlayerUnitDataId(AccountData.MateToPlayerUnit(m)) == unit.dataId));
            var deck = new List<CardData>();
            foreach (var card in account.GetDeck(armor).cards)
                for (int n = 0; n < card.count; n++)
                    deck.Insert(GameUtils.Random(deck.Count + 1), CardsDB.Get(card.cardId));
            if (deck.Count > 0)
            {
                unit.GetDeck().Clear();
                unit.GetDeck().AddRange(deck);
            }
            GameUtils.ApplyUpgrades(account.selectedArmor, account.upgrades, unit);
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(SAVE_FORMAT);
            _level.Save(writer);
            writer.Write(_currentUnit != null ? _currentUnit.id : -1);
            writer.Write(_canUnitTurn);
            writer.Write(_diedHeroId);
            writer.Write(_isHeroRevived);
            writer.Write(_isGameEnded);
            writer.Write(_winnerTeam);
            writer.Write(_isGameEnded);     // a restored ended battle sends its end again
            writer.Write(_unitTurnIndex);
            writer.Write(randomNumber);
            writer.Write(difficulty);
            writer.Flush();
            _level.questEventManager.Save(writer.BaseStream);
        }

        public int GetLevelSpecialParameter(LevelData.SpecialParameters p)
        {
            switch (p)
            {
                case LevelData.SpecialParameters.Difficulty: return difficulty;
                case LevelData.SpecialParameters.EnemiesCount: return _level.GetEnemiesCount();
                default: return randomNumber;
            }
        }

        public Dictionary<int, List<RewardItemData>> GetPrecalculatedChallengeRewards()
        {
            return _level.questEventManager.GetPrecalculatedChallengeRewarsdForTeam(0);
        }

        /// <summary>Sends each user its GameReady and every unit on the board.</summary>
        public void OnClientReady()
        {
            foreach (var pair in _users)
            {
                pair.Value.SendServerEvent(new GameReadyEvent
                {
                    missionId = _mission != null ? _mission.id : 0,
                    team = pair.Key,
                    teamsHumanity = _humanity,
                    randomNumber = randomNumber,
                    difficulty = difficulty,
                    precalculatedChallengeRewards = _level.questEventManager.GetPrecalculatedChallengeRewarsdForTeam(pair.Key)
                });
            }
            foreach (var unit in _level.units)
                if (!unit.IsDead())
                    Send(new SpawnedUnitEvent(unit.id, 0, unit.unitLevel, unit.dataId, unit.GetCell(), unit.team, (int)unit.direction));
        }

        /// <summary>Starts the battle, or resumes a saved one with the unit whose turn it was.</summary>
        public void Start()
        {
            if (_isGameEnded)
            {
                Send(new GameEndedEvent(_winnerTeam));
                return;
            }
            if (_currentUnit != null && _canUnitTurn && !_currentUnit.IsDead())
            {
                SendUnitTurn(_currentUnit, new List<CardData>(), 0);
                return;
            }
            _level.SendGameEvent(new GameEvent(GameEventType.MissionStart));
            NextTurn();
        }

        public void AddTriggeredEvent(AbstractGameEvent e)
        {
            _triggeredEvents.Add(e);
        }

        public void OnGameEvent(GameEvent e)
        {
            if (e.id == GameEventType.MissionWon)
                EndGame(((GameEventWithValue)e).value);
            else if (e.id == GameEventType.MissionLose)
                EndGame(FirstOtherTeam(0));
            else if (e.id == GameEventType.RewardCollected)
                _collectedRewards.Add(((GameRewardEvent)e).rewardId);
            else if (e.id == GameEventType.SpawnedUnit)
            {
                var unit = _level.FindUnit(((GameUnitSpawnEvent)e).unitId);
                AddTriggeredEvent(new SpawnedUnitEvent(unit.id, 0, unit.unitLevel, unit.dataId, unit.GetCell(), unit.team, (int)unit.direction));
            }
        }

        //
        // Operations
        //

        /// <summary>action: 1 move, 2 use, 3 equip, 4 reload. Returns null when the rules refuse.</summary>
        public CardUsedEvent UseCard(int unitId, int cardIndex, int cardId, byte action, int targetI, int targetJ, int moveDirection, int equipSlot, int qtePercent)
        {
            var unit = _currentUnit;
            if (!CanAct(unit, unitId))
                return null;
            var card = unit.GetCard(cardIndex);
            if (card == null || card.id != cardId)
                return Refuse();
            bool fromSlot = cardIndex >= ServerUnit.MAX_HAND;
            var target = _level.map.GetCellData(targetI, targetJ);
            UseCardProcessor processor = null;
            var slots = unit.GetEquipment();
            switch (action)
            {
                case 1:
                    if (!card.CanBeUsedAsMove() && !card.IsJump() || !Move(unit, card, target, moveDirection))
                        return Refuse();
                    break;
                case 2:
                    if (target == null || !(card.IsUse() || fromSlot && card.IsActiveEquip()) || !IsValidTarget(unit, card, target))
                        return Refuse();
                    if (fromSlot)
                    {
                        var slot = slots[cardIndex - ServerUnit.MAX_HAND];
                        if (!slot.HasAmmo())
                            return Refuse();
                        if (card.ammoType != AmmoType.Infinity)
                            slot.ammoCapacity--;
                    }
                    // A rage attack (its tap challenge played) spends the rage.
                    if (qtePercent >= 0)
                        unit.AddRage(-100);
                    processor = new UseCardProcessor();
                    processor.Setup(unit, card, cardIndex, target, _level, qtePercent, false);
                    processor.Use();
                    break;
                case 3:
                    if (fromSlot || !card.IsEquip() || equipSlot < 0 || equipSlot >= slots.Length)
                        return Refuse();
                    if (slots[equipSlot].card != null)
                        unit.GetDeck().Add(slots[equipSlot].card);
                    slots[equipSlot].card = card;
                    slots[equipSlot].ammoCapacity = card.ammoCapacity;
                    break;
                case 4:
                    if (fromSlot || equipSlot < 0 || equipSlot >= slots.Length || !slots[equipSlot].HasCard()
                        || card.weapon == null || slots[equipSlot].card.weapon == null
                        || card.weapon.ammoType != slots[equipSlot].card.weapon.ammoType)
                        return Refuse();
                    slots[equipSlot].ammoCapacity = slots[equipSlot].card.ammoCapacity;
                    break;
                default:
                    return Refuse();
            }
            if (!fromSlot)
            {
                unit.GetHand().RemoveAt(cardIndex);
                if (action != 3)
                    unit.GetDeck().Add(card);
            }
            unit.UseAction(card);
            foreach (var buff in unit.GetBuffs().ToArray())
                buff.CheckAndApplyCardUsed(card, action);
            unit.CheckAndApplyBuffs(Buff.EventType.UnitUseCard);
            ApplyStatuses(unit, Status.Type.UnitUseCard);
            _level.SendGameEvent(new GameUnitEvent(GameEventType.UnitUseCard, unit));
            var cardUsed = new CardUsedEvent(unit.id, card.id, targetI, targetJ, processor, action, cardIndex, qtePercent, equipSlot);
            ProcessDeaths(unit);
            Send(cardUsed);
            AfterOperation(unit);
            return cardUsed;
        }

        public bool ChangeDirection(ServerUnit.Direction direction)
        {
            if (!CanAct(_currentUnit, -1))
                return false;
            _currentUnit.direction = direction;
            Send(new UnitChangedDirectionEvent(direction));
            return true;
        }

        /// <summary>Drops the hand cards at the indices and draws as many; costs one action point.</summary>
        public int[] DropCards(int[] cardsToDrop)
        {
            var unit = _currentUnit;
            if (!CanAct(unit, -1) || cardsToDrop == null || cardsToDrop.Length == 0 || !unit.CanDropCards()
                || Array.Exists(cardsToDrop, n => n < 0 || n >= unit.GetHand().Count))
            {
                Refuse();
                return null;
            }
            int effort = cardsToDrop.Sum(n => unit.GetHand()[n].effort);
            unit.DropCardsFromHand(cardsToDrop);
            unit.AddEffort(effort);
            var drawn = new List<int>();
            for (int n = 0; n < cardsToDrop.Length; n++)
            {
                var card = unit.DrawNextCardFromDeck();
                unit.GetHand().Add(card);
                drawn.Add(card.id);
            }
            unit.AddActionPoints(-1);
            unit.CheckAndApplyBuffs(Buff.EventType.DropCards);
            Send(new CardsDroppedEvent(cardsToDrop, drawn.ToArray()));
            AfterOperation(unit);
            return drawn.ToArray();
        }

        public bool EndTurn()
        {
            var unit = _currentUnit;
            if (unit == null || _isGameEnded || _diedHeroId != -1)
                return false;
            unit.EndTurn();
            unit.CheckAndApplyBuffs(Buff.EventType.UnitEndTurn);
            _canUnitTurn = false;
            Send(new UnitPassedTurnEvent());
            NextTurn();
            return true;
        }

        /// <summary>Brings the dead main hero back once, at full health, for the revive's cost (one revive rune) off
        /// the player's account, and resumes the battle.</summary>
        public bool ReviveHero()
        {
            var hero = _level.FindUnit(_diedHeroId);
            var account = hero != null ? _users[hero.team].GetAccountData() : null;
            int[] cost = OperationsCalculator.GetReviveCost();
            if (hero == null || _isHeroRevived || _level.FindUnit(hero.GetCell()) != null || (account != null && !account.HasEnoughCash(cost)))
                return false;
            if (account != null)
            {
                account.ChargeCash(cost);
                global::Utils.SaveAccount();
            }
            hero.Revive();
            _deathsHandled.Remove(hero);
            _isHeroRevived = true;
            _diedHeroId = -1;
            _isGameEnded = false;
            _winnerTeam = -1;
            Send(new AbstractGameEvent(EventId.HeroRevived));
            if (_currentUnit == null || _currentUnit.IsDead() || _currentUnit.GetActionsCount() == 0)
                NextTurn();
            else
                AfterOperation(_currentUnit);   // an AI unit whose attack killed the hero goes on with its turn
            return true;
        }

        /// <summary>Ends the battle; an aborted PvP game is lost by the player's team (0) and won by the other.</summary>
        public void AbortGame()
        {
            if (_isGameEnded)
                return;
            if (isPvp)
            {
                EndGame(FirstOtherTeam(0));
                return;
            }
            _isGameEnded = true;
            _currentUnit = null;
        }

        /// <summary>An arena ends with the human side holding what it has won so far.</summary>
        public void EndArenaGame()
        {
            EndGame(0);
        }

        //
        // Rules
        //

        /// <summary>Units killed by the last step: death cards fire, quests hear of it, the died events go out
        /// with the next event, and a dead human hero ends the battle.</summary>
        public void ProcessDeaths(ServerUnit by)
        {
            var killed = _level.units.FindAll(u => u.IsDead() && !_deathsHandled.Contains(u));
            if (killed.Count == 0)
                return;
            foreach (var unit in killed)
            {
                _deathsHandled.Add(unit);
                CardUsedEvent deathCardEvent = new CardUsedEvent(unit.id, -1, unit.GetCell().i, unit.GetCell().j, null, 2);
                if (unit.deathCard != null)
                {
                    var processor = new UseCardProcessor();
                    processor.Setup(unit, unit.deathCard, -1, unit.GetCell(), _level, -1, false);
                    if (unit.deathCardValue > 0)
                        processor.SetActionsPower(unit.deathCardValue);
                    processor.Use();
                    deathCardEvent = new CardUsedEvent(unit.id, unit.deathCard.id, unit.GetCell().i, unit.GetCell().j, processor, 2);
                }
                AddTriggeredEvent(new UnitDiedEvent(deathCardEvent));
                _level.SendGameEvent(new GameUnitEvent(GameEventType.UnitDied, unit));
            }
            if (by != null)
                foreach (var buff in by.GetBuffs().ToArray())
                    buff.CheckAndApplyKillUnits(null, killed.ToArray(), false, false);
            ProcessDeaths(by);
            if (_isGameEnded)
                return;
            var hero = killed.Find(u => u.IsMainHero() && _humanity.ContainsKey(u.team) && _humanity[u.team]);
            bool teamGone = _humanity.ContainsKey(0) && _humanity[0] && !_level.units.Exists(u => u.team == 0 && !u.IsDead() && u.IsMovable());
            if (hero != null || teamGone)
            {
                if (hero != null)
                    _diedHeroId = hero.id;
                _level.questEventManager.LostMission();
            }
        }

        private bool CanAct(ServerUnit unit, int unitId)
        {
            return unit != null && !_isGameEnded && (unitId == -1 || unitId == unit.id) && unit.GetActionsCount() > 0;
        }

        private CardUsedEvent Refuse()
        {
            // An AI whose choice is refused would ask again for the same thing: its turn ends instead.
            if (_currentUnit != null && !IsHumanUnit(_currentUnit))
                EndTurn();
            return null;
        }

        private bool IsHumanUnit(ServerUnit unit)
        {
            bool human;
            return _humanity.TryGetValue(unit.team, out human) && human;
        }

        private bool IsValidTarget(ServerUnit unit, CardData card, CellData target)
        {
            var cell = unit.GetCell();
            if (card.IsUseOnSelf())
                return target == cell;
            if (!card.IsInArea(unit, target))
                return false;
            return card.selectionType == CardData.SelectionType.Any || card.IsValidTarget(unit, _level.FindUnit(target));
        }

        private bool Move(ServerUnit unit, CardData card, CellData target, int moveDirection)
        {
            var path = PathFind.PathFinder.FindPath(_level, unit, unit.GetCell(), target, card.IsJump());
            if (path == null || path.TotalCost > card.GetMovePointsOrJumpRange(unit))
                return false;
            var cells = new List<CellData>(path);
            for (int n = 1; n < cells.Count && !unit.IsDead(); n++)
            {
                unit.direction = GameUtils.GetDirection(cells[n - 1], cells[n]);
                if (card.IsJump() && n < cells.Count - 1)
                    continue;
                unit.SetCell(cells[n]);
                CheckOverwatch(unit);
            }
            if (!unit.IsDead() && moveDirection >= 0 && moveDirection <= (int)ServerUnit.Direction.Left)
                unit.direction = (ServerUnit.Direction)moveDirection;
            return true;
        }

        /// <summary>Watching enemies fire their overwatch weapon at a unit that came into its area.</summary>
        private void CheckOverwatch(ServerUnit mover)
        {
            foreach (var watcher in _level.units.FindAll(u => u.onOverwatch && !u.IsDead() && u.team != mover.team))
            {
                int slotIndex = watcher.GetOverwatchSlot();
                if (mover.IsDead() || slotIndex < 0)
                    continue;
                var slot = watcher.GetEquipment()[slotIndex];
                var cell = watcher.GetCell();
                if (!IsValidTarget(watcher, slot.card, mover.GetCell()))
                    continue;
                watcher.onOverwatch = false;
                if (slot.card.ammoType != AmmoType.Infinity)
                    slot.ammoCapacity--;
                var processor = new UseCardProcessor();
                processor.Setup(watcher, slot.card, ServerUnit.MAX_HAND + slotIndex, mover.GetCell(), _level, slot.card.GetOverwatchPercent(), false);
                processor.Use();
                var used = new CardUsedEvent(watcher.id, slot.card.id, mover.GetCell().i, mover.GetCell().j, processor, 2, ServerUnit.MAX_HAND + slotIndex, -1, slotIndex);
                AddTriggeredEvent(new OverwatchUsedEvent(used, slotIndex, slot.ammoCapacity));
                ProcessDeaths(watcher);
            }
        }

        private void ApplyStatuses(ServerUnit unit, Status.Type type)
        {
            foreach (var status in unit.GetStatuses().FindAll(s => s.type == type))
            {
                if (unit.IsDead())
                    break;
                var processor = new UseCardProcessor();
                processor.Setup(unit, status.card, -1, unit.GetCell(), _level, -1, false);
                if (status.power > 1)
                    processor.SetActionsPower(status.power);
                processor.Use();
                AddTriggeredEvent(new CardUsedEvent(unit.id, status.card.id, unit.GetCell().i, unit.GetCell().j, processor, 2));
                if (!status.Tick())
                {
                    unit.GetStatuses().Remove(status);
                    AddTriggeredEvent(new RemoveStatusEvent(unit.id, status.id));
                }
            }
        }

        private void NextTurn()
        {
            for (int guard = 0; guard < 100 && !_isGameEnded && _diedHeroId == -1; guard++)
            {
                var queue = GetQueue();
                if (queue.Count == 0)
                    return;
                var unit = queue[0];
                int shift = unit.GetEffort();
                foreach (var u in queue)
                    u.ShiftEffort(-shift);
                _level.CheckGrenades(unit);
                if (unit.IsDead() || _isGameEnded)
                    continue;
                _currentUnit = unit;
                _canUnitTurn = true;
                var drawn = unit.StartTurn();
                unit.CheckAndApplyBuffs(Buff.EventType.UnitTurn);
                ApplyStatuses(unit, Status.Type.UnitStartTurn);
                ProcessDeaths(null);
                unit.lastTurnIndex = ++_unitTurnIndex;
                _level.SendGameEvent(new GameUnitEvent(GameEventType.UnitPreparedForTurn, unit));
                if (unit.IsDead() || _isGameEnded)
                    continue;
                SendUnitTurn(unit, drawn, -shift);
                return;
            }
        }

        private List<ServerUnit> GetQueue()
        {
            var queue = _level.units.FindAll(u => !u.IsDead() && u.IsMovable() && _users.ContainsKey(u.team));
            queue.Sort((a, b) => a.GetEffort() != b.GetEffort() ? a.GetEffort().CompareTo(b.GetEffort())
                : a.lastTurnIndex != b.lastTurnIndex ? a.lastTurnIndex.CompareTo(b.lastTurnIndex)
                : a.team != b.team ? a.team.CompareTo(b.team) : a.id.CompareTo(b.id));
            return queue;
        }

        private void SendUnitTurn(ServerUnit unit, List<CardData> drawn, int effortChange)
        {
            Send(new UnitTurnEvent
            {
                unitId = unit.id,
                cardsDrawed = drawn.ConvertAll(c => c.id).ToArray(),
                effortChange = effortChange,
                isAFK = _users[unit.team].isAFK,
                unitTurnIndex = _unitTurnIndex,
                unitsQueue = GetQueue().ConvertAll(u => u.id).ToArray(),
                cardsInHand = unit.GetCardsIdsFromHand()
            });
        }

        /// <summary>An AI unit that still has its turn is asked again for its next step.</summary>
        private void AfterOperation(ServerUnit unit)
        {
            if (_isGameEnded || unit != _currentUnit || IsHumanUnit(unit))
                return;
            if (unit.IsDead() || unit.GetActionsCount() == 0)
            {
                EndTurn();
                return;
            }
            AbstractUser user;
            if (_users.TryGetValue(unit.team, out user))
                user.SendServerEvent(new UnitTurnEvent { unitId = unit.id, unitTurnIndex = _unitTurnIndex, cardsInHand = unit.GetCardsIdsFromHand() });
        }

        private int FirstOtherTeam(int team)
        {
            foreach (var t in _users.Keys)
                if (t != team)
                    return t;
            return -1;
        }

        /// <summary>Ends the battle; a human winner gets the mission's reward, in the event and the account: the rewards of
        /// the completed challenges (completed on the account too) and of the rewards collected in battle; a won mission is
        /// completed. In PvP the winner gets his PvP group's reward, and each human
        /// side's rating changes (in the reward and the account) by the ELO rating's change against the other side.</summary>
        private void EndGame(int winnerTeam)
        {
            if (_isGameEnded)
                return;
            _isGameEnded = true;
            _winnerTeam = winnerTeam;
            if (IsHumanTeam(winnerTeam))
            {
                var user = _users[winnerTeam];
                var reward = new MissionCompletedEvent.Reward { cash = new int[5] };
                var cards = new List<int>();
                var challenges = new List<int>();
                var items = new List<RewardItemData>();
                foreach (var pair in _level.questEventManager.GetPrecalculatedChallengeRewarsdForTeam(winnerTeam))
                {
                    if (!_level.questEventManager.GetEvents().Exists(q => q.challengeId == pair.Key && q.IsComplete()))
                        continue;
                    challenges.Add(pair.Key);
                    items.AddRange(pair.Value);
                }
                foreach (var rewardId in _collectedRewards)
                    items.AddRange(RewardManager.ResolveRandomFactors(RewardsDB.GetRewards(rewardId), user.GetAccountData()));
                foreach (var item in items)
                {
                    if (item.IsCard())
                        cards.Add(item.value);
                    else if (item.IsCash())
                        reward.cash[item.GetCashIndex()] += item.value;
                }
                reward.cards = cards.ToArray();
                reward.completedChallenges = challenges.ToArray();
                var account = user.GetAccountData();
                if (isPvp)
                {
                    // the PvP screen's reward: the winner's group's, before the rating moves
                    reward.cash[1] += AccountData.GetPvpGroup(account.pvpRating).victoryCreditsReward;
                    reward.ratingChange = ChangeRating(winnerTeam, true);
                }
                // the account gets the reward (the victory screen counts it up from there) and a won mission opens the next
                if (account != null)
                {
                    account.AddCash(reward.cash, AccountUtils.CashOperationType.CompleteMission);
                    AccountUtils.AddAccountCards(account, DecksDB.ConvertToAccountDeck(cards));
                    account.completedChallenges.AddRange(challenges.Except(account.completedChallenges).ToList());
                    if (!isPvp && _mission != null && !account.completedMissions.Contains(_mission.id))
                        account.completedMissions.Add(_mission.id);
                    global::Utils.SaveAccount();
                }
                _level.questEventManager.SetReward(reward);
                user.SendServerEvent(new MissionCompletedEvent(reward));
            }
            foreach (var team in _users.Keys)
            {
                if (isPvp && team != winnerTeam && IsHumanTeam(team))
                {
                    _users[team].SendServerEvent(new MissionCompletedEvent(new MissionCompletedEvent.Reward { ratingChange = ChangeRating(team, false) }));
                }
            }
            Send(new GameEndedEvent(winnerTeam));
        }

        /// <summary>The side's account rating moves by the ELO change against the other side (a bot plays at the
        /// player's own rating); returns the change.</summary>
        private int ChangeRating(int team, bool isWinner)
        {
            var account = _users[team].GetAccountData();
            var opponent = _users[FirstOtherTeam(team)].GetAccountData() ?? account;
            int change = ELORating.CalculateRatingDelta(account.pvpRating, isWinner, opponent.pvpRating);
            account.pvpRating += change;
            return change;
        }

        private bool IsHumanTeam(int team)
        {
            bool human;
            return _humanity.TryGetValue(team, out human) && human;
        }

        public void Send(AbstractEvent e)
        {
            var gameEvent = e as AbstractGameEvent;
            if (gameEvent != null && _triggeredEvents.Count > 0)
            {
                gameEvent.triggeredEvents = _triggeredEvents.ToArray();
                _triggeredEvents.Clear();
            }
            foreach (var user in _users.Values)
                user.SendServerEvent(e);
        }
    }
}
