// Stand-in for UnityEngine.Analytics (Unity Analytics: Analytics.enabled and the AnalyticsEvent standard and
// custom events): nothing is sent anywhere; every event is printed to Host.Out as
// "[analytics] name {k=v,...}" so a run shows them. Standard events carry their standard names and parameters
// (screen_visit/screen_name, level_start/level_name, ...).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            return Send(customEventName, null, null, eventData);
        }

        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null)
        {
            return Send("screen_visit", "screen_name", screenName, eventData);
        }

        public static AnalyticsResult LevelStart(string levelName, IDictionary<string, object> eventData = null)
        {
            return Send("level_start", "level_name", levelName, eventData);
        }

        public static AnalyticsResult LevelFail(string levelName, IDictionary<string, object> eventData = null)
        {
            return Send("level_fail", "level_name", levelName, eventData);
        }

        public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> eventData = null)
        {
            return Send("level_complete", "level_name", levelName, eventData);
        }

        public static AnalyticsResult LevelQuit(string levelName, IDictionary<string, object> eventData = null)
        {
            return Send("level_quit", "level_name", levelName, eventData);
        }

        private static AnalyticsResult Send(string name, string key, object value, IDictionary<string, object> eventData)
        {
            if (!Analytics.enabled)
            {
                return AnalyticsResult.AnalyticsDisabled;
            }
            var data = new Dictionary<string, object>();
            if (key != null)
            {
                data[key] = value;
            }
            if (eventData != null)
            {
                foreach (var pair in eventData)
                {
                    data[pair.Key] = pair.Value;
                }
            }
            // This stub sends nothing and never checks parameter count or size, so it returns only
            // Ok or AnalyticsDisabled. Unity Analytics queues the event for upload and can reject
            // events that are too large.
            Host.Out.WriteLine("[analytics] " + name + " {" + string.Join(",", data.Select(p => p.Key + "=" + p.Value)) + "}");
            return AnalyticsResult.Ok;
        }
    }
}
