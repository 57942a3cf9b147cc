using System;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.GameInfo
{
    /// <summary>
    /// Counts game time while the game runs, raises OnSecond and OnMinute from it, and keeps the
    /// start times and in-game times in the "Time" save section. The values are static so any
    /// script can read them without a reference.
    /// </summary>
    public class GameTimeTracker : MonoBehaviour, ISaveable, IPrestigeable
    {
        public static event Action OnSecond;
        public static event Action OnMinute;

        /// <summary>
        /// When this save was started, in UTC.
        /// </summary>
        public static DateTime GameStartTime { get; private set; }

        /// <summary>
        /// Seconds played in this save, counted only while the game runs.
        /// </summary>
        public static long InGameTimeSeconds { get; private set; }

        public static int InGameTimeMinutes => (int)(InGameTimeSeconds / 60);

        private static DateTime PrestigeStartTime { get; set; }
        private static long InGamePrestigeTimeSeconds { get; set; }
        private static long SessionTimeSeconds { get; set; }

        public static string SessionTimeFormatted => FormatTime(TimeSpan.FromSeconds(SessionTimeSeconds));
        public static string GameTimeFormatted => FormatTime(DateTime.UtcNow - GameStartTime);
        public static string InGameTimeFormatted => FormatTime(TimeSpan.FromSeconds(InGameTimeSeconds));
        public static string PrestigeTimeFormatted => FormatTime(DateTime.UtcNow - PrestigeStartTime);
        public static string InGamePrestigeTimeFormatted => FormatTime(TimeSpan.FromSeconds(InGamePrestigeTimeSeconds));

        /// <summary>
        /// Part of a second carried over to the next frame.
        /// </summary>
        private float secondTimer;

        /// <summary>
        /// A new game starts now; a loaded save replaces these values in RestoreState.
        /// </summary>
        private void Awake()
        {
            GameStartTime = PrestigeStartTime = DateTime.UtcNow;
            InGameTimeSeconds = InGamePrestigeTimeSeconds = SessionTimeSeconds = 0;
        }

        /// <summary>
        /// Follows scaled game time, so a paused game (time scale 0) counts nothing; a frame longer
        /// than a second raises OnSecond once for each whole second.
        /// </summary>
        private void Update()
        {
            secondTimer += Time.deltaTime;

            while (secondTimer >= 1f)
            {
                secondTimer -= 1f;
                InGameTimeSeconds++;
                InGamePrestigeTimeSeconds++;
                SessionTimeSeconds++;

                OnSecond?.Invoke();

                // Minutes are counted from the start of the session, so the first one comes a
                // full minute after the game started.
                if (SessionTimeSeconds % 60 == 0)
                {
                    OnMinute?.Invoke();
                }
            }
        }

        /// <summary>
        /// The prestige clock restarts; the game clock goes on.
        /// </summary>
        public void OnPrestige()
        {
            PrestigeStartTime = DateTime.UtcNow;
            InGamePrestigeTimeSeconds = 0;
        }

        /// <summary>
        /// Example: 90061 seconds shows as 25h 1m 1s.
        /// </summary>
        private static string FormatTime(TimeSpan time)
        {
            return $"{(int)time.TotalHours}h {time.Minutes}m {time.Seconds}s";
        }

        /// <summary>
        /// Shares the "Time" section with the offline rewards and time lapse managers; the keys
        /// differ, so the states merge.
        /// </summary>
        public string GetSaveSectionId() => SaveFileSectionId.Time.ToString();

        public JToken CaptureState() =>
            JObject.FromObject(new TimeModel
            {
                gameStartTime = GameStartTime,
                inGameTime = InGameTimeSeconds,
                prestigeStartTime = PrestigeStartTime,
                inGamePrestigeTime = InGamePrestigeTimeSeconds
            });

        public void RestoreState(JToken state)
        {
            var timeModel = state.ToObject<TimeModel>();
            GameStartTime = timeModel.gameStartTime;
            InGameTimeSeconds = timeModel.inGameTime;
            PrestigeStartTime = timeModel.prestigeStartTime;
            InGamePrestigeTimeSeconds = timeModel.inGamePrestigeTime;
        }
    }
}
