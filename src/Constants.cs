/// <summary>
/// Gathers the game's shared build flags, content ids, timings, text keys and display settings as
/// named values. Most are const, so their values are built into the code that reads them, and
/// changing one means rebuilding every caller. IS_EARLY_ACCES_BUILD and IS_OFFLINE_BUILD are plain
/// static fields instead, so code can change them at run time. The ToString method reports only the
/// three version strings.
/// </summary>
public static class Constants
{
    public const bool IS_PREVIEW_BUILD = false;
    public const bool GENERATE_OPTIONAL_MISSIONS = false;
    /// <summary>
    /// Unlike the const flags around it, this field is writable and can be changed while the game
    /// runs.
    /// </summary>
    public static bool IS_EARLY_ACCES_BUILD = true;
    public static bool IS_OFFLINE_BUILD = false;
    public const bool FACEBOOK_AND_TWITTER_REWARDS = false;
    public const int FREE_CARDS_DECK_ID = 3;
    public const string FAKE_ACCOUNT_FILE = "fake_account_data";
    public const string SAVE_GAME_SUFFIX = "saved_game";
    public const bool MOBS_USE_AOE_BUFFS = true;

    public const int COMING_SOON_CHAPTER_INDEX = 4;

    public const int TUTORIAL_REWARD_ID = 12;
    public const int TUTORIAL_CHALLENGE_ID = 1059;

    public const int CRAFT_TUTORIAL_INDEX1 = 3;
    public const int CRAFT_TUTORIAL_CARD1 = 5030;

    public const int CRAFT_TUTORIAL_INDEX2 = 4;
    public const int CRAFT_TUTORIAL_CARD2 = 191200;

    public const int CRAFT_GROUP_DEFAULT = 0;
    public const int CRAFT_GROUP_NOT_CRAFTABLE = -1;
    public const int HERETIC_MATE_UPGRATE_COST = 1000;
    public const int HERETIC_CRAFT_CARD_ID = 356805;

    public const int MOVE_HINT_MISSIONS_NUM = 3;
    public const int RECONNECT_ATTEMPTS = 3;

    public const float DEVICE_WAKEUP_FROM_SLEEP_TIMER = 5.0f; // In seconds

    // Pvp related constants
    public const int PVP_TURN_RESERVE_TIME = 5000;
    public const int PVP_QTE_RESERVE_TIME = 10000;
    public const int PVP_ROTATE_MIN_TIME = 1000;
    public const int PVP_MOVE_MIN_TIME = 3000;
    public const int PVP_START_DELAY = 5000;
    public const int DEFAULT_PVP_MISSION_ID = 1069;
    public const int PVP_MISSION_3098 = 3098;
    public const int PVP_MISSION_3101 = 3101;
    public const int PVP_MISSION_5133 = 5133;
    public const int DEFAULT_PVE_ARENA_ID = 3127;
    public const int SKULLS_ARENA_ID = 4133;

    public const string BUILD_VERSION = "1.0.0";
    public const string REQUIRED_BUILD_VERSION = "1.0.0";
    public const string BETA_BUILD_VERSION = "1.0.1";

    /// <summary>
    /// Joins the three version strings, each followed by a semicolon, giving "BUILD_VERSION: 1.0.0;
    /// REQUIRED_BUILD_VERSION: 1.0.0; BETA_BUILD_VERSION: 1.0.1;".
    /// </summary>
    public static string ToString()
    {
        var result = "BUILD_VERSION: " + BUILD_VERSION + ";";
        result += " REQUIRED_BUILD_VERSION: " + REQUIRED_BUILD_VERSION + ";";
        result += " BETA_BUILD_VERSION: " + BETA_BUILD_VERSION + ";";
        return result;
    }
    

    public const int MAX_CARDS_IN_DECK_NUM = 3;

    // graphics 
    public const float GLITCHES_TIME_DELTA_THRESHOLD = 0.05f;
    public const float GLITCHES_WAIT_TIME_LIMIT = 1f;

    public const string CARD_TEXT_SPECIAL_COLOR = "[70372F]";
    public const string SQUAD_UPGRADE_HP_COLOR = "[AA903A]";

    public const string TEXT_PREFIX_CARD_NAME = "CardName_";
    public const string TEXT_PREFIX_CARD_DESCR_TEMPLATE = "CardDescrTemplate_";
    public const string TEXT_PREFIX_CARD_SECOND_NAME = "CardSecondName_";
    public const string TEXT_PREFIX_CARD_BACKSIDE_TEXT = "CardBacksideText_";

    public const string PVE_ARENA_ID = "ArenaWave";
    public const string SKULLS_ARENA_VAR_ID = "Total_counter";
    public const string SKULLS_ARENA_KILLED_BY_TZ_VAR_ID = "Killed_by_TZ";
    public const string RANDOM_NUMBER_ID = "Random"; // it is accessable only on GameInfo and above levels
    public const string DIFFICULTY_ID = "Difficulty"; // it is accessable only on GameInfo and above levels
    public const string PVE_ENEMIES_COUNT_VAR_ID = "GUI_E_Count";
    public const string PVE_ENEMIES_KILLED_VAR_ID = "GUI_E_Killed";

    public const int RANDOM_NUMBER_MIN = 1;
    public const int RANDOM_NUMBER_MAX = 1000;
    public const int LEGENDARY_LEAGUE = 0;

    public const int SKULLS_ARENA_REWARD_DELTA = 5; // for example: max_reward 105 -> min_reward 100

    public const string BUNDLES_LOADING_SCENE_ID = "BundlesLoadingScene";

    public const bool ALLOW_DAILY_REWARD = false;

    public const bool SHOW_DEBUG_UNIT_INFO = true;
    public const int EDITOR_TEST_TARGET_FPS = 60;
    public const int RELEASE_TARGET_FPS = 60;

    public const bool SHOW_SPEED_BUTTON = false;
    public const bool AUTO_HIDE_RAGE_BAR = false;

    public const float HIDE_UNIT_MOVEMENT_SPEED = 50;
    public const int HONORED_CARDS_CRAFT_GROUP = 6;

    public const int CAMERA_TRACK_PROBABILITY = 28; // 28%
}
