using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelroVan.Utils;

namespace SelroVan.GameData
{
	/// <summary>
	/// The player's account: cash, owned cards, one deck per armour, squad, mates, upgrades and
	/// progress. Its [Data] fields are what Write puts on a stream (through Serializer) and what the
	/// stream constructor reads back.
	/// Cash is five counters: 0 credits, 1 parts, 2 revive runes, 3 craft runes, 4 boosters.
	/// </summary>
	public partial class AccountData
	{
		public enum ArmorType { PowerArmor, Terminator, Scout }

		/// <summary>The five squad mates; mate i is PlayerUnits value i + 1.</summary>
		public enum Mate { Mate1, Mate2, Mate3, Mate4, Mate5 }

		public enum PlayerUnits { None = -1, Hero, Mate1, Mate2, Mate3, Mate4, Mate5, ForcedMate }

		public const int ARMORS_COUNT = 3;
		public const int MATES_COUNT = 5;
		public const int CASH_COUNT = 5;
		private const int PREFS_SIZE = 64;

		[SendableClass]
		public class AccountCard
		{
			[Data(code = 0)] public int cardId;
			[Data(code = 1)] public int count;
		}

		[SendableClass]
		public class DeckCard
		{
			[Data(code = 0)] public int cardId;
			[Data(code = 1)] public int count;
		}

		[SendableClass]
		public class AccountDeck
		{
			[Data(code = 0)] public List<DeckCard> cards = new List<DeckCard>();

			public int GetCardsCount()
			{
				return cards.Sum(c => c.count);
			}

			public int GetCount(int cardId)
			{
				DeckCard card = cards.FirstOrDefault(c => c.cardId == cardId);
				return card == null ? 0 : card.count;
			}

			/// <summary>Adds count copies (negative removes); a card whose count drops to 0 leaves.</summary>
			public void Change(int cardId, int count)
			{
				DeckCard card = cards.FirstOrDefault(c => c.cardId == cardId);
				if (card == null)
					cards.Add(card = new DeckCard {cardId = cardId});
				card.count += count;
				if (card.count <= 0)
					cards.Remove(card);
			}

			public Dictionary<int, int> ToCardsDictionary()
			{
				return cards.ToDictionary(c => c.cardId, c => c.count);
			}
		}

		[SendableClass]
		public class MateData
		{
			[Data(code = 0)] public int level;
			/// <summary>Milliseconds since 1970 UTC when the mate's rest ends; 0 means rested.</summary>
			[Data(code = 1)] public long timeWhenRested;

			public bool IsRested()
			{
				return timeWhenRested <= DateTimeUtils.CurrentTimeInMillisUTC();
			}
		}

		[Data(code = 0)] public int id;
		[Data(code = 1, isOptional = true)] public string name;
		[Data(code = 2)] public int[] cash = new int[CASH_COUNT];
		[Data(code = 3)] public int level;
		[Data(code = 4)] public int heroExperience;
		[Data(code = 5)] public Dictionary<int, AccountCard> cardsOwned = new Dictionary<int, AccountCard>();
		[Data(code = 6)] public AccountDeck[] decks = new AccountDeck[ARMORS_COUNT];
		[Data(code = 7)] public ArmorType selectedArmor;
		[Data(code = 8)] public PlayerUnits[] selectedMates = new PlayerUnits[0];
		[Data(code = 9)] public MateData[] matesData = new MateData[MATES_COUNT];
		[Data(code = 10)] public bool[] unlockedArmors = new bool[ARMORS_COUNT];
		[Data(code = 11)] public List<int> upgrades = new List<int>();
		[Data(code = 12)] public List<int> unlockedUpgrades = new List<int>();
		[Data(code = 13)] public List<int> completedMissions = new List<int>();
		[Data(code = 14)] public List<int> completedChallenges = new List<int>();
		[Data(code = 15)] public List<int> randomMissions = new List<int>();
		[Data(code = 16)] public List<int> craftGroups = new List<int>();
		[Data(code = 17)] public int pvpRating;
		[Data(code = 18)] public int legendaryLadderPlace;
		[Data(code = 19)] public int savedMissionId;
		[Data(code = 20)] public int daysInGame;
		[Data(code = 21)] public byte[] prefs = new byte[PREFS_SIZE];

		private bool _prefsChanged;

		public AccountData()
		{
			for (int i = 0; i < MATES_COUNT; i++)
				matesData[i] = new MateData();
		}

