 /// <summary>
 /// Holds string constants that other code passes around as keys: localization keys for buttons,
 /// labels, dialogs, popups and notifications, names of stored settings under PREF_, two input
 /// names, a divider marker, single-character icons and a file path. Nothing here computes; each
 /// value is a literal. C# copies const values into every assembly that reads them at compile time,
 /// so a changed value only reaches callers once they are rebuilt. Lookups go by the string and not
 /// by the constant's name, so the value alone decides which text or setting is found.
 /// </summary>
 public static class TextsKeys
 {
    /// <summary>
    /// One of several values named as prefixes; most of them end in an underscore, while the two
    /// INFO_EVENT_VETERAN prefixes at the end finish with a word after a dot instead.
    /// </summary>
    public const string ARMOR_PREFIX = "armor_type_";

    /// <summary>
    /// Each resource has a pair of keys, one for a count and a ONE variant, but their values do not
    /// follow a single pattern (booster_pack_count versus craft_runes_pack_name), so copy the
    /// literal rather than derive it from the name.
    /// </summary>
    public const string BOOSTERS_COUNT     = "booster_pack_count";
    public const string BOOSTERS_COUNT_ONE = "booster_pack_one";
    public const string CRAFT_RUNES_COUNT  = "craft_runes_pack_name";
    public const string CRAFT_RUNES_ONE    = "craft_rune_one_pack_name";
    public const string REVIVE_RUNES_COUNT = "revive_runes_pack_name";
    public const string REVIVE_RUNES_ONE   = "revive_rune_one_pack_name";

    /// <summary>
    /// Each button value here is its constant's name in lower case; later button keys such as
    /// BUTTON_REWARDED_VIDEO do not follow this.
    /// </summary>
    public const string BUTTON_UNLOCK      = "button_unlock";
    public const string BUTTON_BACK        = "button_back";
    public const string BUTTON_OK          = "button_ok";
    public const string BUTTON_STORE       = "button_store";
    public const string BUTTON_CANCEL      = "button_cancel";
    public const string BUTTON_ABANDON     = "button_abandon";
    public const string BUTTON_REVERT      = "button_revert";
    public const string BUTTON_RESTART     = "button_restart";

    /// <summary>
    /// Label values mostly lower-case the constant's name, but several below differ, so copy the
    /// literal.
    /// </summary>
    public const string LABEL_UNIT_LEVEL           = "label_unit_level";
    public const string LABEL_VICTORY_LEVEL        = "label_victory_level";
    public const string LABEL_VICTORY_RECEIVE_CARDS= "label_victory_receive_cards";
    public const string LABEL_LEVELUP_LEVEL        = "label_levelup_level";
    public const string LABEL_MISSION_COMPLETE     = "label_mission_complete";
    public const string LABEL_MATE_LEVELUP_PRICE   = "label_mate_levelup_price";
    public const string LABEL_STATUS_CONNECTING    = "label_status_connecting";
    /// <summary>
    /// The constant's name drops a letter that its value keeps (screen), so a search by the name's
    /// spelling will not find the value.
    /// </summary>
    public const string LABEL_UPGRADES_SCREE_UNIT_LEVEL_MAX     = "label_upgrades_screen_unit_level_max";
    /// <summary>
    /// The value starts with glossary_, not label_, despite the LABEL_ name.
    /// </summary>
    public const string LABEL_CARD_HINT_PREFIX     = "glossary_";
    /// <summary>
    /// The value omits the word cards.
    /// </summary>
    public const string LABEL_CARDS_IN_DECK        = "label_in_deck";
    public const string LABEL_CARDS                = "label_cards";

    public const string LABEL_DAILY_REWARD_CREDITS  = "label_daily_reward_credits";
    public const string LABEL_DAILY_REWARD_PARTS    = "label_daily_reward_parts";
    public const string LABEL_DAILY_REWARD_REVIVE_RUNES = "label_daily_reward_revive_runes";
    public const string LABEL_DAILY_REWARD_CRAFT_RUNES  = "label_daily_reward_craft_runes";
    public const string LABEL_DAILY_REWARD_BOOSTERS = "label_daily_reward_boosters";
    /// <summary>
    /// The value leaves out the word reward.
    /// </summary>
    public const string LABEL_DAILY_REWARD_LOGINS_NUM = "label_daily_logins_num";
    
    public const string LABEL_PVP_WAITING_OPPONENT  = "label_pvp_waiting_opponent";
    public const string LABEL_PVP_START_TIMER       = "label_pvp_start_timer";
    public const string LABEL_APOLOGISE_OLD_DEVICE  = "label_apologise_old_device";
    public const string LABEL_ARENA_WAVE_NUMBER      = "label_arena_wave_number";
    public const string LABEL_ARENA_WAVE_COMPLETE    = "label_arena_wave_complete";
    public const string LABEL_ARENA_CHALLENGE_COMPLETE = "label_arena_challenge_complete";
    public const string LABEL_ARENA_FINAL_WAVE        = "label_arena_final_wave";
    public const string LABEL_SKULLS_ARENA_CHALLENGE_COMPLETE = "label_skulls_arena_challenge_complete";
    /// <summary>
    /// Unlike the other labels, this value keeps capital letters and has no label_ prefix, so any
    /// exact string comparison only matches that case.
    /// </summary>
    public const string LABEL_MAIN_HERO_NAME          = "NPC_Ingvar";

    /// <summary>
    /// These values use button_shop_ and label_shop_ wording that differs from their constants; for
    /// example, BUTTON_REWARDED_VIDEO maps to button_shop_get_free_credits.
    /// </summary>
    public const string BUTTON_REWARDED_VIDEO = "button_shop_get_free_credits";
    public const string LABEL_REWARDED_VIDEO_CONFIRM = "label_shop_confirm_ad_video";
    public const string LABEL_REWARDED_VIDEO_UNAVAILABLE = "label_shop_ad_video_unavailable";
    public const string LABEL_REWARDED_VIDEO_SUCCESS = "label_shop_ad_video_reward";
    public const string LABEL_REWARDED_VIDEO_CLAIM = "button_shop_claim_ad_video_reward";
    
    public const string DIALOG_TEXT_LOW_LEVEL       = "dialog_text_low_level";
    public const string DIALOG_TEXT_PREVIOUS_SLOT_LOCKED = "dialog_text_previous_slot_locked";
    public const string DIALOG_TEXT_OFFER_UNLOCK_SLOT   = "dialog_text_offer_unlock_slot";
    /// <summary>
    /// The value ends in founds, not credits, so only the literal matches.
    /// </summary>
    public const string DIALOG_TEXT_INSUFFICIENT_CREDITS = "dialog_text_insufficient_founds";
    public const string DIALOG_TEXT_CONTINUE_GAME    = "dialog_text_continue_game";
    public const string DIALOG_TEXT_FINISH_MATE_REST = "dialog_text_finish_mate_rest";
    public const string DIALOG_TEXT_MATE_NOT_RESTED  = "dialog_text_mate_not_rested";
    public const string DIALOG_TEXT_MATE_NOT_UNLOCKED= "dialog_text_mate_not_unlocked";
    public const string DIALOG_TEXT_UNLOCK_MATE      = "dialog_text_unlock_mate";
    public const string DIALOG_TEXT_UNLOCK_ARMOR     = "dialog_text_unlock_armor";
    public const string DIALOG_TEXT_RESTART_MISSION  = "dialog_text_restart_mission";
    public const string DIALOG_TEXT_ABORT_MISSION    = "dialog_text_abort_mission";
    public const string DIALOG_TEXT_CONFIRM_CONVERT_CASH = "dialog_text_confirm_convert_cash";
    public const string DIALOG_TEXT_PROCESSING_INAPP = "dialog_text_processing_inapp";
    public const string DIALOG_TEXT_FAILED_INAPP     = "dialog_text_failed_inapp";
    public const string DIALOG_TEXT_CONFIRM_MATE_LEVELUP = "dialog_text_confirm_mate_levelup";
    public const string DIALOG_TEXT_NO_CRAFT_RUNES   = "dialog_text_no_craft_runes";
    public const string DIALOG_TEXT_INVALID_DECK_RETURN_OR_REVERT = "dialog_text_invalid_deck_return_or_revert";
    public const string DIALOG_TEXT_CREDITS_PURCHASED= "dialog_text_credits_purchased";
    public const string DIALOG_TEXT_REVIVE_OFFER     = "dialog_text_revive_offer";
    public const string DIALOG_TEXT_REVIVE_HINT_CAMPAIGN = "dialog_text_revive_hint_campaign";
    public const string DIALOG_TEXT_REVIVE_HINT_CHALLENGES = "dialog_text_revive_hint_challenges";
    public const string DIALOG_TEXT_INVALID_PROMO_CODE = "dialog_text_invalid_promo_code";
    public const string DIALOG_TEXT_PROMO_CODE_USED  = "dialog_text_promo_code_used";
    /// <summary>
    /// The name says survival, but the value says arena.
    /// </summary>
    public const string DIALOG_TEXT_FINISH_SURVIVAL_COOLDOWN   = "dialog_text_finish_arena_cooldown";
    public const string DIALOG_TEXT_RESTART_GAME_TO_APPLY = "dialog_text_restart_game_to_apply";
    /// <summary>
    /// This value has no dialog_text_ prefix.
    /// </summary>
    public const string DIALOG_TEXT_PRICE_ZERO_CREDITS = "price_zero_credits";
    /// <summary>
    /// Same value as EXIT_GAME_TEXT below, so both constants resolve to one entry and editing that
    /// text changes both uses.
    /// </summary>
    public const string DIALOG_TEXT_QUIT_GAME        = "exit_game_text";

    public const string SERVER_MESSAGE_MAINTENANCE_SOON = "server_message_maintenance_soon";

    public const string POPUP_UPGRADE_NO_CARDS          = "popup_upgrade_no_cards";
    public const string POPUP_UPGRADE_CARDS_USED        = "popup_upgrade_cards_used";
    public const string POPUP_DISASSEMBLE_NO_CARDS      = "popup_disassemble_no_cards";
    public const string POPUP_DISASSEMBLE_CARDS_USED    = "popup_disassemble_cards_used";
    public const string POPUP_RECEIVE_REWARD_CARDS      = "popup_receive_reward_cards";

    public const string POPUP_NO_PARTS                  = "popup_no_parts";

    public const string POPUP_DECK_LIMIT_REACHED        = "popup_deck_limit_reached";
    public const string POPUP_CARD_IN_DECK_LIMIT_REACHED= "popup_card_in_deck_limit_reached";
    public const string POPUP_DECK_NO_CARDS             = "popup_deck_no_cards";
    /// <summary>
    /// Another prefix key ending in an underscore.
    /// </summary>
    public const string POPUP_LOBBY_MISSION_RESTRICTION_PREFIX = "popup_lobby_mission_restriction_";
    public const string POPUP_CHALLENGE_COMPLETE        = "popup_challenge_complete";
    public const string POPUP_MULTIPLAYER_COMING_SOON   = "popup_multiplayer_coming_soon";
    public const string POPUP_CARD_NOT_COMPATIBLE_WITH_ARMOR = "popup_card_not_compatible_with_armor";
    public const string POPUP_LOGIN_GPS                 = "popup_login_gps";
    public const string POPUP_LOGOUT_GPS                = "popup_logout_gps";

    /// <summary>
    /// The value drops in_deck from the constant's name.
    /// </summary>
    public const string POPUP_COMPANION_IN_DECK_LIMIT_REACHED = "popup_companion_limit_reached";
    public const string POPUP_DECK_WILL_NOT_COMPLETE    = "popup_deck_will_not_complete";
    public const string POPUP_NOT_CAN_COMPLETE_DECK     = "popup_not_can_complete_deck";
    public const string POPUP_NOT_COMPLETE_DECK         = "popup_not_complete_deck";

    public const string RATE_US_HEADER = "rate_us_header";
    public const string RATE_US_TEXT = "rate_us_text";
    public const string RATE_US_BUTTON_RATE = "rate_us_button_rate";
    public const string RATE_US_BUTTON_LATER = "rate_us_button_later";
    public const string RATE_US_BUTTON_NO = "rate_us_button_no";
    /// <summary>
    /// Shares its value with DIALOG_TEXT_QUIT_GAME.
    /// </summary>
    public const string EXIT_GAME_TEXT = "exit_game_text";

    public const string UNIT_POPUP_END_TURN = "unit_popup_end_turn";
    public const string UNIT_POPUP_SKIP_TURN = "unit_popup_skip_turn";
    public const string UNIT_POPUP_DROP_CARDS = "unit_popup_drop_cards";

    public const string LOADING_HINT_PREFIX         = "loading_hint_";

    /// <summary>
    /// From here the PREF_ values name stored settings rather than texts; changing one leaves
    /// anything already saved under the old name unread, so that setting would appear unset.
    /// </summary>
    public const string PREF_UNITS_QUEUE            = "units_queue";
    public const string PREF_RANDOM_MISSIONS        = "random_missions_list";
    public const string PREF_LAST_DECK              = "last_deck";
    public const string PREF_LAST_CURRENT_MISSION   = "last_current_mission_id";
    /// <summary>
    /// These two, like PREF_TUTORIAL_FINISHED below, end in an underscore like the prefix keys.
    /// </summary>
    public const string PREF_LOBBY_DIALOG_PREFIX    = "lobby_character_dialog_seen_";
    public const string PREF_UNLOCK_SEEN_PREFIX     = "lobby_unlock_seen_";
    public const string PREF_TUTORIAL_FINISHED      = "tutorial_finished_";

    public const string PREF_MUTE_SOUND             = "mute_sound";
    public const string PREF_MUTE_MUSIC             = "mute_music";

    public const string PREF_BUILD_VERSION          = "build_version";
    
    public const string PREF_LANGUAGE               = "selected_language";
    public const string PREF_AUTO_LANGUAGE          = "auto_language";

    public const string PREF_FIRST_APP_LAUNCH       = "first_app_launch";
    public const string PREF_FIRST_PVP_OPEN         = "first_pvp_open";
    /// <summary>
    /// This value also ends in an underscore.
    /// </summary>
    public const string PREF_LAST_PVP_MATE          = "last_pvp_mate_";

	public const string PREF_SALE_DIALOG_DAY        = "sale_dialog_day";

    public const string PREF_SHOULD_LOGIN_TO_GPS    = "should_login_to_gps";

    public const string PREF_LAST_CACHED_BUNDLE_VERSION = "last_cached_bundle_version";
    /// <summary>
    /// This value also ends in an underscore.
    /// </summary>
    public const string PREF_INFO_EVENT_DIALOG_DAY  = "info_event_dialog_day_";

    /// <summary>
    /// Holds a {0} composite format item: string.Format(PREF_CHAPTER_CACHED, 3) gives
    /// chapter_3_cached, while plain concatenation would leave the braces in the key.
    /// </summary>
    public const string PREF_CHAPTER_CACHED             = "chapter_{0}_cached";

    public const string PREF_VISIBLE_GRID       = "visible_grid";
    /// <summary>
    /// The value is is_hd, not the constant's wording.
    /// </summary>
    public const string PREF_HD_GRAPHICS        = "is_hd";
    public const string PREF_CLEAN_BUNDLES      = "clean_bundles";
    public const string PREF_CURRENT_REWARDED_VIDEO = "current_rewarded_video";

    public const string PREF_FYBER_ERROR_DAY    = "fyber_error_day";

    public const string PREF_CONTROL_PANEL_VISIBLE = "control_panel_visible";
    public const string PREF_MUTE_AMB           = "mute_amb";
    public const string PREF_MUTE_ALL           = "mute_all";
    public const string PREF_VOLUME_SOUND       = "volume_sound";
    public const string PREF_VOLUME_MUSIC       = "volume_music";
    public const string PREF_VOLUME_AMB         = "volume_amb";
    public const string PREF_VOLUME_MASTER      = "volume_master";
    public const string PREF_HASTE_AI           = "haste_ai";
    public const string PREF_SHOW_END_TURN_CONFIRMATION = "end_turn_confirm";
    public const string PREF_COMBAT_CAMERA_ZOOM = "combat_camera_zoom";
    public const string PREF_ACCOUNT_RESET      = "is_account_reset";

    /// <summary>
    /// The graphics settings share the short gr_ value prefix.
    /// </summary>
    public const string PREF_GRAPHICS_QUALITY_LEVEL = "gr_quality_level";
    public const string PREF_GRAPHICS_FOG       = "gr_fog";
    public const string PREF_GRAPHICS_REFLECTIONS   = "gr_reflections";
    public const string PREF_GRAPHICS_SSAO      = "gr_ssao";
    public const string PREF_GRAPHICS_BLOOM     = "gr_bloom";
    public const string PREF_GRAPHICS_VSYNC     = "gr_vsync";
    public const string PREF_GRAPHICS_AA        = "gr_aa";
    public const string PREF_GRAPHICS_HEAT_AIR  = "gr_heat_air";
    public const string PREF_GRAPHICS_NOISE     = "gr_noise";
    public const string PREF_GRAPHICS_CONTRAST  = "gr_contrast";
    public const string PREF_GRAPHICS_WEATHER   = "gr_weather";

    public const string PREF_EARLY_ACCESS_FIRST_TIME = "early_access_shown";

    /// <summary>
    /// Capitalized input names, unlike every other key here; where they are matched by exact
    /// comparison, the case has to stay.
    /// </summary>
    public const string INPUT_VERTICAL   = "Vertical";
    public const string INPUT_HORIZONTAL = "Horizontal";

    /// <summary>
    /// A literal bracketed marker rather than a lookup key; the brackets are part of the value.
    /// </summary>
    public const string CARD_DESCRIPTION_DIVIDER =  "[back]";

    /// <summary>
    /// Each icon is a one-character string; ICON_CREDITS and ICON_REVIVE_RUNE hold the same
    /// character, so text containing it cannot show which of the two was meant.
    /// </summary>
    public const string ICON_CREDITS            = "†";
    public const string ICON_PARTS              = "§";
    public const string ICON_CRAFT_RUNE         = "‰";
    public const string ICON_REVIVE_RUNE        = "†";
    public const string ICON_DAMAGE             = "&";
    public const string ICON_HIT                = "¦";
    public const string ICON_CHAIN              = "^";
    public const string ICON_HP                 = "*";
    public const string ICON_SINGLE_CARD        = "⅓";
    public const string ICON_DEFENCE            = "˜";

    public const string NOTIFICATION_TEXT_24H           = "notification_text_24h";
    public const string NOTIFICATION_TEXT_MATES_RESTED  = "notification_text_mates_rested";

    public const string SALES_DAYS_LEFT = "sale_days_left";
    public const string SALES_HOURS_LEFT = "sale_hours_left";
    public const string SALES_MINUTES_LEFT = "sale_minutes_left";
    public const string SALES_SECONDS_LEFT = "sale_seconds_left";

    /// <summary>
    /// A relative file path with forward slashes and an extension, not a lookup key.
    /// </summary>
    public const string BUILD_INFO_PATH                = "Resources/Config/build_info.xml";

    public const string INFO_EVENT_VETERAN_CONGRATS_PREFIX = "info_veteran.congrats";
    public const string INFO_EVENT_VETERAN_REMINDER_PREFIX = "info_veteran.reminder";
 }
