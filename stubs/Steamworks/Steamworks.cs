// Stand-in for Steamworks.NET (Steamworks): the API calls, callback registration, ids, result codes and callback
// structs the game's Steam achievements use. There is no Steam client here, so every call answers as it does
// when the client is not running: requests fail, reads return false with default values, no callback is ever
// dispatched.
using System;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that.m_GameID;
        }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    // A registration for one callback struct type; callbacks come from SteamAPI.RunCallbacks, which has none
    // to dispatch without a client.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate m_Func;

        Callback(DispatchDelegate func)
        {
            m_Func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }
    }

    public static class SteamAPI
    {
        public static void RunCallbacks()
        {
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(0);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return "";
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            return false;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool SetStat(string pchName, int nData)
        {
            return false;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return "";
        }

        public static bool StoreStats()
        {
            return false;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            return false;
        }
    }
}
