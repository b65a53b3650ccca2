/*
 * Holds the game's tuning values as public static int fields, each tagged with a DataAttribute
 * key, and fills them by key from table rows or a binary stream. The static constructor finds
 * every tagged public field and maps its key to that field. Table rows, through the IDatabase
 * AddItem, and stream entries, through Load, both go through one private AddItem, which writes the
 * value into the matching field or logs an error for an unknown key. Save writes the current value
 * of every mapped field. GetArmorFreeDeckId keeps a lazily built array of free deck ids that Clear
 * drops.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using SelroVan.GameData;

/// <summary>
/// Values live in static fields, so every instance of this class reads and writes the same data,
/// and the IDatabase members act only on that shared state.
/// </summary>
public class GameParameters : IDatabase
{

	// ---- constants ---- //

	[DataAttribute(name = "min_deck_size")]
	public static int minDeckSize;
		
	/// <summary>
	/// Each field takes its value from the entry whose name matches its attribute key, so renaming
	/// a key changes which entry it reads, while renaming the field changes nothing.
	/// </summary>
	[DataAttribute(name = "max_deck_size")]
	public static int maxDeckSize;

	[DataAttribute(name = "max_hand_size")]
	public static int maxHandSize;

	/// <summary>
	/// The five mate prefab values are independent fields; nothing in this class groups them into
	/// an array.
	/// </summary>
	[DataAttribute(name = "mate1_prefab")]
	public static int mate1Prefab;
	
	[DataAttribute(name = "mate2_prefab")]
	public static int mate2Prefab;
		
	[DataAttribute(name = "mate3_prefab")]
	public static int mate3Prefab;
		
	[DataAttribute(name = "mate4_prefab")]
	public static int mate4Prefab;
		
	[DataAttribute(name = "mate5_prefab")]
	public static int mate5Prefab;

	[DataAttribute(name = "prefab_powerarmor")]
	public static int prefabPowerArmor;

	[DataAttribute(name = "prefab_terminator")]
	public static int prefabTerminator;

	[DataAttribute(name = "prefab_scout")]
	public static int prefabScout;

	/// <summary>
	/// These three values are copied into the free deck cache the first time GetArmorFreeDeckId
	/// runs.
	/// </summary>
	[DataAttribute(name = "free_deck_powerarmor")]
	public static int freeDeckPowerArmor;
	
	[DataAttribute(name = "free_deck_terminator")]
	public static int freeDeckTerminator;

	[DataAttribute(name = "free_deck_scout")]
	public static int freeDeckScout;

	[DataAttribute(name = "craft1_cost")]
	public static int craft1Cost;

	[DataAttribute(name = "craft2_cost")]
	public static int craft2Cost;

	[DataAttribute(name = "craft3_cost")]
	public static int craft3Cost;
	
	[DataAttribute(name = "craft4_cost")]
	public static int craft4Cost;

	[DataAttribute(name = "booster_cards_count")]
	public static int boosterCardsCount;

	[DataAttribute(name = "random_missions_per_chapter")]
	public static int randomMissionsPerChapter;

	/// <summary>
	/// The five booster pack counts here line up by number with the five booster pack prices
	/// further down.
	/// </summary>
	[DataAttribute(name = "boosters_pack1_count")]
	public static int boostersPack1Count;

	[DataAttribute(name = "boosters_pack2_count")]
	public static int boostersPack2Count;

	[DataAttribute(name = "boosters_pack3_count")]
	public static int boostersPack3Count;

	[DataAttribute(name = "boosters_pack4_count")]
	public static int boostersPack4Count;

	[DataAttribute(name = "boosters_pack5_count")]
	public static int boostersPack5Count;

	/// <summary>
	/// The stored key ends in "count" while the field name ends in "Size"; lookups go by the key.
	/// </summary>
	[DataAttribute(name = "craft_runes_pack1_count")]
	public static int craftRunesPack1Size;

	[DataAttribute(name = "craft_runes_pack2_count")]
	public static int craftRunesPack2Size;

	[DataAttribute(name = "craft_runes_pack3_count")]
	public static int craftRunesPack3Size;

	[DataAttribute(name = "revive_runes_pack1_count")]
	public static int reviveRunesPack1Size;

	[DataAttribute(name = "revive_runes_pack2_count")]
	public static int reviveRunesPack2Size;

	[DataAttribute(name = "revive_runes_pack3_count")]
	public static int reviveRunesPack3Size;

	[DataAttribute(name = "boosters_pack1_price")]
	public static int boostersPack1Price;

	[DataAttribute(name = "boosters_pack2_price")]
	public static int boostersPack2Price;

	[DataAttribute(name = "boosters_pack3_price")]
	public static int boostersPack3Price;

	[DataAttribute(name = "boosters_pack4_price")]
	public static int boostersPack4Price;

	[DataAttribute(name = "boosters_pack5_price")]
	public static int boostersPack5Price;

	[DataAttribute(name = "craft_runes_pack1_price")]
	public static int craftRunesPack1Price;

	[DataAttribute(name = "craft_runes_pack2_price")]
	public static int craftRunesPack2Price;

	[DataAttribute(name = "craft_runes_pack3_price")]
	public static int craftRunesPack3Price;

	[DataAttribute(name = "revive_runes_pack1_price")]
	public static int reviveRunesPack1Price;

	[DataAttribute(name = "revive_runes_pack2_price")]
	public static int reviveRunesPack2Price;

	[DataAttribute(name = "revive_runes_pack3_price")]
	public static int reviveRunesPack3Price;

	[DataAttribute(name = "tutorial_mission_id")]
	public static int tutorialMissionId;

	[DataAttribute(name = "disassemble_card_coeff")]
	public static int disassembleCardCoeff;

	[DataAttribute(name = "upgrade_card_coeff")]
	public static int upgradeCardCoeff;

	[DataAttribute(name = "rage_health_percent")]
	public static int rageHealthPercent;

	[DataAttribute(name = "mate_rest_time_coeff1")]
	public static int mateRestTimeCoeff1;

	[DataAttribute(name = "mate_rest_time_coeff2")]
	public static int mateRestTimeCoeff2;

	[DataAttribute(name = "mate_rest_time_level_coeff1")]
	public static int mateRestTimeLevelCoeff1;

	[DataAttribute(name = "armor_unlock_price")]
	public static int armorUnlockPrice;

	[DataAttribute(name = "addon_unlock_price")]
	public static int addonUnlockPrice;

	[DataAttribute(name = "instant_rest_price_coeff")]
	public static int instantRestPricesCoeff;

	[DataAttribute(name = "instant_rest_price_step")]
	public static int instantRestPricesStep;

	[DataAttribute(name = "mate_level_up_price_coeff")]
	public static int mateLevelUpPriceCoeff;

	[DataAttribute(name = "hero_max_level")]
	public static int heroMaxLevel;

	[DataAttribute(name = "mate_max_level")]
	public static int mateMaxLevel;

	/// <summary>
	/// accountCash0 through accountCash4 take the keys account_credits, account_parts,
	/// account_life_runes, account_iron_runes and account_boosters, in that order.
	/// </summary>
	[DataAttribute(name = "account_credits")]
	public static int accountCash0;

	[DataAttribute(name = "account_parts")]
	public static int accountCash1;

	[DataAttribute(name = "account_life_runes")]
	public static int accountCash2;

	[DataAttribute(name = "account_iron_runes")]
	public static int accountCash3;

	[DataAttribute(name = "account_boosters")]
	public static int accountCash4;

	[DataAttribute(name = "account_exp")]
	public static int accountXp;

	[DataAttribute(name = "mate_card_upgrade_level_coeff")]
	public static int mateCardUpgradeLevelCoeff;

	[DataAttribute(name = "mate_card_upgrade_coeff")]
	public static int mateCardUpgradeCoeff;

	[DataAttribute(name = "mate_card_upgrade_coeff2")]
	public static int mateCardUpgradeCoeff2;

	/// <summary>
	/// Despite the constant-style names, these three are ordinary mutable statics and are set by
	/// the loader like every other field.
	/// </summary>
	[DataAttribute(name = "rate_us_days_until_prompt")]
	public static int DAYS_UNTIL_PROMPT;
			
	[DataAttribute(name = "rate_us_uses_until_prompt")]
	public static int USES_UNTIL_PROMPT;
		
	[DataAttribute(name = "rate_us_days_until_remind")]
	public static int DAYS_BEFORE_REMINDING;

	[DataAttribute(name = "free_cards_deck_id")]
	public static int freeCardsDeckId;

	[DataAttribute(name = "pvp_turn_time")]
	public static int  pvpTurnTime;

	[DataAttribute(name = "pvp_afk_turn_time")]
	public static int  pvpAfkTurnTime;

	[DataAttribute(name = "promo_site_reward_id")]
	public static int promoSiteRewardId;

	[DataAttribute(name = "level_up_boosters_count")]
	public static int levelUpBoostersCount;

	[DataAttribute(name = "pvp_minimum_group_id")]
	public static int pvpMinimumGroupId;

	[DataAttribute(name = "pvp_max_start_waiting_time")]
	public static int pvpMaxStartWaitingTime;
		
	[DataAttribute(name = "pvp_max_turns_skip")]
	public static int pvpMaxTurnsSkip;
		
	[DataAttribute(name = "pvp_max_rating_change")]
	public static int pvpMaxRatingChange;
	
	[DataAttribute(name = "pvp_max_groups_range")]
	public static int pvpMaxGroupsRange;

	[DataAttribute(name = "pvp_max_mmr_range")]
	public static int pvpMaxMmrRange;

	[DataAttribute(name = "pvp_max_matchmaking_time")]
	public static int pvpMaxMatchMakingTime;

	[DataAttribute(name = "pvp_matchmaking_radius_grow_time")]
	public static int pvpMatchMakingRadiusGrowTime;

	[DataAttribute(name = "pvp_matchmaking_max_radius")]
	public static int pvpMatchMakingMaxRadius;

	[DataAttribute(name = "pvp_matchmaking_offset_right_max")]
	public static int pvpMatchMakingOffsetRightMax;

	[DataAttribute(name = "pvp_matchmaking_offset_left_max")]
	public static int pvpMatchMakingOffsetLeftMax;

	[DataAttribute(name = "pvp_matchmaking_abs_streak_max")]
	public static int pvpMatchMakingAbsStreakMax;

	[DataAttribute(name = "pvp_matchmaking_bot_koeff_from_x1000")]
	public static int pvpMatchMakingBotKoeffFromX1000;

	[DataAttribute(name = "pvp_matchmaking_bot_koeff_to_x1000")]
	public static int pvpMatchMakingBotKoeffToX1000;

	[DataAttribute(name = "pvp_matchmaking_fail_koeff_from_x1000")]
	public static int pvpMatchMakingFailKoeffFromX1000;

	[DataAttribute(name = "pvp_matchmaking_fail_koeff_to_x1000")]
	public static int pvpMatchMakingFailKoeffToX1000;

	[DataAttribute(name = "max_mate_level_available")]
	public static int maxMateLevelAvailable;

	/// <summary>
	/// Optional fields without an initializer stay 0 until an entry for their key arrives.
	/// </summary>
	[DataAttribute(name = "rewarded_video_reward_id", isOptional = true)]
	public static int rewardedVideoRewardId;

	[DataAttribute(name = "rewarded_video_sequence_size", isOptional = true)]
	public static int rewardedVideoSequenceSize;

	[DataAttribute(name = "rewarded_video_cooldown_seconds", isOptional = true)]
	public static int rewardVideoCoolDownSeconds;

	[DataAttribute(name = "rewarded_video_alter_provider_count", isOptional = true)]
	public static int rewardedVideoAlterProviderCount;

    /// <summary>
    /// The initializer gives 95, and this value is kept unless an entry for this key is applied.
    /// </summary>
    [DataAttribute(name = "disassemble_card_coeff_decrease", isOptional = true)]
    public static int disassembleCardCoeffDecrease = 95;

    [DataAttribute(name = "application_block_time", isOptional = true)]
    public static int applicationBlockTime = 3000;
    
    [DataAttribute(name = "pvp_average_matchmaking_time", isOptional = true)]
    public static int pvpAverageMatchMakingTime;

    [DataAttribute(name = "veteran_days_in_game", isOptional = true)]
    public static int veteranDaysInGame = 100;

    [DataAttribute(name = "common_disassemble_parts", isOptional = true)]
    public static int commonCardParts;
    [DataAttribute(name = "uncommon_disassemble_parts", isOptional = true)]
    public static int uncommonCardParts;
    [DataAttribute(name = "rare_disassemble_parts", isOptional = true)]
    public static int rareCardParts;
    [DataAttribute(name = "epic_disassemble_parts", isOptional = true)]
    public static int epicCardParts;
    [DataAttribute(name = "legendary_disassemble_parts", isOptional = true)]
    public static int legendaryCardParts;

    [DataAttribute(name = "necrons_skilled_reward_id", isOptional = true)]
    public static int necronsSkilledRewardId;

    [DataAttribute(name = "necrons_unlock_hero_level", isOptional = true)]
    public static int necronsUnlockHeroLevel = 13;

    [DataAttribute(name = "necrons_unlock_hero_xp", isOptional = true)]
    public static int necronsUnlockHeroXp;

    [DataAttribute(name = "necrons_unlock_noob_offer_end_day", isOptional = true)]
    public static int necronsUnlockNoobOfferEndDay;


    [DataAttribute(name = "player_skulls_target", isOptional = true)]
    public static int playerSkullsTarget;

    [DataAttribute(name = "total_skulls_target", isOptional = true)]
    public static int totalSkullsTarget;


    /// <summary>
    /// Default 70 here and 150 below stay in effect when no entry sets them.
    /// </summary>
    [DataAttribute(name = "easy_mobs_health_percent", isOptional = true)]
    public static int easyMobsHealthPercent = 70;

    [DataAttribute(name = "hard_mobs_health_percent", isOptional = true)]
    public static int hardMobsHealthPercent = 150;


    [DataAttribute(name = "craft_common_cost", isOptional = true)]
    public static int craftCommonCost;

    [DataAttribute(name = "craft_uncommon_cost", isOptional = true)]
    public static int craftUncommonCost;

    [DataAttribute(name = "craft_rare_cost", isOptional = true)]
    public static int craftRareCost;

    [DataAttribute(name = "craft_epic_cost", isOptional = true)]
    public static int craftEpicCost;

    [DataAttribute(name = "craft_legendary_cost", isOptional = true)]
    public static int craftLegendaryCost;

    
    [DataAttribute(name = "skulls_mode_is_on", isOptional = true)]
    public static int skullsModeIsOn;

    [DataAttribute(name = "early_access_dlc_id", isOptional = true)]
    public static int earlyAccessDlcId;

    [DataAttribute(name = "early_access_purchase_timestamp", isOptional = true)]
    public static int earlyAccessPurchaseTimestamp;


    /// <summary>
    /// Maps each attribute key to its field. C# runs this initializer before the static constructor
    /// body, so the dictionary exists when that body fills it.
    /// </summary>
    private static readonly Dictionary<string, FieldInfo> _dataFields = new Dictionary<string, FieldInfo>();
	
	/// <summary>
	/// Built on the first GetArmorFreeDeckId call and set back to null by Clear, so the next call
	/// rebuilds it from the current field values.
	/// </summary>
	private static int[] _heroFreeDecks;
	
	/// <summary>
	/// This name identifies the table whose rows are passed to AddItem.
	/// </summary>
	string IDatabase.GetTableName()
	{
		return "game_parameters";
	}
		
	/// <summary>
	/// Only the free deck cache is dropped; parameter fields keep their values until new entries
	/// overwrite them.
	/// </summary>
	void IDatabase.Clear()
	{
		_heroFreeDecks = null;
	}
		
    /// <summary>
    /// Each row must carry a string under "name" and an int under "value", and is then applied like
    /// a stream entry.
    /// </summary>
    void IDatabase.AddItem(ValuesMap map)
    {
        var name = (string) map["name"];
		var value = (int) map["value"];
		AddItem(name, value);
    }

    /// <summary>
    /// Both stream members forward to the public static methods, so callers that do not go through
    /// IDatabase get the same format.
    /// </summary>
    void IDatabase.Save(Stream stream)
	{
		Save(stream);
	}
		
    void IDatabase.Load(Stream stream)
	{
		Load(stream);
	}
		
    /// <summary>
    /// This name is separate from the table name above.
    /// </summary>
    string IDatabase.GetFileName()
	{
		return "GameParameters";
	}

    /// <summary>
    /// Runs once before the first use of the class and builds the key-to-field map the loaders rely
    /// on.
    /// </summary>
    static GameParameters()
    {
        // GetFields with no arguments returns public fields only, so the private dictionary and
        // cache are never mapped.
        var fields = typeof(GameParameters).GetFields();

        foreach (var field in fields)
        {
            object[] attributes = field.GetCustomAttributes(false);
            foreach (var attr in attributes)
            {
                var dataAttr = attr as DataAttribute;
                if (dataAttr == null)
                    continue;

                // If two fields share a key, the later one in the loop replaces the earlier one,
                // and only it is set.
                _dataFields[dataAttr.name] = field;
            }
        }
    }

    /// <summary>
    /// Unknown keys are logged and skipped, so one bad entry does not stop the rest of a load.
    /// </summary>
    private static void AddItem(string name, int value)
    {
        if (!_dataFields.ContainsKey(name))
        {
            Log.Error("Not found field for parameter: " + name);
            return;
        }
        
        // The target is null because every mapped field is static.
        _dataFields[name].SetValue(null, value);
    }
		
	/// <summary>
	/// Writes an int count, then for each mapped field a length-prefixed key string followed by its
	/// int value. Load reads back exactly this layout.
	/// </summary>
	public static void Save(Stream stream) 
    {
        var writer = new BinaryWriter(stream);

        // The count is the number of mapped keys, so Load knows how many pairs follow.
        writer.Write(_dataFields.Count);
        foreach(var entry in _dataFields)
        {
            writer.Write(entry.Key);
            var val = entry.Value;
            // The unboxing cast requires each mapped field to be an int, which holds for every
            // tagged field here.
            writer.Write((int)val.GetValue(null));
        }
    }

    /// <summary>
    /// Reads the count, then that many key/value pairs, and applies each pair through AddItem. Keys
    /// missing from the stream keep their current values.
    /// </summary>
    public static void Load(Stream stream) 
    {
        var reader = new BinaryReader(stream);
        var dictSize = reader.ReadInt32();
        for (var i = 0; i < dictSize; i++)
        {
            var key = reader.ReadString();
            var value = reader.ReadInt32();
            // Going through AddItem means keys with no matching field are logged and skipped
            // rather than stopping the load.
            AddItem(key, value);
        }
    }
	
	/// <summary>
	/// Returns the free deck id for an armor type, using the enum's integer value as the array
	/// index.
	/// </summary>
	public static int GetArmorFreeDeckId(AccountData.ArmorType armorType)
	{
		// The cache is built from the three free deck fields at first use, so parameters must be
		// loaded before this first call.
		if (_heroFreeDecks == null)
		{
			// Slots for armor types other than the three below stay 0.
			_heroFreeDecks = new int[AccountData.ARMORS_COUNT];
			_heroFreeDecks[(int) AccountData.ArmorType.PowerArmor] = freeDeckPowerArmor;
			_heroFreeDecks[(int) AccountData.ArmorType.Terminator] = freeDeckTerminator;
			_heroFreeDecks[(int) AccountData.ArmorType.Scout] = freeDeckScout;
		}
		// An armor value outside 0 to ARMORS_COUNT-1 throws IndexOutOfRangeException.
		return _heroFreeDecks[(int) armorType];
	}
}
