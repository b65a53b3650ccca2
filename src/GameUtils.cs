/*
 * Static helpers shared by the battle logic: random numbers, grid checks for placing units and
 * aiming, direction between cells, save-game reading and writing, MD5 digests, tutorial progress
 * stored as bits in account prefs, reward resolution, and applying unit upgrades. Tutorial
 * progress uses BYTES_PER_TUTORIAL pref bytes per tutorial, and the upgrade card lookup reads
 * coefficients from GameParameters. The helpers keep no state except the one shared random
 * generator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using SelroVan.Areas;
using SelroVan;
using SelroVan.GameData;

public static class GameUtils
{
    /// <summary>
    /// All three random helpers draw from this single generator, seeded once when the class is
    /// first used.
    /// </summary>
    private static readonly System.Random rnd = new System.Random();

    /// <summary>
    /// Returns 0 to max-1; a max of 0 returns 0.
    /// </summary>
    public static int Random(int max)
    {
        return rnd.Next(max);
    }
	
	/// <summary>
	/// min is inclusive and max exclusive: RandomRange(2, 5) yields 2, 3 or 4.
	/// </summary>
	public static int RandomRange(int min, int max)
    {
        return rnd.Next(min, max);
    }

    /// <summary>
    /// Scales a value in [0, 1) to [0, max).
    /// </summary>
    public static float Random(float max)
    {
        return max * (float) rnd.NextDouble();
    }

    /// <summary>
    /// Checks every cell the unit would cover if placed at cell. A null cell counts as outside the
    /// map, and cells already held by this same unit count as free.
    /// </summary>
    public static bool CanUnitOccupyCell(CellData cell, ServerUnit unit)
    {
        CellData[] occupiedCells = unit.GetOccupiedCells(cell);

        foreach (var cellData in occupiedCells)
        {
            if (cellData == null || (cellData.isBusy && cellData.occupant != unit))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Rejects only missing cells and cells that are busy with no occupant, so cells held by any
    /// unit, this one or others, are accepted.
    /// </summary>
    public static bool CanUnitOccupyCellIgnoreUnits(CellData cell, ServerUnit unit)
    {
        CellData[] occupiedCells = unit.GetOccupiedCells(cell);

        foreach (var cellData in occupiedCells)
        {
            if (cellData == null || (cellData.isBusy && cellData.occupant == null))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Chooses the axis with the larger difference, and a tie goes to the horizontal axis. From
    /// (2,2) to (3,5): dx=-1, dy=-3, so vertical and Up. From (2,2) to (4,0): dx=dy magnitude 2, so
    /// Right. The same cell gives Up.
    /// </summary>
    public static ServerUnit.Direction GetDirection(CellData from, CellData to)
    {
        int dx = from.i - to.i;
        int dy = from.j - to.j;
        if (Math.Abs(dx) < Math.Abs(dy))
            dx = 0;

        if (dx == 0)
        {
            if (to.j < from.j)
                return ServerUnit.Direction.Down;
            return ServerUnit.Direction.Up;
        }
        if (to.i < from.i)
            return ServerUnit.Direction.Left;
        return ServerUnit.Direction.Right;
    }

    /// <summary>
    /// The max test runs first, so if min is greater than max, a value above max returns max.
    /// </summary>
    public static T Clamp<T> (T value, T min, T max) where T : IComparable<T>
    {
        if (value.CompareTo(max) > 0)
            return max;
        if (value.CompareTo(min) < 0)
            return min;
        return value;
    }

    /// <summary>
    /// Offsets match GetDirection: Up is j+1, Down is j-1, Left is i-1, Right is i+1. An unknown
    /// direction returns null.
    /// </summary>
    public static CellData GetCellInDirection(CellMapData map, CellData cell, ServerUnit.Direction direction)
    {
        int i = cell.i;
        int j = cell.j;

        switch (direction)
        {
            case ServerUnit.Direction.Down:
                return map.GetCellData(i, j - 1);
            case ServerUnit.Direction.Up:
                return map.GetCellData(i, j + 1);
            case ServerUnit.Direction.Left:
                return map.GetCellData(i - 1, j);
            case ServerUnit.Direction.Right:
                return map.GetCellData(i + 1, j);
            default:
                return null;
        }
    }
    
    /// <summary>
    /// Sets up the card's area from each front cell in turn and returns at the first enemy cell
    /// that is inside that area and has a clear trace from the front cell. enemyCell is written
    /// only on success.
    /// </summary>
    public static bool CanAttack(ServerUnit unit, CellData unitCell, ServerUnit enemy, CardData card, ServerUnit.Direction direction, ref CellData enemyCell)
    {
        Area area = AreaFactory.Create(card.areaType);
        foreach (var cell in unit.GetFrontCells(unitCell))
        {
            area.Init(cell.i, cell.j, direction, card.MinRange(), card.MaxRange(), false);
            foreach (var enemyPosition in enemy.GetOccupiedCells())
            {
                if (!area.IsInside(enemyPosition.i, enemyPosition.j))
                    continue;

                if (!BulletTracer.Trace(cell.i, cell.j, enemyPosition.i, enemyPosition.j, unit.GetLevelData().map.IsShootable))
                    continue;

                enemyCell = enemyPosition;
                return true;
            }
        }

        return false;
    }



    /// <summary>
    /// With MAX_COMPANIONS_PER_MISSION = 2, a mission with a forced mate (forcedMateId &gt; 0)
    /// leaves 1 slot, otherwise 2.
    /// </summary>
    public static int GetMissionMatesCount(MissionData missionData)
    {
        return MAX_COMPANIONS_PER_MISSION + (missionData.forcedMateId > 0 ? -1 : 0);
    }

    public static long CurrentTime()
    {
        return DateTimeUtils.CurrentTimeInMillisUTC();
    }

    public static long TimeTillNextDay()
    {
        return DateTimeUtils.TimeTillNextDayUTC();
    }

    /// <summary>
    /// Creep groups are spawner ids offset by 100000, and GetSpawnerId reverses this: spawner 5
    /// maps to 100005.
    /// </summary>
    public static int GetCreepGroup(int spawnerId)
    {
        return 100000 + spawnerId;
    }

    public static int GetSpawnerId(int creepGroup)
    {
        return creepGroup - 100000;
    }

    public class SavedGameData
    {
        public int currentUnitId;
        public int diedHeroId;
        public bool isHeroRevived;
        public bool isGameEnded;
        public int winnerTeam;
        public bool needGenerateGameEndedEvent;
        public bool canUnitTurn;
    }

    /// <summary>
    /// The reads must follow the writing order exactly. The format byte is read first and passed to
    /// level.Load, and canUnitTurn exists only when the format is above 3, so older saves leave it
    /// false.
    /// </summary>
    public static SavedGameData LoadSavedGame(BinaryReader reader, LevelData level)
    {
        // load level data
        byte format = reader.ReadByte();
        level.Load(reader, format);

        // load battle state
        var res = new SavedGameData();
        res.currentUnitId = reader.ReadInt32();
        if (format > 3)
            res.canUnitTurn = reader.ReadBoolean();
        res.diedHeroId = reader.ReadInt32();
        res.isHeroRevived = reader.ReadBoolean();
        res.isGameEnded = reader.ReadBoolean();
        res.winnerTeam = reader.ReadInt32();
        res.needGenerateGameEndedEvent = reader.ReadBoolean();
        return res;
    }

    /// <summary>
    /// Closing the writer flushes it; MemoryStream.ToArray still returns the bytes after the stream
    /// is closed.
    /// </summary>
    public static byte[] CreateSaveGame(ServerGameLogic serverLogic)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        serverLogic.Save(writer);
        writer.Close();
        return stream.ToArray();
    }
	
	/// <summary>
	/// Allocates a copy one element longer and replaces the caller's reference, so each call costs
	/// O(n); a null array throws NullReferenceException.
	/// </summary>
	public static void AddToArray<T>(T item, ref T[] array)
    {
        var newArray = new T[array.Length + 1];
        Array.Copy(array, newArray, array.Length);
        newArray[newArray.Length - 1] = item;
        array = newArray;
    }

    public static byte[] CalculateMD5Hash(byte[] inputBytes)
	{
        var md5 = MD5.Create();
		return md5.ComputeHash(inputBytes);
	}

    /// <summary>
    /// Adds up the 16 MD5 bytes, so the result ranges from 0 to 4080.
    /// </summary>
    public static int CalculateMD5HashInt(byte[] inputBytes)
    {
        var md5 = MD5.Create();
        var hash = md5.ComputeHash(inputBytes);
        var sum = 0;
        foreach (var b in hash)
        {
            sum += b;
        }
        return sum;
    }

    /// <summary>
    /// Gives 32 uppercase hex characters, two per digest byte.
    /// </summary>
    public static string CalculateMD5HashString(byte[] inputBytes)
    {
        var md5 = MD5.Create();
        var hash = md5.ComputeHash(inputBytes);
        var stringBuilder = new System.Text.StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            stringBuilder.Append(hash[i].ToString("X2"));
        }
        return stringBuilder.ToString();
    }

    public static void SetTutorialCompleted(AccountData account, int tutorialIndex)
    {
        SetTutorialPhaseCompleted(account, tutorialIndex, -1, true);
    }

    /// <summary>
    /// phaseIndex is shifted by 1 so that -1, the whole tutorial, uses bit 0, and phases 0 to 22
    /// use bits 1 to 23. Tutorial 2, phase 9 gives bit 10, pref byte 2*3+10/8 = 7, bit 10%8 = 2.
    /// </summary>
    public static void SetTutorialPhaseCompleted(AccountData account, int tutorialIndex, int phaseIndex, bool complete = true)
    {
        phaseIndex += 1;
        if (tutorialIndex < 0 || tutorialIndex > 16
            || phaseIndex < 0 || phaseIndex > 23)
            throw new Exception("Wrong parameters: tutorialIndex=" + tutorialIndex + ", phaseIndex=" + phaseIndex);

        int prefIndex = tutorialIndex * BYTES_PER_TUTORIAL + phaseIndex / 8;

        byte b = account.GetPref(prefIndex);
        // Sets the bit to mark the phase completed and clears it otherwise; other bits in the byte
        // are kept.
        if (complete)
            b |= (byte)((byte) 1 << (phaseIndex % 8));
        else
            b &= (byte)~((byte)1 << (phaseIndex % 8));
        account.SetPref(prefIndex, b);
    }

    public static bool IsTutorialCompleted(AccountData account, int tutorialIndex)
    {
        return IsTutorialPhaseCompleted(account, tutorialIndex, -1);
    }

    /// <summary>
    /// Uses the same index and bit mapping as SetTutorialPhaseCompleted, so the two must stay in
    /// step.
    /// </summary>
    public static bool IsTutorialPhaseCompleted(AccountData account, int tutorialIndex, int phaseIndex)
    {
        phaseIndex += 1;
        if (tutorialIndex < 0 || tutorialIndex > 16
            || phaseIndex < 0 || phaseIndex > 23)
            throw new Exception("Wrong parameters: tutorialIndex=" + tutorialIndex + ", phaseIndex=" + phaseIndex);

        int prefIndex = tutorialIndex * BYTES_PER_TUTORIAL + phaseIndex / 8;
        byte b = account.GetPref(prefIndex);
        return (b & ((byte)1 << (phaseIndex % 8))) != 0;
    }

    /// <summary>
    /// Both arrays are optional, and GetReward leaves a part null when it has nothing to put there.
    /// </summary>
    [SendableClass]
    public class CashAndCardsReward
    {
        [Data(code = 0, isOptional = true)]
        public int[] cash;

        [Data(code = 1, isOptional = true)]
        public int[] cards;
    }

    /// <summary>
    /// Resolves the reward's random factors, collects cards in order, and adds cash into per-index
    /// totals. Returns null when there are no cards and no non-zero cash.
    /// </summary>
    public static CashAndCardsReward GetReward(int rewardId, AccountData account)
    {
        var cards = new List<int>();
        var cash = OperationsCalculator.CreateCashArray(0, 0, 0, 0, 0);
        var hasCash = false;
        var rewards = RewardManager.ResolveRandomFactors(RewardsDB.GetRewards(rewardId), account);
        foreach (var item in rewards)
        {
            if (item.IsCard())
            {
                cards.Add(item.GetCard(account));
            }
            else if (item.IsCash())
            {
                var cashIndex = item.GetCashIndex();
                cash[cashIndex] += item.value;
                hasCash |= item.value != 0;
            }
        }

        CashAndCardsReward reward = null;
        if (hasCash)
            reward = new CashAndCardsReward { cash = cash };

        if (cards.Count > 0)
        {
            if (reward == null)
                reward = new CashAndCardsReward();
            reward.cards = cards.ToArray();
        }
        return reward;
    }

    /// <summary>
    /// Whole days counted by the same millisecond clock, at 86,400,000 ms per day.
    /// </summary>
    public static int CurrentDay()
    {
        return (int) (CurrentTime() / 86400000L);
    }

    /// <summary>
    /// Units with no player type get nothing. Mates other than the forced mate first get upgrades
    /// for their own target type, and then every player unit gets the hero target type's upgrades.
    /// </summary>
    public static void ApplyUpgrades(AccountData.ArmorType heroArmor, IEnumerable<int> upgrades, ServerUnit unit)
    {
        if (unit.playerUnitType != AccountData.PlayerUnits.None && unit.playerUnitType != AccountData.PlayerUnits.ForcedMate
            && unit.playerUnitType != AccountData.PlayerUnits.Hero)
        {
            ApplyUpgrades(heroArmor, upgrades, AccountData.GetUnitTargetType(unit.playerUnitType), unit);
        }

        if (unit.playerUnitType != AccountData.PlayerUnits.None)
        {
            ApplyUpgrades(heroArmor, upgrades, AccountData.GetUnitTargetType(AccountData.PlayerUnits.Hero), unit);
        }
    }

    /// <summary>
    /// For HeroGenetic, upgrades for the hero's armor type are applied first, and then the loop
    /// applies those matching upgradeType itself.
    /// </summary>
    private static void ApplyUpgrades(AccountData.ArmorType heroArmor, IEnumerable<int> upgrades, 
                                      UpgradeData.TargetType upgradeType, ServerUnit unit)
    {
        if (upgradeType == UpgradeData.TargetType.HeroGenetic)
        {
            ApplyUpgrades(heroArmor, upgrades, AccountData.GetArmorUpgradeType(heroArmor), unit);
        }

        foreach (var upgradeId in upgrades)
        {
            var upgrade = UpgradesDB.Get(upgradeId);
            if (!upgrade.IsValidFor(unit, upgradeType)) continue;

            upgrade.Apply(unit);
        }
    }

    /// <summary>
    /// Moves levelDiff/coeff steps along the greaterCardId chain and stops early at id 0. Required
    /// 3, unit level 10, coeff 2 gives diff 7, so 3 steps. A coefficient of 0 throws
    /// DivideByZeroException.
    /// </summary>
    public static CardData GetUpgradeCardForUnit(int requiredLevel, int unitLevel, int cardId)
    {
        var card = CardsDB.Get(cardId);
        var levelDiff = unitLevel - requiredLevel;
        levelDiff = Clamp(levelDiff, 0, Int32.MaxValue);
        int coeff = GameParameters.mateCardUpgradeCoeff;
        if (unitLevel >= GameParameters.mateCardUpgradeLevelCoeff)
            coeff = GameParameters.mateCardUpgradeCoeff2;
        for (int i = levelDiff / coeff; i > 0 && card.greaterCardId != 0; i--, card = CardsDB.Get(card.greaterCardId))
        {
        }
        return card;
    }

    /// <summary>
    /// 3 bytes give 24 bits per tutorial, which matches the phase limit of 23 after the shift.
    /// </summary>
    private const int BYTES_PER_TUTORIAL = 3;

    public const int MAX_COMPANIONS_PER_MISSION = 2;
}
