// Stand-in for Steamworks.NET and its SteamManager script: not Steamworks. Steam is not running here, so the
// client is never initialised, no DLC is installed and every stats/achievements call reports failure.

/// <summary>Steam start-up script of the game; Steam never initialises here.</summary>
public static class SteamManager
{
    public static bool Initialized { get { return false; } }
}

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
    }

    public struct CGameID
    {
        public CGameID(AppId_t appId) { }
    }

    public static class SteamUtils
    {
        /// <summary>No Steam client: no application id (0).</summary>
        public static AppId_t GetAppID() { return new AppId_t(); }
    }

    public static class SteamApps
    {
        public static int GetDLCCount() { return 0; }

        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            pAppID = new AppId_t();
            pbAvailable = false;
            pchName = string.Empty;
            return false;
        }

        public static bool BIsDlcInstalled(AppId_t appID) { return false; }
        /// <summary>0: no purchase known.</summary>
        public static uint GetEarliestPurchaseUnixTime(AppId_t nAppID) { return 0; }
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName) { return false; }
        public static bool SetStat(string pchName, int nData) { return false; }
        public static bool StoreStats() { return false; }
    }
}
