// Stand-in for the mobile native dialogs kit (MN*, with its CEvent event system): not that kit. No native
// dialog is drawn: a started dialog waits in MobileNativeDialog.Shown until the host or a test picks one of
// its buttons, then answers its listeners.
using System;
using System.Collections.Generic;

/// <summary>What a dialog sends to its listeners: the result as data.</summary>
public class CEvent
{
    public readonly object data;
    public CEvent(object data) { this.data = data; }
}

namespace Skyrim.Common
{
    /// <summary>Keeps listeners by event name and calls them in the order they were added.</summary>
    public class EventDispatcherBase
    {
        readonly Dictionary<string, List<Action<CEvent>>> _listeners = new Dictionary<string, List<Action<CEvent>>>();

        public void addEventListener(string eventName, Action<CEvent> handler)
        {
            if (!_listeners.TryGetValue(eventName, out List<Action<CEvent>> list))
                _listeners[eventName] = list = new List<Action<CEvent>>();
            list.Add(handler);
        }

        public void dispatch(string eventName, object data)
        {
            if (!_listeners.TryGetValue(eventName, out List<Action<CEvent>> list)) return;
            CEvent e = new CEvent(data);
            foreach (Action<CEvent> handler in list.ToArray()) handler(e);
        }
    }
}

public static class MobileNativeDialog
{
    /// <summary>Event a dialog dispatches when a button is picked; its data is the result code.</summary>
    public const string COMPLETE = "complete";
    /// <summary>The dialog on screen, or null.</summary>
    public static MobileNativeRateUs Shown { get; internal set; }
}

/// <summary>The rate-us dialog with three buttons: rate, later, no.</summary>
public class MobileNativeRateUs : Skyrim.Common.EventDispatcherBase
{
    /// <summary>Result codes for the rate, later and no buttons (the game's MNDialogResult RATED, REMIND, DECLINED).</summary>
    static readonly int[] Results = { 2, 3, 4 };

    public readonly string title, message;
    public readonly string[] buttons;
    public string appleId, androidAppUrl;

    public MobileNativeRateUs(string title, string message, string rate, string later, string no)
    {
        this.title = title;
        this.message = message;
        buttons = new[] { rate, later, no };
    }

    public void SetAppleId(string id) { appleId = id; }
    public void SetAndroidAppUrl(string url) { androidAppUrl = url; }

    public void Start() { MobileNativeDialog.Shown = this; }

    /// <summary>Picks the shown dialog's button with this label: the dialog closes and answers COMPLETE.</summary>
    public void PickButton(string label)
    {
        int i = Array.IndexOf(buttons, label);
        if (MobileNativeDialog.Shown != this || i < 0)
            throw new InvalidOperationException("No button '" + label + "' on a shown dialog");
        MobileNativeDialog.Shown = null;
        dispatch(MobileNativeDialog.COMPLETE, Results[i]);
    }
}
