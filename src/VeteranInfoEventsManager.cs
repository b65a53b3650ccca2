/*
 * Classifies info event ids by prefix as veteran congratulation or reminder events. Only
 * congratulation events can be shown, and only for a veteran the account should notify. Each id is
 * shown at most once, which is recorded in PlayerPrefs.
 */
using System;
using UnityEngine;


public class VeteranInfoEventsManager : MonoBehaviour
{
    private enum InfoEventType
    {
        None = 0,
        Congrats,
        Reminder
    }

    private static InfoEventType GetVeteranInfoEventType(string infoEventId)
    {
        InfoEventType type = InfoEventType.None;

        if (infoEventId.StartsWith("info_veteran.congrats"))
        {
            type = InfoEventType.Congrats;
        }
        else if (infoEventId.StartsWith("info_veteran.reminder"))
        {
            type = InfoEventType.Reminder;
        }

        return type;
    }

    public static bool IsVeteranInfoEvent(string infoEventId)
    {
        return GetVeteranInfoEventType(infoEventId) != InfoEventType.None;
    }

    public static bool NeedToShowVeteranInfoEvent(string infoEventId)
    {
        InfoEventType type = GetVeteranInfoEventType(infoEventId);

        if (type == InfoEventType.Congrats && AccountUtils.IsVeteran(false) && AccountUtils.ShouldNotifyAboutVeteran())
        {
            // The event id itself is the PlayerPrefs key, and the -1 default means it was never
            // stored. Storing 1 marks it shown before true is returned.
            bool isShown = PlayerPrefs.GetInt(infoEventId, -1) != -1;

            if (!isShown)
            {
                // Save that event was shown
                PlayerPrefs.SetInt(infoEventId, 1);

                return true;
            }
        }
        
        return false;
    }
}
