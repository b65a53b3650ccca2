/*
 * Schedules local notifications when the app pauses or quits, and drops them when it resumes. Each
 * time it sets a 24-hour reminder. It also sets a "mates rested" reminder for the latest rest-end
 * time across the account's mates, but only when that time has not yet passed.
 */
using System;
using UnityEngine;

public class Notifications : SingletonCrossScene<Notifications> {
    private const string NOTIFICATION_FLAG_24H = "notification_flag_24h";
    private const string NOTIFICATION_FLAG_MATES_RESTED = "notification_flag_mates_rested";

    private const int NOTIFICATION_TIME_24H = 86400;
    private const int MILLISECONDS = 1000;
		
	#region Notification operations
    /// <summary>
    /// Pausing schedules both reminders, and resuming drops both by their IDs.
    /// </summary>
    void OnApplicationPause(bool paused) {
        if (paused) {
            SetAllLocalNotifications();
        } else {
            DropAllLocalNotifications();
        }
    }

    void OnApplicationQuit() {
        SetAllLocalNotifications();
    }

    /// <summary>
    /// Returns the largest timeWhenRested over all mates, or 0 when there is no account or no mates
    /// data.
    /// </summary>
    public long GetMateMaxRestTime() {
        if (ServerRequest.account == null || ServerRequest.account.matesData == null) {
            return 0;
        }
        long result = 0;

        foreach (var mate in ServerRequest.account.matesData) {
            if (mate.timeWhenRested >= result) {
                result = mate.timeWhenRested;
            }
        }
        return result;
    }

    public void SetAllLocalNotifications() {
        SetLocalNotification(NOTIFICATION_FLAG_24H, NOTIFICATION_TIME_24H, LocalizationUtils.LocalizeText("notification_text_24h"));

        // With no rest still pending, only the 24-hour reminder is set. An equal time goes on and
        // schedules a delay of 0 seconds.
        if (GameUtils.CurrentTime() > GetMateMaxRestTime()) {
            return;
        }
        // The difference is treated as milliseconds and turned into seconds, so 90000 left gives
        // 90. It must fit in an int before the division, or Convert.ToInt32 throws
        // OverflowException.
        int s = Convert.ToInt32(GetMateMaxRestTime() - GameUtils.CurrentTime()) / MILLISECONDS;
        SetLocalNotification(NOTIFICATION_FLAG_MATES_RESTED, s, LocalizationUtils.LocalizeText("notification_text_mates_rested"));
    }
    public void DropAllLocalNotifications() {
        DropLocalNotification(NOTIFICATION_FLAG_24H);
        DropLocalNotification(NOTIFICATION_FLAG_MATES_RESTED);
    }

    public static void SetLocalNotification(string notificationID, int alarmTime, string message) {
    }
    public static void DropLocalNotification(string notificationID) {
    }
		
	#endregion

}
