// Stand-in for UnityEngine.RemoteSettings (Unity Remote Settings): there is no settings server and no stored value,
// so every Get* returns the caller's default. As Unity does after its start-up fetch, Completed is raised once the
// fetch has ended: here on the frame after a handler is added, with (wasUpdatedFromServer: false, settingsChanged:
// false, serverResponse: 0), so the game's OnComplete runs and its own defaults stand.
using System;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        private static Action<bool, bool, int> completed;
        private static readonly object FetchKey = new object();

        public static event Action<bool, bool, int> Completed
        {
            add
            {
                completed += value;
                Networking.ServiceRunner.PostOnce(FetchKey, () => completed?.Invoke(false, false, 0));
            }
            remove
            {
                completed -= value;
            }
        }

        internal static void Reset()
        {
            completed = null;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return defaultValue;
        }
    }
}
