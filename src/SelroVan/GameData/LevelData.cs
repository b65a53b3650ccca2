/*
 * Holds one battle's board: its cells, its units, its spawners and its quest manager. SpawnUnit
 * gives each new unit the next id from a counter, places it, adds it to the list and announces it.
 * SendGameEvent passes every event to the quests first, then to the client listener, then to the
 * server logic. Spawn acts only when a ServerGameLogic was passed to the constructor. Save and
 * Load write and read the counter, cells, units and spawners in one fixed order, so a change to
 * either must be made in both.
 */
using System.Collections.Generic;
using System.IO;
using SelroVan.AI;
using SelroVan.Events;
using SelroVan.GameEvents;
using SelroVan.QuestEvents;

namespace SelroVan.GameData
{
    /// <summary>
    /// A spawner: the cells it puts units on and the units it brings when a quest sets it off; a unit
    /// is { unit data id, team, level, AI behaviour, deck card ids... }.
    /// </summary>
    public class SpawnerData
    {
        public int questObjectId;
        /// <summary>
        /// Each entry is an {i, j} pair passed to map.GetCellData; Spawn tries these cells in a
        /// rotated order for each unit.
        /// </summary>
        public List<int[]> cells = new List<int[]>();
        /// <summary>
        /// Spawn reads indexes 0 to 3 of each entry and treats every index from 4 to the end as a
        /// card id, so an entry must hold at least four values.
        /// </summary>
        public List<int[]> units = new List<int[]>();
    }

    /// <summary>
    /// The battle board: cells, units, spawners and quests. On the server it belongs to a ServerGameLogic and
    /// passes every game event to the quests and to the logic.
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// GetDifficultyLevel casts an int to this enum, so 0 is Easy, 1 Normal and 2 Hard.
        /// </summary>
        public enum Difficulty { Easy, Normal, Hard }

        public enum SpecialParameters { Random, Difficulty, EnemiesCount, RandomNumber }

        /// <summary>An enemy this close (in steps) aggroes a unit.</summary>
        public const int AGGRO_DISTANCE = 5;

        /// <summary>
        /// Load replaces this map with an empty one before it reads the saved cells.
        /// </summary>
        public CellMapData map = new CellMapData();
        public List<ServerUnit> units = new List<ServerUnit>();
        public List<SpawnerData> spawners = new List<SpawnerData>();
        public QuestEventManager questEventManager;

        public bool IsArena()
        {
            return questEventManager != null && questEventManager.IsArena();
        }

        public bool IsSkullsArena()
        {
            return questEventManager != null && questEventManager.IsSkullsArena();
        }
        /// <summary>
        /// True exactly when a ServerGameLogic was given; Spawn returns at once when it is false.
        /// </summary>
        public readonly bool isServerSide;
        private readonly ServerGameLogic _serverLogic;
        /// <summary>
        /// Starts at 1 and rises by one for each SpawnUnit. It is saved and restored, so units made
        /// after a load get ids that differ from the loaded ones.
        /// </summary>
        private int _nextUnitId = 1;

        public LevelData(ServerGameLogic serverLogic = null)
        {
            _serverLogic = serverLogic;
            isServerSide = serverLogic != null;
        }

        public ServerGameLogic GetServerLogic()
        {
            return _serverLogic;
        }

        public Difficulty GetDifficultyLevel()
        {
            // With no server logic, the static ServerRequest.difficulty is used instead.
            return (Difficulty)(_serverLogic != null ? _serverLogic.difficulty : ServerRequest.difficulty);
        }

        public bool IsHuman(int team)
        {
            bool human;
            // A team missing from the humanity map counts as not human, and with no server logic
            // every team does.
            return _serverLogic != null && _serverLogic.GetTeamsHumanity().TryGetValue(team, out human) && human;
        }

        public bool IsPvp()
        {
            return _serverLogic != null && _serverLogic.isPvp;
        }