		public AccountData(Stream stream) : this()
		{
			Serializer.Load(this, new BinaryReader(stream));
		}

		public void Write(Stream stream)
		{
			var writer = new BinaryWriter(stream);
			Serializer.Save(this, writer);
			writer.Flush();
		}

		// ---- cash ---- //

		public void SetCash(int[] value)
		{
			Array.Copy(value, cash, Math.Min(value.Length, cash.Length));
			CashChanged();
		}

		public bool HasEnoughCash(int[] price)
		{
			for (int i = 0; i < price.Length; i++)
				if (price[i] > 0 && cash[i] < price[i])
					return false;
			return true;
		}

		/// <summary>Adds every counter; the operation type and id only label the change.</summary>
		public void AddCash(int[] value, AccountUtils.CashOperationType operationType = AccountUtils.CashOperationType.None, int operationId = 0)
		{
			for (int i = 0; i < value.Length; i++)
				cash[i] += value[i];
			CashChanged();
		}

		/// <summary>Takes the price off (a negative entry adds); callers check HasEnoughCash first.</summary>
		public void ChargeCash(int[] price, AccountUtils.CashOperationType operationType = AccountUtils.CashOperationType.None, int operationId = 0)
		{
			for (int i = 0; i < price.Length; i++)
				cash[i] -= price[i];
			CashChanged();
		}

		/// <summary>The lobby's listeners hear of a change of the player's cash.</summary>
		private void CashChanged()
		{
			if (this == ServerRequest.account && SingletonOneScene<LobbyLogic>.IsExists())
				SingletonOneScene<LobbyLogic>.Instance().FireAccountCashChanged();
		}

		// ---- cards and decks ---- //

		public AccountDeck GetDeck(ArmorType armorType)
		{
			return decks[(int) armorType] ?? (decks[(int) armorType] = new AccountDeck());
		}

		public int GetOwnedCount(int cardId)
		{
			AccountCard card;
			return cardsOwned.TryGetValue(cardId, out card) ? card.count : 0;
		}

		/// <summary>Most copies of the card any one deck holds, leaving out the deck of excludedArmor.</summary>
		public int HowManyCardsUsed(int cardId, int excludedArmor = -1)
		{
			int result = 0;
			for (int i = 0; i < decks.Length; i++)
				if (i != excludedArmor && decks[i] != null)
					result = Math.Max(result, decks[i].GetCount(cardId));
			return result;
		}

		// ---- squad ---- //

		public bool IsArmorUnlocked(ArmorType armorType)
		{
			return unlockedArmors[(int) armorType];
		}

		public MateData GetMateData(Mate mate)
		{
			return matesData[(int) mate];
		}

		public MateData GetMateData(PlayerUnits unit)
		{
			return matesData[unit - PlayerUnits.Mate1];
		}

		/// <summary>A mate with level 0 has not joined the squad yet.</summary>
		public bool IsMateUnlocked(Mate mate)
		{
			return GetMateData(mate).level > 0;
		}

		public bool IsMateUnlocked(PlayerUnits unit)
		{
			return GetMateData(unit).level > 0;
		}

		public static PlayerUnits MateToPlayerUnit(Mate mate)
		{
			return PlayerUnits.Mate1 + (int) mate;
		}

		/// <summary>Mate 4 wears scout armour, mate 5 terminator armour, the others power armour.</summary>
		public static ArmorType GetMateArmorType(Mate mate)
		{
			return mate == Mate.Mate4 ? ArmorType.Scout : mate == Mate.Mate5 ? ArmorType.Terminator : ArmorType.PowerArmor;
		}

		/// <summary>The unit data row: the hero's follows the selected armour, each mate has its own.</summary>
		public int GetPlayerUnitDataId(PlayerUnits unit)
		{
			switch (unit)
			{
				case PlayerUnits.Hero:
					return selectedArmor == ArmorType.Terminator ? GameParameters.prefabTerminator
						: selectedArmor == ArmorType.Scout ? GameParameters.prefabScout : GameParameters.prefabPowerArmor;
				case PlayerUnits.Mate1: return GameParameters.mate1Prefab;
				case PlayerUnits.Mate2: return GameParameters.mate2Prefab;
				case PlayerUnits.Mate3: return GameParameters.mate3Prefab;
				case PlayerUnits.Mate4: return GameParameters.mate4Prefab;
				case PlayerUnits.Mate5: return GameParameters.mate5Prefab;
			}
			return 0;
		}

		// ---- upgrades ---- //

