/*
 * Decides when to ask the player to rate the app and records the answer, all in PlayerPrefs. Awake
 * counts one launch per process and stores the first and current launch times. OpenRateAppDialog
 * shows the native dialog, and its result is saved and reported to analytics. IsTimeToRate checks
 * these stored values against thresholds from GameParameters.
 */
using System;
using UnityEngine;
using Packs.Infa.Scripts;

public class RateUs : MonoBehaviour
{
	private const String REVIEW_URL = "https://itunes.apple.com/app/idYOUR_APP_ID";
	
	/// <summary>
	/// Stored tracking version; any value other than "1.0.0" resets the counters on the next
	/// launch.
	/// </summary>
	private const String PREF_TRACKING_VERSION = "RateApp_tracking_version";
	
	private const String PREF_FIRST_LAUNCH = "RateApp_first_launch";
	private const String PREF_CURR_LAUNCH = "RateApp_curr_launch";
	private const String PREF_USE_COUNT = "RateApp_use_count";
	
	private const String PREF_IS_THIS_VERSION_RATED = "RateApp_is_version_rated";
	private const String PREF_IS_USED_DECLINED = "RateApp_is_user_declined";
	private const String PREF_REMINDER_DATE = "RateApp_reminder_date";
	
	/// <summary>
	/// Static, so only the first instance's Awake in a process counts a launch.
	/// </summary>
	private static bool _isCheckedThisLaunch = false;
	public bool isMainInstance = false;
	public string appleAppId;
	public string androidAppUrl;

	public void Awake()
	{
		IncreaceLaunchCount();
	}
	
	/// <summary>
	/// Texts come from localization keys; OnDialogEvent receives the result on the COMPLETE event.
	/// </summary>
	public void OpenRateAppDialog()
	{
		MobileNativeRateUs rateUs = new MobileNativeRateUs(Localization.Get("rate_us_header"), Localization.Get("rate_us_text"), Localization.Get("rate_us_button_rate"), Localization.Get("rate_us_button_later"), Localization.Get("rate_us_button_no"));
		rateUs.SetAppleId(appleAppId);
		rateUs.SetAndroidAppUrl(androidAppUrl);
		rateUs.addEventListener(MobileNativeDialog.COMPLETE, OnDialogEvent);
		rateUs.Start();
	}
	
	public void OnDialogEvent(CEvent e)
	{
		Debug.Log(e);
		// The event data carries the result as an int, which is cast to MNDialogResult.
		MNDialogResult result = (MNDialogResult)((int)e.data);
		switch (result)
		{
			//RESULT_RATED
		case MNDialogResult.RATED:
				PlayerPrefs.SetInt(PREF_IS_THIS_VERSION_RATED, 1);
				break;
			//RESULT_REMIND
		case MNDialogResult.REMIND:
				// Stored as a decimal string and read back with long.Parse in IsTimeToRate.
				PlayerPrefs.SetString(PREF_REMINDER_DATE, GameUtils.CurrentTime() + string.Empty);
				break;
			//RESULT_DECLINED
		case MNDialogResult.DECLINED:
				PlayerPrefs.SetInt(PREF_IS_USED_DECLINED, 1);
				break;
		}
        // Every result is reported, including any not handled above, and the prefs are saved
        // afterwards.
        SingletonCrossScene<AnalyticsHelper>.Instance().OnRateUs(result);
		PlayerPrefs.Save();
	}
	
	
	#region Private Methods
	private static void IncreaceLaunchCount()
	{
		if (_isCheckedThisLaunch)
			return;
		_isCheckedThisLaunch = true;
		
		// A null default tells a first run apart from a stored version.
		string tracking_version = PlayerPrefs.GetString(PREF_TRACKING_VERSION, null);
		if (tracking_version == null) 
		{
			PlayerPrefs.SetString(PREF_TRACKING_VERSION, "1.0.0");
			tracking_version = "1.0.0";
		}
		
		if (tracking_version.Equals("1.0.0")) 
		{
			// "0" means no first launch has been recorded yet.
			long first_launch = long.Parse(PlayerPrefs.GetString(PREF_FIRST_LAUNCH, "0"));		
			if (first_launch == 0) 
			{
				first_launch = GameUtils.CurrentTime();
				PlayerPrefs.SetString(PREF_FIRST_LAUNCH, first_launch.ToString());
			}
			// A missing count reads as 0, so the first launch stores 1.
			int use_count = PlayerPrefs.GetInt(PREF_USE_COUNT);
			use_count ++;
			PlayerPrefs.SetInt(PREF_USE_COUNT, use_count);
			Debug.Log("RateApp: Use count: " + use_count);
		}
		else 
		{
			//The user upgraded to a new version of the app.
			//Reset all preferences so that we can hassle the user about rating on this version as well if he is still using it after a few days/times.
			PlayerPrefs.SetString(PREF_TRACKING_VERSION, "1.0.0");
			PlayerPrefs.SetString(PREF_FIRST_LAUNCH, GameUtils.CurrentTime() + string.Empty);			
			//First launch is now==curr_launch but curr_launch will get incremented below
			PlayerPrefs.SetInt(PREF_USE_COUNT, 1);				
			PlayerPrefs.SetInt(PREF_IS_THIS_VERSION_RATED, 0);
			PlayerPrefs.SetInt(PREF_IS_USED_DECLINED, 0);
			PlayerPrefs.SetString(PREF_REMINDER_DATE, 0 + string.Empty);
		}
		// The current launch time is refreshed on every counted launch, in both branches.
		PlayerPrefs.SetString(PREF_CURR_LAUNCH, GameUtils.CurrentTime() + string.Empty);
		PlayerPrefs.Save();
	}
	#endregion
	
