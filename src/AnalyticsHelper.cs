/*
 * Turns game, purchase, tutorial, connection and mode-completion callbacks into named analytics
 * events, each with an optional dictionary of string parameters. Every event passes through the
 * static LogEvent wrappers into ServerRequest.LogEvent. Because the class is a cross-scene
 * singleton, it logs a session start once in Awake and a "Scene:" event for each active-scene
 * change. Skulls-arena runs share state across calls through the PlayerPrefs key "skulls_start":
 * OnLevelStart writes it, and OnSkullsModeComplete reads it and clears it. Survival-mode and
 * revive-rune events build their common parameters with FillCommonParametersForSurvivalModeLog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using SelroVan;
using SelroVan.GameData;
using SelroVan.Operations;
using SelroVan.Events;
using SelroVan.QuestEvents;
using OnePF;
using Packs.Infa.Scripts;
using static TutorialManager;
using System.Text;
using SelroVan.Cmd;

public class AnalyticsHelper : SingletonCrossScene<AnalyticsHelper>
{
	private const int MAX_TAPS_PER_SECOND = 4;
    
    public static bool isConnectionLostHandled = false;//flag is used for disabling reporting ConnectionListEx event after ConnectionLost (those events are reported simultaneously and we dont need to get two)

    public enum SocialNetworks
	{
		Facebook,
		Twitter,
		RatingPage,
		VK
	}

    private Dictionary<string , string> _adjustEventsMap = new Dictionary<string , string>();
    /// <summary>
    /// Time.time at the most recent scene change, written by OnSceneChange.
    /// </summary>
    private float _lastLevelStartTime;

    private float _tapCounterResetTime;
	private int _tapCounter;
	private int _tapCounterForceSend;

    private void Awake()
    {
        // Logged once per instance, before any scene event this object reports.
        LogEvent("StartSession");
        // Subscribes to a static SceneManager event; OnDestroy removes the handler so the event
        // stops calling into a destroyed instance.
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += ActiveSceneChanged;
       
    }

    private void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= ActiveSceneChanged;
    }

    // Use this for initialization
    private void Start () 
    {
        // Logs the scene that is active when the helper starts; later scene switches are logged
        // through ActiveSceneChanged.
        OnSceneChange();
    }

    private void ActiveSceneChanged(UnityEngine.SceneManagement.Scene previousScene, UnityEngine.SceneManagement.Scene newScene)
    {
        OnSceneChange();
    }

    public void OnOpenLobbyScreen(string screenName)
    {
        LogEvent("Open_" + screenName);
    }

    public void OnUnitDied(Unit unit)
    {
        // Units with no server-side counterpart produce no event, since the team is needed to
        // build the name.
        if( unit == null || unit.GetServerUnit() == null )
            return;

        string eventName = "LD:" + ApplicationWrapper.loadedLevelName + ":";
        eventName += unit.name + ":";
        // A unit on team 0 counts as a death and any other team as a kill, e.g.
        // "LD:Level1:Orc:Death" for a team-0 unit named Orc.
        eventName += unit.GetServerUnit().team == 0 ? "Death" : "Kill";
        LogEvent(eventName);
    }

    public void OnLevelStart(bool isMainMission, AccountData account)
    {
        // The same dictionary is sent to the per-level event and to the main or optional start
        // event, so both events carry identical parameters; account must be non-null because its
        // fields are read directly.
        Dictionary<string , string> parameters = new Dictionary<string , string>();
        parameters.Add( "Level", ApplicationWrapper.loadedLevelName );
        parameters.Add( "HeroLevel", account.level.ToString() );
        parameters.Add( "PlayerArmor", account.selectedArmor.ToString() );
        // ServerRequest.difficulty is cast to LevelData.Difficulty so the enum's name is logged
        // instead of a raw number.
        parameters.Add( "Difficulty", ((LevelData.Difficulty)ServerRequest.difficulty).ToString() );
        if (account.selectedMates != null)
        {
            for(int i=0; i < account.selectedMates.Length; ++i)
            {
                // Keys are numbered by position, so two selected mates give "Mate0" and "Mate1".
                parameters.Add( "Mate" + i, account.selectedMates[i].ToString() );
            }
        }

        LogEvent( "Mission_Start_" + ApplicationWrapper.loadedLevelName, parameters );

        if( isMainMission )
        {
            LogEvent( "Mission_Main_Start", parameters );
        }
        else
        {
            LogEvent( "Mission_Optional_Start", parameters );
        }

        // Only skulls-arena levels store a start timestamp; OnSkullsModeComplete later subtracts
        // it from the finish time.
        if (SingletonOneScene<GameLogic>.IsExists() && SingletonOneScene<GameLogic>.Instance().GetLevel() != null && SingletonOneScene<GameLogic>.Instance().GetLevel().IsSkullsArena())
        {
            string formatedDT = SelroVan.DateTimeUtils.ToYYYYMMDD_HHMMSS(DateTime.Now);
            PlayerPrefs.SetString("skulls_start", formatedDT);
            PlayerPrefs.Save();
        }
    }

    public void OnLevelEnd( bool isMainMission, bool victory, Unit mainHero )
    {
        string eventName = "LD:" + ApplicationWrapper.loadedLevelName + ":";
        eventName += victory ? "Victory" : "Defeat";

        // One dictionary is shared by three events: the generic Mission_End, a Victory or Defeat
        // event, and the per-level end event.
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Level", ApplicationWrapper.loadedLevelName);
        parameters.Add("Victory", victory.ToString());
        parameters.Add("Difficulty", ((LevelData.Difficulty)ServerRequest.difficulty).ToString());
        LogEvent("Mission_End", parameters);

        if (victory)
        {
            LogEvent("Victory", parameters);
        }
        else{
            LogEvent("Defeat", parameters);
        }

        LogEvent("Mission_End_" + ApplicationWrapper.loadedLevelName, parameters);
    }

    public void OnLevelAbort(bool isMainMission)
    {
    }

    public void OnLevelRestart(bool isMainMission)
    {
    }

    public void OnUseRage(int percent)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Percent", percent.ToString());
        LogEvent("UseRage", parameters);
    }

    public void OnUnitHandChangedCheckErrors( Unit unit, string functionName )
    {
        if( unit == null || unit.GetServerUnit() == null || unit.GetHand() == null || string.IsNullOrEmpty(functionName) )
            return;

        List<CardData> hand = unit.GetHand();
        // Logs an overflow when a hand holds more than six cards, e.g. seven cards logs
        // "UnitHandOverflow" with the calling function's name; six or fewer logs nothing.
        if (hand.Count > 6)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("Function", functionName);
            LogEvent("UnitHandOverflow", parameters);
        }
   }

    public void OnProductPurchased( InappData.Product pack )
    {
        InappData.Product p = pack;
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        // The price and currency come from the store's SkuDetails and not from the game's own
        // product data; pd is dereferenced without a null check.
        SkuDetails pd = InAppsManager.GetProductDetails(pack);
        Debug.Log("product="+p+" ,details="+pd+" localPrice="+pd.PriceValue+" ,currencyCode="+pd.CurrencyCode);
        parameters.Add("PackName", pd.Sku);
        parameters.Add("PriceValue", pd.PriceValue);
        parameters.Add("CurrencyCode", pd.CurrencyCode);

        string eventName = "IAP";

        LogEvent( eventName, parameters );

        float value = 0;
        // An unparsable price string leaves value at 0.
        if( float.TryParse(pd.PriceValue, out value) == false)
        {
            value = 0;
        }
    }

    public void OnPurchaseCashConversionPack( ConvertCashRequest.CashConversionPack pack )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Pack", pack.ToString());
        LogEvent("BuyShopPack", parameters);
    }

    public void OnUnlockArmor( AccountData.ArmorType armorType )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Armor", armorType.ToString());
        LogEvent("BuyArmor", parameters);
    }

    public void OnUnlcokHeroUpgrade( AccountData account, UpgradeData.TargetType targetType, int upgradeIndex )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("HeroLevel", account.level.ToString());
        parameters.Add("UpgradeTarget", targetType.ToString());
        parameters.Add("UpgradeSlotIndex", upgradeIndex.ToString());
        LogEvent("BuyArmorHeroUpgrade", parameters);
    }

    public void OnPurchaseInstantMateRest( AccountData.PlayerUnits mate, int[] price )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Mate", mate.ToString());

        LogEvent("BuyInstantRest", parameters);
    }

    public void OnPurchaseSurvivalCooldown( int[] price )
    {
    }

    public void OnPurchaseMateLevelUp( AccountData account, AccountData.Mate mate, int level )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("HeroLevel", account.level.ToString());
        parameters.Add("Mate", mate.ToString());
        parameters.Add("MateLevel", level.ToString());

        LogEvent("BuyMateLevelUp", parameters);
    }

    public void OnCardCrafted( AccountUtils.CraftLevel craftLevel, bool isEnhancedCraft, bool isSuccess, CardData.Rarity rarity )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("CraftLevel", craftLevel.ToString());
        parameters.Add("UseRune", isEnhancedCraft.ToString());
        parameters.Add("Success", isSuccess.ToString());
        parameters.Add("Rarity", rarity.ToString());

        LogEvent("CraftCard", parameters);
    }

    public void OnReceiveDailyReward( int[] cashAmount, int rewardId )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("RewardId", rewardId.ToString());

        LogEvent("ReceiveDailyReward", parameters);
    }

    public void OnUseReviveRune( QuestEventManager questEventManager )
    {
        if( questEventManager == null )
            return;

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        bool isSurvival = questEventManager.IsArena();
        if (isSurvival)
        {
            // Survival arenas use the shared survival parameters plus the current wave number, and
            // prefix the event name with "SM".
            FillCommonParametersForSurvivalModeLog(ref parameters, questEventManager);

            int numWave = questEventManager.GetGlobalParameterValueByName("ArenaWave");
            parameters.Add("NumWave", numWave.ToString());

            LogEvent("SMUseReviveRune", parameters);
        }
        else
        {
            // Outside an arena, only the level name is attached.
            parameters.Add("Level", ApplicationWrapper.loadedLevelName);

            LogEvent("UseReviveRune", parameters);
        }
    }
    
    public void OnConnectionLost( string statusCode, string currentState )
    {
        // The first event uses DeviceInfo's cached connection status from the moment of the loss.
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("IsOnline", DeviceInfo.IsConnectedToInternet().ToString() );
        parameters.Add("StatusCode", statusCode );
        parameters.Add("StatusCodeEx", statusCode + ", " + DeviceInfo.IsConnectedToInternet() );
        parameters.Add("StatusCodeInternetCodeEx", statusCode + ", " + DeviceInfo.currentInternetStatus );
        parameters.Add("StatusCodeWithState", statusCode + ", " + currentState);
        parameters.Add("StatusCodeSuperEx", statusCode + ", " + DeviceInfo.currentInternetStatus + ", " + DeviceInfo.deviceWakeupFromSleep + ", " + currentState);
       
        
        LogEvent("ConnectionLost", parameters );

        // When the public static flag has been set to true elsewhere, this call skips the
        // follow-up ConnectionLostEx check.
        if( isConnectionLostHandled == false)
        {
            // The wake-from-sleep value is captured now so the delayed report shows the state at
            // the time of the loss, not at the time of the callback.
            var temp = DeviceInfo.deviceWakeupFromSleep;
            // Runs a connection check as a coroutine on this object and logs ConnectionLostEx with
            // the fresh status when the callback fires.
            StartCoroutine(DeviceInfo.CheckInternetConnection((DeviceInfo.InternetStatus status, string error) =>
          {
              Dictionary<string, string> parameters1 = new Dictionary<string, string>();
              // Only WiFi or cellular internet counts as online for the follow-up report.
              bool isConnected = status == DeviceInfo.InternetStatus.InternetByWiFi || status == DeviceInfo.InternetStatus.InternetByCellular;
              parameters1.Add("IsOnline", isConnected.ToString());
              parameters1.Add("StatusCode", statusCode );
              parameters1.Add("StatusCodeEx", statusCode + ", " + isConnected );
              parameters1.Add("StatusCodeInternetCodeEx", statusCode + ", " + status );
              parameters1.Add("StatusCodeWithState", statusCode + ", " + currentState);
              parameters1.Add("StatusCodeSuperEx", statusCode + ", " + status + ", " + temp + ", " + currentState);
              LogEvent("ConnectionLostEx", parameters1 ); 
          }));
        }
        // The flag is reset after every call, so setting it suppresses the follow-up check for
        // exactly one connection loss.
        isConnectionLostHandled = false;
    }



    public void OnUnsupportedDevice()
    {
        LogEvent("OldDevice");
    }

    public void OnGameCenterAuth( bool success )
    {
        if( success )
        {
            LogEvent("GameCenter_Success");
        }
        else
        {
            LogEvent("GameCenter_Failed");
        }
    }

    public void OnFirstIntroStart()
    {
        LogEvent("FirstIntroStart");
    }

    public void OnAppLaunch()
    {
        // A missing "first_app_launch" key reads as 0, which marks the first launch; the key is
        // then set to 1, so later launches log "AppLaunch".
        int isFirstLaunch = PlayerPrefs.GetInt( "first_app_launch", 0 );
        if( isFirstLaunch == 0 )
        {
            LogEvent("First_AppLaunch");
            PlayerPrefs.SetInt( "first_app_launch", 1 );
        }
        else
        {
            LogEvent("AppLaunch");
        }
    }

    public void OnEarlyAccessShownFirstTime(float showTime )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Time", showTime.ToString());
        LogEvent("early_access_shown", parameters);
    }

    public void OnTutorialStart( TutorialSequence.TutorialIndex tutorialIndex, int sequenceIndex )
    {
        string eventName = "TutorialStart_";
        // With no tutorial index, the sequence number names the step, e.g. sequence 3 gives
        // "TutorialStart_Mission0_3"; otherwise the enum name is used.
        if (tutorialIndex == TutorialSequence.TutorialIndex.None)
        {
            eventName+= "Mission0_"+sequenceIndex;
        }
        else
        {
            eventName += tutorialIndex.ToString();
        }

        LogEvent( eventName );
    }

    public void OnTutorialComplete( TutorialSequence.TutorialIndex tutorialIndex, int sequenceIndex )
    {
        string stepName = string.Empty;
        // Step names follow the same rule as OnTutorialStart, so start and complete events for one
        // step share a suffix.
        if( tutorialIndex == TutorialSequence.TutorialIndex.None)
        {
            stepName = "Mission0_" + sequenceIndex;
        }
        else
        {
            stepName = tutorialIndex.ToString();
        }
        string eventName = "TutorialComplete_" + stepName;
        LogEvent( eventName );
    }


    public void OnTutorialStart( string tutorialKey )
    {
        string eventName = "TutorialStart_" + tutorialKey;
    }

    public void OnTutorialComplete( string tutorialKey )
    {
        string eventName = "TutorialComplete_" + tutorialKey;
    }


    public void OnReceiveServerMaintenanceMessage()
    {
        LogEvent("ReceiveServerShotdownMessage");
    }

    public void OnOpenSocialNetwork( SocialNetworks network )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("NetworkName", network.ToString());
        LogEvent( "TapSocial", parameters );
    }

    public void OnWHAppLink( string platformName )
    {
        // The platform name becomes part of the event name, after a colon and space, and is not
        // sent as a parameter.
        LogEvent("TapWHAppLink: " + platformName);
    }
        
    public void OnRateUs(MNDialogResult result)
	{
		LogEvent("RateUs", new Dictionary<string, string> {{ "result", result.ToString() }});
	}

    public void OnAdsEvent(string adsProvider, string eventType)
    {
        Dictionary<string, string> paramerter = new Dictionary<string, string>();
        paramerter.Add("Provider", adsProvider);
        paramerter.Add("Action", eventType);

        string eventName = "ADS";

        LogEvent(eventName, paramerter);
    }

    private void OnSceneChange()
    {
        LogEvent("Scene:" + ApplicationWrapper.loadedLevelName);
        // This updates the timestamp that marks the start of the current scene.
        _lastLevelStartTime = Time.time;
    }

    #region static wrappers for analytic implementation

    private static void LogEvent( string eventName )
    {
        // Events without parameters pass null for the dictionary.
        LogEvent( eventName, null );
    }

    private static void LogEvent( string eventName, Dictionary<string, string> parameters )
    {
        // Every event from this class reaches the server through this single call.
        ServerRequest.LogEvent( eventName, parameters );
    }

	#endregion
    void OnApplicationPause(bool pauseStatus)
    {
    }

    public void OnGameVersionUpdate(string lastBuildVersion)
    {
    }
    public void OnHandleAuthorizationResponse()
    {
    }
    public void OnCashChange( int[] cash, AccountUtils.CashOperationType operationType, int operationId )
    {
    }
    public void OnGuiClick(string buttonName)
    {
    }
    public void OnProductPurchaseRequest(string receipt, string signature)
    {
    }
    public void OnHeroLevelUp( int level )
    {
    }

    public void OnMissionComplete( QuestEventManager questEventManager, MissionCompletedEvent.Reward reward, int oldPvpRating, string missionName )
    {
        // Survival arenas are checked before skulls arenas; missions of any other kind log nothing
        // here.
        if( questEventManager.IsArena() )
        {
            // Routed through the singleton accessor and not through this.
            SingletonCrossScene<AnalyticsHelper>.Instance().OnSurvivalModeComplete( questEventManager, reward );
        }
        else if( questEventManager.IsSkullsArena() )
        {
            SingletonCrossScene<AnalyticsHelper>.Instance().OnSkullsModeComplete( questEventManager, reward );
        }
    }


    public void OnSurvivalModeComplete( QuestEventManager questEventManager, MissionCompletedEvent.Reward reward )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        FillCommonParametersForSurvivalModeLog( ref parameters, questEventManager );

        // The wave count is the number of completed challenges, or 0 when the reward or its
        // challenge array is null.
        int numWave = (reward != null && reward.completedChallenges != null)? reward.completedChallenges.Length : 0;
        parameters.Add("NumWave", numWave.ToString());

        string eventName = "FinishedSurvivalMode";
        LogEvent( eventName, parameters );
    }

    

    /// <summary>
    /// Ascending upper bounds used to map the quest's "Random" value to a 1-based map id.
    /// </summary>
    private static readonly int[] _survivalTopologies = { 200, 400, 600, 800, 1000 };

    /// <summary>
    /// Adds hero level, armor and mates, read from ServerRequest.account, plus the map id to the
    /// caller's dictionary.
    /// </summary>
    private void FillCommonParametersForSurvivalModeLog( ref Dictionary<string, string> parameters, QuestEventManager questEventManager )
    {
        parameters.Add("HeroLevel", ServerRequest.account.level.ToString());
        parameters.Add("PlayerArmor", ServerRequest.account.selectedArmor.ToString());

        int numAddedMates = 0;
        if ( ServerRequest.account.selectedMates != null )
        {
            for (int i = 0; i < ServerRequest.account.selectedMates.Length; ++i)
            {
                parameters.Add("Mate" + i, ServerRequest.account.selectedMates[i].ToString());
                ++numAddedMates;
            }
        }
        // Pads the mate keys up to two, so one selected mate gives Mate0 with its value and Mate1
        // as "None"; when more than two mates are selected, all of them are still added.
        for( int i=numAddedMates; i<2; ++i )
        {
            parameters.Add( "Mate" + i, "None" );
        }


        int randomNumber = questEventManager.GetGlobalParameterValueByName( "Random" );
        int numMap = -1;
        // The first bound that is at least the random value gives the map, e.g. 450 fails against
        // 200 and 400 and passes against 600, so MapId is 3.
        for( int i=0; i<_survivalTopologies.Length; ++i )
        {
            if( randomNumber <= _survivalTopologies[i] )
            {
                numMap = i + 1;
                break;
            }
        }

        parameters.Add("MapId", numMap.ToString() );
        // A value above every bound leaves MapId at -1, so the raw number is added to identify it.
        if( numMap == -1 )
        {
            parameters.Add("RandomNumber", randomNumber.ToString() );
        }
    }

    public void OnSkullsModeComplete( QuestEventManager questEventManager, MissionCompletedEvent.Reward reward )
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        
        // The kill totals come from quest global parameters named "Total_counter" and
        // "Killed_by_TZ".
        int totalCounter = questEventManager.GetGlobalParameterValueByName("Total_counter");
        int killedByTZ = questEventManager.GetGlobalParameterValueByName("Killed_by_TZ");


        int numWave = (reward != null && reward.completedChallenges != null)? reward.completedChallenges.Length : 0;
        parameters.Add("Challenges", numWave.ToString());
        parameters.Add("Kills", totalCounter.ToString());
        parameters.Add("WarpKills", killedByTZ.ToString());

        string startedDateTime = PlayerPrefs.GetString("skulls_start", string.Empty);

        // Session length is reported only when OnLevelStart stored a start time; the key is
        // cleared first, so a second completion without a new start omits the length.
        if (startedDateTime.Length > 0)
        {
            PlayerPrefs.SetString("skulls_start", string.Empty);

            DateTime startDateTime = DateTimeUtils.FromYYYMMDD_hhmmss(startedDateTime);

            // For example, a start stored as 12:00:00 and a finish at 12:05:30 gives 330 seconds
            // after truncation to int.
            TimeSpan endSeconds = DateTime.Now.Subtract(startDateTime);
            
            parameters.Add("SessionLengthInSecs", ((int)endSeconds.TotalSeconds).ToString());
        }

        string eventName = "FinishedSkullsMode";
        LogEvent(eventName, parameters);
    }

    public void OnCashReward( int[] cash, AccountUtils.CashOperationType operationType )
    {

    }
    public void OnCashAndCardsReward( GameUtils.CashAndCardsReward reward, AccountUtils.CashOperationType operationType )
    {

    }

    public void OnBoosterOpened( int[] price )
    {

    }

}
