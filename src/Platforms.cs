using UnityEngine;

/// <summary>The store platform the build runs on.</summary>
public class Platforms
{
    public enum Common
    {
        Mobile,
        Steam
    }

    public static Common SelectedCommon
    {
        get
        {
            return Application.isMobilePlatform ? Common.Mobile : Common.Steam;
        }
    }
}
