/*
 * Mirrors local achievements flagged for Steam onto the player's Steam achievements. Each save
 * load rebuilds the tracked ids, subscribes to the global achievement events and starts a
 * coroutine that waits for Steam and requests stats. Nothing is sent until the stats callback sets
 * statsRetrieved, after which achievements reaching max level are unlocked in Steam.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.Utils;
using JetBrains.Annotations;
using Steamworks;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements
{
    public class SteamAchievementManager : MonoBehaviour
    {
        [SerializeField] private AchievementManager achievementManager;

        [SerializeField, Range(0f, 0.5f)] [Header("E.g. 0.1 will trigger for every 10 percent increase and update in Steam.")]
        private float percentageInterval = 0.1f;

        private List<string> steamAchievementIds = new();
    
        private Dictionary<string,float> lastProgressCache = new ();
    
        /// <summary>
        /// Keeping the Callback object in a field stops it from being garbage collected, which
        /// would end the calls to OnUserStatsReceived.
        /// </summary>
        [UsedImplicitly] private Callback<UserStatsReceived_t> mUserStatsReceived;

        /// <summary>
        /// Set by the first stats reply for this app. Until then the level-up handler returns
        /// without touching Steam.
        /// </summary>
        private bool statsRetrieved;
        private void Awake()
        {
            SaveManager.OnLoadEvent += OnLoad;
        }

        private void OnDestroy()
        {
            SaveManager.OnLoadEvent -= OnLoad;
            
            AbstractAchievement.OnAnyAchievementLevelUp -= OnAnyAchievementLevelUp;
            AbstractAchievement.OnAnyAchievementProgressChanged -= OnAnyAchievementProgressChanged;
        }

        private void OnLoad()
        {
            // Only achievements flagged for Steam are tracked, and empty or "Undefined" ids are
            // dropped.
            steamAchievementIds = achievementManager.Achievements.Values
                .Where(achievement => achievement.AchievementSO.isSteamAchievement)
                .Select(achievement => achievement.AchievementSO.AchievementId)
                .Where(id => !string.IsNullOrEmpty(id) && id != "Undefined")
                .ToList();
            
            lastProgressCache = achievementManager.Achievements.Values
                .Where(achievement => steamAchievementIds.Contains(achievement.AchievementSO.AchievementId))
                .ToDictionary(achievement => achievement.AchievementSO.AchievementId, achievement => achievement.GetProgress());
        
            AbstractAchievement.OnAnyAchievementLevelUp += OnAnyAchievementLevelUp;
            AbstractAchievement.OnAnyAchievementProgressChanged += OnAnyAchievementProgressChanged;

            StartCoroutine(GetSteamStats());
        }

        private IEnumerator GetSteamStats()
        {
            var waitForSeconds = new WaitForSeconds(3f);
            while (!SteamManager.Initialized)
            {
                Log.Debug("SteamAchievementManager.GetSteamStats: Waiting for Steam to initialize.");
                yield return waitForSeconds;
            }
                
            mUserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            // A false result means the request was not sent, so it is retried every three seconds.
            // A true result only starts the request, and the data arrives later through the
            // callback.
            while (!SteamUserStats.RequestCurrentStats())
            {
                Log.Debug("SteamAchievementManager.GetSteamStats: Waiting for stats to be retrieved from Steam.");
                yield return waitForSeconds;
            }

            Log.Debug("SteamAchievementManager.GetSteamStats: Stat retrieval from Steam initiated.");
        }

        private void OnAnyAchievementLevelUp(AbstractAchievement achievement, int level)
        {
            // Level-ups that happen before stats arrive are not sent from here.
            // OnUserStatsReceived later unlocks any tracked achievement that is already at max
            // level.
            if (!SteamManager.Initialized || !statsRetrieved)
            {
                return;
            }

            if (!steamAchievementIds.Contains(achievement.AchievementSO.AchievementId))
            {
                return;
            }

            if (!achievement.IsMaxLevel)
            {
                return;
            }

            var steamAchievementId = achievement.AchievementSO.AchievementId;
            bool achievementUnlocked;
            // GetAchievement returns false for an id Steam does not know, which skips the unlock.
            // StoreStats right after sends this one change to Steam.
            if (SteamUserStats.GetAchievement(steamAchievementId, out achievementUnlocked) && !achievementUnlocked)
            {
                SteamUserStats.SetAchievement(steamAchievementId);
                SteamUserStats.StoreStats();
            }
        }

        private void OnAnyAchievementProgressChanged(AbstractAchievement achievement, float progress)
        {
            if (!SteamManager.Initialized || !statsRetrieved)
            {
                return;
            }

            if (achievement.IsMaxLevel)
            {
                return;
            }
        
            if (!steamAchievementIds.Contains(achievement.AchievementSO.AchievementId))
            {
                return;
            }
        }

        private void SetAchievementProgress(AbstractAchievement achievement, float lastProgress, float progress)
        {
        }

        private void OnUserStatsReceived(UserStatsReceived_t param)
        {
            // Only the first reply for this app is handled, so later stat refreshes do not repeat
            // the sync.
            if (statsRetrieved) return;
            // A reply for another app id is logged and ignored. statsRetrieved stays false, so a
            // later matching reply can still be handled.
            if (param.m_nGameID != SteamUtils.GetAppID().m_AppId)
            {
                Log.Error("SteamAchievementManager.OnUserStatsReceived: Game ID mismatch.");
                return;
            }

            Log.Debug("SteamAchievementManager.OnUserStatsReceived: Received stats and achievements from Steam.");
            statsRetrieved = true;

            if (!SteamManager.Initialized)
            {
                return;
            }

            achievementManager.Achievements.Values.ToList().ForEach(achievement =>
            {
                if (!steamAchievementIds.Contains(achievement.AchievementSO.AchievementId))
                {
                    return;
                }
            
                var steamAchievementId = achievement.AchievementSO.AchievementId;
                bool achievementUnlocked;
                // An id Steam cannot read, or one it already shows as unlocked, is left alone.
                if (!SteamUserStats.GetAchievement(steamAchievementId, out achievementUnlocked) || achievementUnlocked)
                {
                    return;
                }

                if (achievement.IsMaxLevel)
                {
                    // SetAchievement only marks the change. The single StoreStats after the loop
                    // sends all of the marked changes together.
                    SteamUserStats.SetAchievement(steamAchievementId);
                    return;
                }

                if (achievement.GetProgress() <= 0f)
                {
                    return;
                }
            
                float lastProgress, steamProgress;
                // The Steam stat with the achievement's id is divided by 100 into a fraction, so
                // 40 becomes 0.4. A failed read counts as 0.
                lastProgress = SteamUserStats.GetStat(steamAchievementId, out steamProgress) ? steamProgress : 0;
                SetAchievementProgress(achievement, lastProgress / 100f, achievement.GetProgress());
            });

            SteamUserStats.StoreStats();
        }

        private void OnValidate()
        {
            var options = new[] {0.05f, 0.1f, 0.125f, 0.2f, 0.25f, 0.5f};
            if (options.Contains(percentageInterval)) return;
            
            // Snaps the value to the nearest allowed interval, so 0.15 becomes 0.125 and 0.3
            // becomes 0.25. OrderBy is stable, so a tie goes to the option listed first.
            percentageInterval = options.OrderBy(value => Mathf.Abs(value - percentageInterval)).First();
        }
    }

}
