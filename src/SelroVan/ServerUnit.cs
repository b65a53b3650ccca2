/*
 * Holds one board unit's whole server-side state and the rules that change it during a battle. A
 * turn runs StartTurn, which refills action points and draws cards from the front of the deck,
 * then UseAction for each card played, which spends a point and adds the card's effort, then
 * EndTurn, which may leave the unit on overwatch. Damage, Heal, Kill and Revive keep the unit's
 * cell occupancy in step with whether it is alive. Hand, rage and defence changes fire the
 * matching buff events through CheckAndApplyBuffs. Save and Load write and read every field in one
 * fixed order, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelroVan.AI;
using SelroVan.Buffs;
using SelroVan.GameData;
using SelroVan.Statuses;

namespace SelroVan
{
    /// <summary>
    /// A unit on the server's board: health, defence, effort (turn order: the lowest goes next), rage,
    /// action points, deck and hand, two equipment slots with ammo, statuses, buffs, facing and cell.
    /// </summary>
    public class ServerUnit
    {
        public enum Direction { Up, Right, Down, Left }

        public enum UnitType { Normal, Hero, Pet, Grenade }

        /// <summary>
        /// One of the unit's two equipment slots. A slot with no card never has ammo, whatever
        /// ammoCapacity holds, and a card with Infinity ammo counts as loaded even at zero
        /// capacity.
        /// </summary>
        public class EquipmentSlot
        {
            public CardData card;
            public int ammoCapacity;

            public bool HasCard()
            {
                return card != null;
            }

            public bool HasAmmo()
            {
                return card != null && (card.ammoType == AmmoType.Infinity || ammoCapacity > 0);
            }
        }

        /// <summary>
        /// Per-turn limits. StartTurn resets action points to ACTIONS_PER_TURN and draws at most
        /// CARDS_PER_TURN cards, and no draw or AddCards grows the hand past MAX_HAND; GetCard also
        /// uses MAX_HAND as the first equipment index.
        /// </summary>
        public const int ACTIONS_PER_TURN = 2;
        public const int CARDS_PER_TURN = 2;
        public const int MAX_HAND = 6;

        public int id;
        public int team;
        public int dataId;
        public int unitLevel;
        public int health;
        public int maxHealth;
        public int defencePoints;
        public int movePoints;
        public Direction direction;
        /// <summary>
        /// Only Hero makes IsMainHero true, which gates both gaining rage and CanUseRage.
        /// </summary>
        public AccountData.PlayerUnits playerUnitType = AccountData.PlayerUnits.None;
        public Brain.BehaviorType aiBehavior;
        /// <summary>
        /// Must be set before SetDeathCard for that call to turn the unit into a grenade; Save
        /// writes it as the owner's id, or -1 when there is none.
        /// </summary>
        public ServerUnit owner;
        public CardData deathCard;
        public int deathCardValue;
        public bool isAggred;
        /// <summary>
        /// Recomputed by EndTurn and cleared again by StartTurn.
        /// </summary>
        public bool onOverwatch;
        /// <summary>Index of the unit's last turn: of units with equal effort the one that waited longest goes first.</summary>
        public int lastTurnIndex;

        /// <summary>
        /// AddActionPoints sends game events through this level, and Load looks up the unit's cell
        /// in its map.
        /// </summary>
        private readonly LevelData _level;
        /// <summary>
        /// Not readonly because SetDeathCard can turn an owned unit into a grenade.
        /// </summary>
        private UnitType _unitType;
        private CellData _cell;
        /// <summary>
        /// Turn-order cost built up from played cards; AddEffort floors it at zero, while
        /// ShiftEffort and UseAction add to it with no floor.
        /// </summary>
        private int _effort;
        /// <summary>
        /// A percentage that AddRage keeps within 0..100.
        /// </summary>
        private int _rage;
        private int _actions;
        /// <summary>
        /// Cards played this turn; StartTurn resets it to zero.
        /// </summary>
        private int _usedCards;
        private readonly List<CardData> _hand = new List<CardData>();
        /// <summary>
        /// Cards are drawn from index 0, and dropped hand cards go to the end, so they come back
        /// last.
        /// </summary>
        private readonly List<CardData> _deck = new List<CardData>();
        private readonly EquipmentSlot[] _equipment = { new EquipmentSlot(), new EquipmentSlot() };
        private readonly List<Status> _statuses = new List<Status>();
        private readonly List<Buff> _buffs = new List<Buff>();
        /// <summary>
        /// Nesting counter moved by StartChangeFromAction and EndChangeFromAction; it never drops
        /// below zero.
        /// </summary>
        private int _changeDepth;

        /// <summary>
        /// Health starts from the UnitsDB entry for the data id, or 1 when there is none, and a
        /// grenade gets no move points. Load calls this and then overwrites these fields from the
        /// stream.
        /// </summary>
        public ServerUnit(LevelData level, int id, int unitDataId, int team, UnitType unitType)
        {
            _level = level;
            this.id = id;
            dataId = unitDataId;
            this.team = team;
            _unitType = unitType;
            var data = UnitsDB.Get(unitDataId);
            maxHealth = health = data != null ? data.health : 1;
            movePoints = unitType == UnitType.Grenade ? 0 : 1;
        }

        public int healthPercent
        {
            get
            {
                // Integer percent, truncated: 37 health of 50 gives 3700 / 50 = 74. A zero
                // maxHealth gives 0 instead of dividing by zero.
                return maxHealth > 0 ? health * 100 / maxHealth : 0;
            }
        }

        public LevelData GetLevelData()
        {
            return _level;
        }

        public UnitType GetUnitType()
        {
            return _unitType;
        }

        public CellData GetCell()
        {
            return _cell;
        }

        public List<CardData> GetHand()
        {
            return _hand;
        }

        public List<CardData> GetDeck()
        {
            return _deck;
        }

        public EquipmentSlot[] GetEquipment()
        {
            return _equipment;
        }

        public List<Status> GetStatuses()
        {
            return _statuses;
        }

        public List<Buff> GetBuffs()
        {
            return _buffs;
        }

        public int GetEffort()
        {
            return _effort;
        }

        public int GetActionsCount()
        {
            return _actions;
        }

        public float GetRagePercent()
        {
            // Rage is already stored as a percentage, so it is returned unchanged.
            return _rage;
        }

        public bool IsRageFull()
        {
            return _rage >= 100;
        }

        public bool CanUseRage()
        {
            return IsMainHero() && IsRageFull();
        }

        public bool IsDead()
        {
            return health <= 0;
        }

        public bool IsMainHero()
        {
            return playerUnitType == AccountData.PlayerUnits.Hero;
        }

        public bool IsGrenade()
        {
            return _unitType == UnitType.Grenade;
        }

        public bool IsMine()
        {
            return false;
        }

        public bool IsPowerUp()
        {
            return false;
        }

        public bool IsMovable()
        {
            return _unitType != UnitType.Grenade;
        }

        /// <summary>
        /// Grenades are never targets, whether alive or dead.
        /// </summary>
        public bool IsTargetable()
        {
            return !IsDead() && _unitType != UnitType.Grenade;
        }

        public bool CanInteractWithAI()
        {
            return !IsDead() && IsTargetable();
        }

        public bool HasDefence()
        {
            return defencePoints > 0;
        }

        public bool HasUsedCards()
        {
            return _usedCards > 0;
        }

        public bool CanDropCards()
        {
            return _actions > 0 && _hand.Count > 0;
        }

        /// <summary>
        /// Indices 0 to MAX_HAND - 1 name hand cards, and MAX_HAND upward name equipment slots:
        /// with MAX_HAND 6, index 7 gives slot 1's card. Out-of-range and negative indices give
        /// null, as does an empty slot.
        /// </summary>
        public CardData GetCard(int index)
        {
            if (index >= MAX_HAND)
            {
                index -= MAX_HAND;
                return index < _equipment.Length ? _equipment[index].card : null;
            }
            return index >= 0 && index < _hand.Count ? _hand[index] : null;
        }

        public int[] GetCardsIdsFromHand()
        {
            return _hand.ConvertAll(c => c.id).ToArray();
        }

        /// <summary>
        /// A unit fills exactly one cell; when a cell is passed, it is used instead of the unit's
        /// current cell.
        /// </summary>
        public CellData[] GetOccupiedCells(CellData cell = null)
        {
            return new[] { cell ?? _cell };
        }

        /// <summary>The cells a card's area starts from: a one-cell unit uses its own cell.</summary>
        public CellData[] GetFrontCells(CellData cell)
        {
            return new[] { cell };
        }

        /// <summary>
        /// Releases the old cell only if this unit still occupies it, so a cell that another unit
        /// has since taken is not cleared. A dead unit records its cell but does not occupy it;
        /// Revive occupies it later.
        /// </summary>
        public void SetCell(CellData cell)
        {
            if (_cell != null && _cell.occupant == this)
            {
                _cell.SetOccupant(null);
            }
            _cell = cell;
            if (_cell != null && !IsDead())
            {
                _cell.SetOccupant(this);
            }
        }

        public void SetDeck(IEnumerable<CardData> cards)
        {
            _deck.Clear();
            _deck.AddRange(cards);
        }

        /// <summary>
        /// A death card turns the unit into a grenade only when owner is already set. Passing null
        /// afterwards does not turn it back.
        /// </summary>
        public void SetDeathCard(CardData card, int value)
        {
            deathCard = card;
            deathCardValue = value;
            if (card != null && owner != null)
            {
                _unitType = UnitType.Grenade;
            }
        }

        public void AddBuff(Buff buff)
        {
            buff.SetOwner(this);
            _buffs.Add(buff);
        }

        public void StartChangeFromAction()
        {
            _changeDepth++;
        }

        public void EndChangeFromAction()
        {
            if (_changeDepth > 0)
            {
                _changeDepth--;
            }
        }

        /// <summary>A new turn: fresh action points and cards drawn; returns the cards drawn.</summary>
        public List<CardData> StartTurn()
        {
            _actions = ACTIONS_PER_TURN;
            _usedCards = 0;
            onOverwatch = false;
            var drawn = new List<CardData>();
            // Drawing stops at the first of: CARDS_PER_TURN cards drawn, a full hand, or an empty
            // deck. For example, a hand of 5 with a full deck draws only one card.
            for (int n = 0; n < CARDS_PER_TURN && _hand.Count < MAX_HAND && _deck.Count > 0; n++)
            {
                var card = DrawNextCardFromDeck();
                _hand.Add(card);
                drawn.Add(card);
            }
            foreach (var buff in _buffs)
            {
                buff.PrepareForTurn();
            }
            return drawn;
        }

        /// <summary>
        /// Spends one action point without checking that any remain, so callers check
        /// GetActionsCount first. The card's effort is added with no floor, which moves the unit
        /// later in turn order.
        /// </summary>
        public void UseAction(CardData card)
        {
            _actions--;
            _usedCards++;
            _effort += card.effort;
        }

        public void EndTurn()
        {
            // Unspent action points with a loaded overwatch weapon keep the unit watching.
            onOverwatch = _actions > 0 && GetOverwatchSlot() >= 0;
            // Any unspent points are discarded after the overwatch check.
            _actions = 0;
        }

        /// <summary>
        /// Index of the first slot holding a loaded weapon with a positive overwatch percent, or
        /// -1. When both slots qualify, slot 0 is picked.
        /// </summary>
        public int GetOverwatchSlot()
        {
            return Array.FindIndex(_equipment, s => s.HasAmmo() && s.card.IsWeapon() && s.card.GetOverwatchPercent() > 0);
        }

        public void ShiftEffort(int delta)
        {
            // Unlike AddEffort, this can take effort below zero.
            _effort += delta;
        }

        /// <summary>
        /// Takes the card at the front of the deck, or returns null when the deck is empty.
        /// StartTurn checks the count first, so it never adds a null.
        /// </summary>
        public CardData DrawNextCardFromDeck()
        {
            if (_deck.Count == 0)
            {
                return null;
            }
            var card = _deck[0];
            _deck.RemoveAt(0);
            return card;
        }

        /// <summary>
        /// Ids that arrive when the hand is full are dropped, not kept for later. HandChanged fires
        /// once even when nothing was added.
        /// </summary>
        public void AddCards(int[] cardIds)
        {
            foreach (var cardId in cardIds)
                if (_hand.Count < MAX_HAND)
                {
                    _hand.Add(CardsDB.Get(cardId));
                }
            CheckAndApplyBuffs(Buff.EventType.HandChanged);
        }

        /// <summary>Drops the hand cards at the given indices back under the deck.</summary>
        public void DropCardsFromHand(IList<int> indices)
        {
            // Removing from the highest index down keeps the lower indices valid. Dropping [0, 2]
            // from hand A, B, C removes C, then A, and puts C and then A at the end of the deck.
            // Out-of-range indices are skipped. A duplicate index removes two cards, because the
            // second pass sees the shifted hand.
            var sorted = new List<int>(indices);
            sorted.Sort();
            for (int n = sorted.Count - 1; n >= 0; n--)
            {
                if (sorted[n] < 0 || sorted[n] >= _hand.Count)
                {
                    continue;
                }
                _deck.Add(_hand[sorted[n]]);
                _hand.RemoveAt(sorted[n]);
            }
            CheckAndApplyBuffs(Buff.EventType.HandChanged);
        }

        /// <summary>Points won are told to the level (a PvP turn's clock gives time for them).</summary>
        public void AddActionPoints(int points)
        {
            // Negative points subtract without sending any event.
            _actions += points;
            if (points > 0)
            {
                _level.SendGameEvent(new GameEvents.GameEventWithValue(GameEvents.GameEventType.UnitActionPointsAdded, points));
            }
        }

        public void AddEffort(int effort)
        {
            // Floored at zero: 4 effort minus 10 leaves 0.
            _effort = Math.Max(0, _effort + effort);
        }

        public void DecreaseEffort(int effort)
        {
            AddEffort(-effort);
        }

        /// <summary>
        /// Only the main hero gathers rage. The result is clamped to 0..100, and RageChanged fires
        /// on every call by the hero, even when the value did not change.
        /// </summary>
        public void AddRage(int rage)
        {
            if (!IsMainHero())
            {
                return;
            }
            _rage = GameUtils.Clamp(_rage + rage, 0, 100);
            CheckAndApplyBuffs(Buff.EventType.RageChanged);
        }

        public void IncreaseDefence(int points, bool checkBuffs)
        {
            defencePoints += points;
            if (checkBuffs)
            {
                CheckAndApplyBuffs(Buff.EventType.GainDefence);
            }
        }

        public void DecreaseDefence(int points, bool checkBuffs)
        {
            // Floored at zero: 3 points minus 5 leaves 0.
            defencePoints = Math.Max(0, defencePoints - points);
            if (checkBuffs)
            {
                CheckAndApplyBuffs(Buff.EventType.LoseDefence);
            }
        }

        /// <summary>int.MinValue marks a missed hit.</summary>
        public void Damage(int damage, ServerUnit attacker, CardData card)
        {
            if (damage == int.MinValue || IsDead())
            {
                return;
            }
            health -= damage;
            isAggred = true;
            if (maxHealth > 0)
            {
                AddRage(damage * 100 / maxHealth);
            }
            if (health <= 0)
            {
                Kill(attacker);
            }
        }

        /// <summary>
        /// A percent heal is taken from max health and truncated: 15% of 90 gives 13. Health never
        /// goes past maxHealth. A dead unit can't be healed; Revive brings it back.
        /// </summary>
        public void Heal(int value, ServerUnit healer, CardData card, bool inPercents)
        {
            if (IsDead())
            {
                return;
            }
            int heal = inPercents ? maxHealth * value / 100 : value;
            health = Math.Min(maxHealth, health + heal);
        }

        /// <summary>
        /// Frees the cell only if this unit holds it. _cell stays set so that Revive can occupy the
        /// cell again.
        /// </summary>
        public void Kill(ServerUnit by)
        {
            health = 0;
            if (_cell != null && _cell.occupant == this)
            {
                _cell.SetOccupant(null);
            }
        }

        /// <summary>
        /// Restores full health and occupies the remembered cell again.
        /// </summary>
        public void Revive()
        {
            health = maxHealth;
            if (_cell != null)
            {
                _cell.SetOccupant(this);
            }
        }

        /// <summary>
        /// Empties both slots, so GetOverwatchSlot returns -1 afterwards.
        /// </summary>
        public void DestroyEquipment()
        {
            foreach (var slot in _equipment)
            {
                slot.card = null;
                slot.ammoCapacity = 0;
            }
        }

        public void AddStatus(Status status)
        {
            _statuses.Add(status);
        }

        /// <summary>
        /// Iterates over a copy, so a buff that adds or removes buffs while applying does not break
        /// the loop. A buff added during the call is not checked until the next event.
        /// </summary>
        public void CheckAndApplyBuffs(Buff.EventType eventType)
        {
            foreach (var buff in _buffs.ToArray())
            {
                buff.CheckAndApply(eventType);
            }
        }

        /// <summary>
        /// The order of writes is the format: Load reads the same values in the same order, so a
        /// field added to one must be added to the other at the same place. Null cards are written
        /// as id 0 and a missing owner as -1, and the unit must have a cell.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write(dataId);
            writer.Write(team);
            writer.Write((byte)_unitType);
            writer.Write(unitLevel);
            writer.Write(health);
            writer.Write(maxHealth);
            writer.Write(defencePoints);
            writer.Write(movePoints);
            writer.Write((byte)direction);
            writer.Write((int)playerUnitType);
            writer.Write((int)aiBehavior);
            writer.Write(owner != null ? owner.id : -1);
            writer.Write(deathCard != null ? deathCard.id : 0);
            writer.Write(deathCardValue);
            writer.Write(isAggred);
            writer.Write(onOverwatch);
            writer.Write(lastTurnIndex);
            writer.Write(_cell.i);
            writer.Write(_cell.j);
            writer.Write(_effort);
            writer.Write(_rage);
            writer.Write(_actions);
            writer.Write(_usedCards);
            WriteCards(writer, _hand);
            WriteCards(writer, _deck);
            foreach (var slot in _equipment)
            {
                writer.Write(slot.card != null ? slot.card.id : 0);
                writer.Write(slot.ammoCapacity);
            }
            writer.Write(_statuses.Count);
            foreach (var status in _statuses)
            {
                status.Save(writer);
            }
            writer.Write(_buffs.Count);
            foreach (var buff in _buffs)
            {
                buff.Save(writer);
            }
        }

        /// <summary>Reads a unit written by Save; the owner is linked by the level once all units exist.</summary>
        public static ServerUnit Load(BinaryReader reader, LevelData level, out int ownerId)
        {
            int id = reader.ReadInt32();
            int dataId = reader.ReadInt32();
            int team = reader.ReadInt32();
            var unit = new ServerUnit(level, id, dataId, team, (UnitType)reader.ReadByte());
            unit.unitLevel = reader.ReadInt32();
            unit.health = reader.ReadInt32();
            unit.maxHealth = reader.ReadInt32();
            unit.defencePoints = reader.ReadInt32();
            unit.movePoints = reader.ReadInt32();
            unit.direction = (Direction)reader.ReadByte();
            unit.playerUnitType = (AccountData.PlayerUnits)reader.ReadInt32();
            unit.aiBehavior = (Brain.BehaviorType)reader.ReadInt32();
            ownerId = reader.ReadInt32();
            int deathCardId = reader.ReadInt32();
            unit.deathCard = deathCardId != 0 ? CardsDB.Get(deathCardId) : null;
            unit.deathCardValue = reader.ReadInt32();
            unit.isAggred = reader.ReadBoolean();
            unit.onOverwatch = reader.ReadBoolean();
            unit.lastTurnIndex = reader.ReadInt32();
            // C# evaluates arguments left to right, so i is read before j, as Save wrote them.
            // This runs after health is read, so SetCell occupies the cell only for a living unit.
            unit.SetCell(level.map.GetCellData(reader.ReadInt32(), reader.ReadInt32()));
            unit._effort = reader.ReadInt32();
            unit._rage = reader.ReadInt32();
            unit._actions = reader.ReadInt32();
            unit._usedCards = reader.ReadInt32();
            ReadCards(reader, unit._hand);
            ReadCards(reader, unit._deck);
            foreach (var slot in unit._equipment)
            {
                int cardId = reader.ReadInt32();
                slot.card = cardId != 0 ? CardsDB.Get(cardId) : null;
                slot.ammoCapacity = reader.ReadInt32();
            }
            for (int n = reader.ReadInt32(); n > 0; n--)
            {
                unit._statuses.Add(Status.Load(reader));
            }
            for (int n = reader.ReadInt32(); n > 0; n--)
            {
                // Each buff is loaded with this unit as its owner and added directly, without
                // going through AddBuff.
                var buff = new Buff();
                buff.Load(reader, unit);
                unit._buffs.Add(buff);
            }
            return unit;
        }

        /// <summary>
        /// Writes the count and then each card's id. Hand and deck must not hold null cards.
        /// </summary>
        private static void WriteCards(BinaryWriter writer, List<CardData> cards)
        {
            writer.Write(cards.Count);
            foreach (var card in cards)
            {
                writer.Write(card.id);
            }
        }

        /// <summary>
        /// Appends to the given list, so the list is expected to start empty.
        /// </summary>
        private static void ReadCards(BinaryReader reader, List<CardData> cards)
        {
            for (int n = reader.ReadInt32(); n > 0; n--)
            {
                cards.Add(CardsDB.Get(reader.ReadInt32()));
            }
        }
    }
}
