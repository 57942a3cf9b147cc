// Stand-in for Steamworks.NET (namespace Steamworks): a signed-in Steam user who owns no DLC, has the overlay on and
// authorises no micro-transaction. Achievements and stats are kept in memory; RequestCurrentStats answers with
// UserStatsReceived_t on the next frame; no other callback is ever raised.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_AddToCartAndShow = 2
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
    }

    public struct DlcInstalled_t
    {
    }

    public struct MicroTxnAuthorizationResponse_t
    {
        public const int k_iCallback = 152;
        public uint m_unAppID;
        public ulong m_ulOrderID;
        public byte m_bAuthorized;
    }

    public sealed class Callback<T> : IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();
        private readonly DispatchDelegate func;

        static Callback()
        {
            SteamStandIn.resets.Add(registered.Clear);
        }

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        public void Dispose()
        {
            registered.Remove(this);
        }

        internal static void Raise(T data)
        {
            foreach (var callback in registered.ToArray())
            {
                callback.func(data);
            }
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(SteamStandIn.AppId);
        }

        public static bool IsOverlayEnabled()
        {
            return true;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(SteamStandIn.SteamId);
        }
    }

    public static class SteamApps
    {
        /// <summary>
        /// In this stub, this is always false for any app id. Steamworks.NET asks the Steam client
        /// whether the DLC is installed.
        /// </summary>
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return false;
        }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            UnityEngine.Host.Out.WriteLine("[steam] overlay: store page of app " + nAppID + " (" + eFlag + ")");
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            ServiceRunner.Post(() => Callback<UserStatsReceived_t>.Raise(
                new UserStatsReceived_t { m_nGameID = SteamStandIn.AppId }));
            return true;
        }

        /// <summary>
        /// In this stub, any name is accepted and the call returns true. Steamworks.NET returns
        /// false for an achievement the app does not define, or before stats have been received.
        /// </summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamStandIn.achievements.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamStandIn.achievements.Add(pchName);
            return true;
        }

        /// <summary>
        /// In this stub, an unknown stat yields 0 and the call still returns true. Steamworks.NET
        /// returns false in that case.
        /// </summary>
        public static bool GetStat(string pchName, out float pData)
        {
            SteamStandIn.stats.TryGetValue(pchName, out pData);
            return true;
        }

        /// <summary>
        /// In this stub, nothing is uploaded. Steamworks.NET sends the changed stats and
        /// achievements to Steam.
        /// </summary>
        public static bool StoreStats()
        {
            return true;
        }
    }

    /// <summary>The state behind the Steam stand-in; Reset is for Host.Reset.</summary>
    public static class SteamStandIn
    {
        /// <summary>The app id the game runs as (the game's own Steam ids are placeholders 0).</summary>
        public const uint AppId = 0;

        /// <summary>The signed-in user's Steam id (an individual account).</summary>
        public const ulong SteamId = 76561197960265729UL;

        internal static readonly HashSet<string> achievements = new HashSet<string>();
        internal static readonly Dictionary<string, float> stats = new Dictionary<string, float>();
        internal static readonly List<Action> resets = new List<Action>();

        /// <summary>No achievements or stats, no registered callbacks.</summary>
        public static void Reset()
        {
            achievements.Clear();
            stats.Clear();
            foreach (var reset in resets)
            {
                reset();
            }
        }
    }
}