        public ServerUnit FindUnit(int id)
        {
            // Returns the first unit with that id, or null when there is none.
            return units.Find(u => u.id == id);
        }

        /// <summary>The live unit standing on the cell, or null.</summary>
        public ServerUnit FindUnit(CellData cell)
        {
            return cell != null && cell.occupant != null && !cell.occupant.IsDead() ? cell.occupant : null;
        }

        public int GetEnemiesCount()
        {
            // On the client IsHuman is always false, so every live, targetable unit is counted,
            // whatever its team.
            return units.FindAll(u => !u.IsDead() && u.IsTargetable() && !IsHuman(u.team)).Count;
        }

        /// <summary>Once aggroed (hurt, or an enemy came near) a unit stays aggroed.</summary>
        public bool IsUnitAggred(ServerUnit unit)
        {
            // The search runs only while the flag is false, and a true result is stored and never
            // cleared. An enemy 5 steps away aggroes the unit; one 6 steps away does not.
            if (!unit.isAggred)
                unit.isAggred = units.Exists(u => u.team != unit.team && !u.IsDead() && u.IsTargetable()
                    && AI.AIUtils.Distance(u.GetCell(), unit.GetCell()) <= AGGRO_DISTANCE);
            return unit.isAggred;
        }

        public ServerUnit SpawnUnit(ServerUnit owner, int unitDataId, int team, CellData cell, ServerUnit.Direction direction, int level)
        {
            // The id is read before the counter rises, so the first unit of a fresh level gets 1.
            // A unit with an owner is made a Pet.
            var unit = new ServerUnit(this, _nextUnitId++, unitDataId, team, owner != null ? ServerUnit.UnitType.Pet : ServerUnit.UnitType.Normal);
            unit.owner = owner;
            unit.direction = direction;
            unit.unitLevel = level;
            // The unit is placed and listed before UnitCreated is sent, so every listener finds it
            // on its cell and in units.
            unit.SetCell(cell);
            units.Add(unit);
            SendGameEvent(new GameUnitEvent(GameEventType.UnitCreated, unit));
            return unit;
        }

        /// <summary>Brings the spawner's units, each onto the first free spawner cell from its own index on.</summary>
        public void Spawn(int spawnerId)
        {
            // the client's copy gets the units the server brings by their spawn events
            if (!isServerSide)
                return;
            // spawnerId is an index into spawners; an index out of range makes the List throw.
            var spawner = spawners[spawnerId];
            for (int unitIndex = 0; unitIndex < spawner.units.Count; unitIndex++)
            {
                for (int n = 0; n < spawner.cells.Count; n++)
                {
                    // The search starts at the unit's own index and wraps around. With 3 cells,
                    // unit 1 tries cells 1, 2, 0 and unit 4 tries 1, 2, 0 as well. When every cell
                    // is missing or busy, the unit is skipped and no event is sent.
                    int cellIndex = (unitIndex + n) % spawner.cells.Count;
                    var cell = map.GetCellData(spawner.cells[cellIndex][0], spawner.cells[cellIndex][1]);
                    if (cell == null || cell.isBusy)
                        continue;
                    var data = spawner.units[unitIndex];
                    var unit = SpawnUnit(null, data[0], data[1], cell, ServerUnit.Direction.Down, data[2]);
                    unit.aiBehavior = (Brain.BehaviorType)data[3];
                    for (int c = 4; c < data.Length; c++)
                        unit.GetDeck().Add(CardsDB.Get(data[c]));
                    if (_serverLogic != null)
                        _serverLogic.AddTriggeredEvent(new SpawnEvent(unit.id, 0, unit.unitLevel, spawnerId, cellIndex, unitIndex, cell.i, cell.j));
                    // Stops at the first free cell, so each unit is spawned once at most.
                    break;
                }
            }
        }