		/// <summary>Mates' upgrade targets follow HeroGenetic, one per mate.</summary>
		public static UpgradeData.TargetType MateToTarget(Mate mate)
		{
			return UpgradeData.TargetType.HeroGenetic + 1 + (int) mate;
		}

		public static UpgradeData.TargetType GetUnitTargetType(PlayerUnits unit)
		{
			return unit == PlayerUnits.Hero ? UpgradeData.TargetType.HeroGenetic : MateToTarget((Mate) (unit - PlayerUnits.Mate1));
		}

		public static UpgradeData.TargetType GetArmorUpgradeType(ArmorType armorType)
		{
			return (UpgradeData.TargetType) armorType;
		}

		public UpgradeData.TargetType GetArmorUpgradeType()
		{
			return GetArmorUpgradeType(selectedArmor);
		}

		/// <summary>Hero targets go by the account level, mate targets by the mate's level.</summary>
		public int GetLevelOf(UpgradeData.TargetType targetType)
		{
			return targetType > UpgradeData.TargetType.HeroGenetic
				? matesData[targetType - UpgradeData.TargetType.HeroGenetic - 1].level : level;
		}

		public bool IsSuitable(UpgradeSlotData slot, UpgradeData.TargetType targetType)
		{
			return GetLevelOf(targetType) >= slot.level;
		}

		/// <summary>A slot holds an upgrade and its pair; unlocking one unlocks the slot.</summary>
		public bool IsUpgradeSlotUnlocked(int upgradeId)
		{
			return unlockedUpgrades.Contains(upgradeId) || unlockedUpgrades.Contains(UpgradesDB.GetPairedUpgrade(upgradeId));
		}

		public bool IsUpgradeSelected(int upgradeId)
		{
			return upgrades.Contains(upgradeId);
		}

		public bool HasAvailableUpgradeSlots(UpgradeData.TargetType targetType)
		{
			return UpgradesDB.Iterator().Any(u => u.targetType == targetType && !IsUpgradeSlotUnlocked(u.id)
			                                      && UpgradeSlotsDB.Get(u) != null && IsSuitable(UpgradeSlotsDB.Get(u), targetType));
		}

		// ---- progress ---- //

		public bool IsHeroReachedMaxLevel()
		{
			return level >= GameParameters.heroMaxLevel;
		}

		public bool IsChallengeCompleted(int challengeId)
		{
			return completedChallenges.Contains(challengeId);
		}

		/// <summary>Side missions are always open; a main mission opens once the one before it in the chain is done.</summary>
		public bool IsMissionAvailable(MissionData mission)
		{
			if (!mission.isMainMission)
				return true;
			List<int> chain = MissionsDB.GetMissionsChain();
			int index = chain.IndexOf(mission.id);
			return index <= 0 || completedMissions.Contains(chain[index - 1]);
		}

		/// <summary>The group with the highest required rating the rating reaches.</summary>
		public static PvpGroupData GetPvpGroup(int rating)
		{
			PvpGroupData result = null;
			foreach (PvpGroupData group in PvpGroupsDB.Iterator())
				if (group.requiredRating <= rating && (result == null || group.requiredRating > result.requiredRating))
					result = group;
			return result;
		}

		/// <summary>Gems between the rating's group and the next one (one per 100 points); -1 in the top group.</summary>
		public static int GetPvpGroupRatingScoresCount(int rating)
		{
			int from = GetPvpGroup(rating).requiredRating;
			PvpGroupData next = PvpGroupsDB.Iterator().Where(g => g.requiredRating > from).OrderBy(g => g.requiredRating).FirstOrDefault();
			return next == null ? -1 : (next.requiredRating - from) / 100;
		}

		public static bool IsLowPvpGroup(int rating)
		{
			return GetPvpGroup(rating).id <= GameParameters.pvpMinimumGroupId;
		}

		// ---- client prefs (tutorial flags) ---- //

		public byte GetPref(int index)
		{
			return index < prefs.Length ? prefs[index] : (byte) 0;
		}

		public void SetPref(int index, byte value)
		{
			if (index >= prefs.Length)
				Array.Resize(ref prefs, index + 1);
			_prefsChanged |= prefs[index] != value;
			prefs[index] = value;
		}

		/// <summary>The prefs once after they changed (to send with the next request), else null.</summary>
		public byte[] GetPrefsIfChanged()
		{
			if (!_prefsChanged)
				return null;
			_prefsChanged = false;
			return prefs;
		}
	}
}