	#region Static Methods
	/// <summary>
	/// Every check must pass. The thresholds are millisecond counts compared with differences of
	/// GameUtils.CurrentTime. This launch must have started at least 5*60*1000 = 300000 ago, and
	/// the first launch at least DAYS_UNTIL_PROMPT days ago (3 days would be 259200000). The use
	/// count must reach USES_UNTIL_PROMPT, the player must not have declined or rated, and the last
	/// reminder must be at least DAYS_BEFORE_REMINDING days old.
	/// </summary>
	public static bool IsTimeToRate()
	{
		long curr_launch = long.Parse(PlayerPrefs.GetString(PREF_CURR_LAUNCH, "0"));
		int USE_UNTIL_ANALYZE = 5 * 60 * 1000;
		if (GameUtils.CurrentTime() - curr_launch < USE_UNTIL_ANALYZE)
			return false;
		
		long first_launch = long.Parse(PlayerPrefs.GetString(PREF_FIRST_LAUNCH, "0"));		
		int USE_UNTIL_PROMPT = 24 * 60 * 60 * 1000 * GameParameters.DAYS_UNTIL_PROMPT;
		long millisSinceFirstLaunch = GameUtils.CurrentTime() - first_launch;		
		if (millisSinceFirstLaunch < USE_UNTIL_PROMPT)
			return false;
		
		int use_count = PlayerPrefs.GetInt(PREF_USE_COUNT);
		if (use_count < GameParameters.USES_UNTIL_PROMPT)
			return false;
		
		int is_used_declined = PlayerPrefs.GetInt(PREF_IS_USED_DECLINED, 0);
		if (is_used_declined != 0)
			return false;
		
		int is_this_version_rated = PlayerPrefs.GetInt(PREF_IS_THIS_VERSION_RATED, 0);
		if (is_this_version_rated != 0)
			return false;
		
		// With no reminder stored, the value 0 makes the elapsed time equal to the current time
		// value.
		long reminder_date = long.Parse(PlayerPrefs.GetString(PREF_REMINDER_DATE, "0"));
		long millisSinceReminder = GameUtils.CurrentTime() - reminder_date;
		int REMINDER = 24 * 60 * 60 * 1000 * GameParameters.DAYS_BEFORE_REMINDING;
		if (millisSinceReminder < REMINDER)
			return false;
		return true;
	}
	#endregion
}
