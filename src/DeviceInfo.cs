using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// What the game asks of the device: the internet connection, waking from sleep and the screen's density.
/// </summary>
public class DeviceInfo
{
    public enum InternetStatus
    {
        NoInternet,
        InternetByWiFi,
        InternetByCellular
    }

    // A screen is high-DPI from this density; a phone-sized one is under this diagonal, in inches.
    private const float HIGH_DPI = 200f;
    private const float SMALL_SCREEN_INCHES = 7f;

    public static InternetStatus currentInternetStatus { get; private set; }

    public static bool deviceWakeupFromSleep { get; set; }

    public static bool IsConnectedToInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static IEnumerator CheckInternetConnection()
    {
        return CheckInternetConnection(null);
    }

    /// <summary>Notes the connection's kind and hands it to the callback, with an error text when there is none.</summary>
    public static IEnumerator CheckInternetConnection(Action<InternetStatus, string> callback)
    {
        yield return null;
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                currentInternetStatus = InternetStatus.InternetByWiFi;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                currentInternetStatus = InternetStatus.InternetByCellular;
                break;
            default:
                currentInternetStatus = InternetStatus.NoInternet;
                break;
        }
        if (callback != null)
        {
            callback(currentInternetStatus, currentInternetStatus == InternetStatus.NoInternet ? "no internet connection" : null);
        }
    }

    public static bool IsHighDPI()
    {
        return Screen.dpi >= HIGH_DPI;
    }

    /// <summary>True on a dense screen of phone size, where the interface is too small to read as made.</summary>
    public static bool NeedIncreaseUiSize()
    {
        if (!IsHighDPI())
        {
            return false;
        }
        float inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
        return inches < SMALL_SCREEN_INCHES;
    }
}