        public void CheckAndApplySpawnUnit(ServerUnit user, ServerUnit spawned)
        {
            // Loops over an array copy of the buffs, so a buff that changes the buff list does not
            // break the loop.
            foreach (var buff in user.GetBuffs().ToArray())
                buff.CheckAndApplySpawnUnits(spawned);
        }

        /// <summary>The owner's grenades go off: each dies and its death card is played.</summary>
        public void CheckGrenades(ServerUnit owner)
        {
            // FindAll builds the list before any unit is killed, so Kill cannot change the
            // collection being looped over.
            foreach (var unit in units.FindAll(u => u.owner == owner && u.IsGrenade() && !u.IsDead()))
                unit.Kill(null);
            // Deaths are processed once, after every grenade has been killed.
            if (_serverLogic != null)
                _serverLogic.ProcessDeaths(null);
        }

        /// <summary>The client's copy hands its game events (its quests' messages) to the scene.</summary>
        public System.Action<GameEvent> gameEventListener;

        /// <summary>
        /// The quests see the event first, then the client listener, then the server logic. Each
        /// receiver is skipped when it is null.
        /// </summary>
        public void SendGameEvent(GameEvent e)
        {
            if (questEventManager != null)
                questEventManager.OnGameEvent(e);
            if (gameEventListener != null)
                gameEventListener(e);
            if (_serverLogic != null)
                _serverLogic.OnGameEvent(e);
        }

        public void Save(BinaryWriter writer)
        {
            // Write order: unit-id counter, cells, units, spawners. Load reads them back in the
            // same order.
            writer.Write(_nextUnitId);
            // Copies map.cells into a list, so the count written is the number of cells that
            // follow.
            var cells = new List<CellData>(map.cells);
            writer.Write(cells.Count);
            foreach (var cell in cells)
                cell.Save(writer);
            writer.Write(units.Count);
            foreach (var unit in units)
                unit.Save(writer);
            writer.Write(spawners.Count);
            foreach (var spawner in spawners)
            {
                writer.Write(spawner.questObjectId);
                // The format is the list count, then each array's length followed by its values.
                // ReadArrays reads exactly this.
                WriteArrays(writer, spawner.cells);
                WriteArrays(writer, spawner.units);
            }
        }

        private static void WriteArrays(BinaryWriter writer, List<int[]> arrays)
        {
            writer.Write(arrays.Count);
            foreach (var array in arrays)
            {
                writer.Write(array.Length);
                foreach (var value in array)
                    writer.Write(value);
            }
        }

        private static List<int[]> ReadArrays(BinaryReader reader)
        {
            var arrays = new List<int[]>();
            // A zero or negative count gives an empty list.
            for (int n = reader.ReadInt32(); n > 0; n--)
            {
                var array = new int[reader.ReadInt32()];
                for (int k = 0; k < array.Length; k++)
                    array[k] = reader.ReadInt32();
                arrays.Add(array);
            }
            return arrays;
        }

        public void Load(BinaryReader reader, byte format)
        {
            // Old cells and units are dropped before reading. Spawners are cleared further on,
            // just before their own section.
            map = new CellMapData();
            units.Clear();
            _nextUnitId = reader.ReadInt32();
            for (int n = reader.ReadInt32(); n > 0; n--)
                map.Add(CellData.Load(reader));
            // Owners are linked only after every unit has been read, because an owner may come
            // later in the list. An owner id that matches no unit leaves owner null.
            var owners = new Dictionary<ServerUnit, int>();
            for (int n = reader.ReadInt32(); n > 0; n--)
            {
                int ownerId;
                var unit = ServerUnit.Load(reader, this, out ownerId);
                units.Add(unit);
                owners[unit] = ownerId;
            }
            foreach (var pair in owners)
                pair.Key.owner = FindUnit(pair.Value);
            spawners.Clear();
            for (int n = reader.ReadInt32(); n > 0; n--)
                spawners.Add(new SpawnerData { questObjectId = reader.ReadInt32(), cells = ReadArrays(reader), units = ReadArrays(reader) });
        }
    }
}
