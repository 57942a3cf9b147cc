/*
 * Raises a playtime achievement through eight thresholds of in-game seconds read from
 * GameTimeTracker. Start builds one level info per threshold, with its readable label and a reward
 * that grows with the level. OnLoad subscribes to the per-minute tick and then grants every
 * threshold already passed. Each later tick either reports progress or unlocks at most one level.
 * GetProgress returns playtime as a fraction of the next threshold.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.GameInfo;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class GameTimeAchievement : AbstractAchievement
    {
        [SerializeField] private Sprite icon;

        /// <summary>
        /// Seconds paired with the text shown in descriptions. The list is ascending, and
        /// playtimeSteps[Level] is the next target.
        /// </summary>
        private readonly List<(double playtime, string readable)> playtimeSteps = new List<(double, string)>
        {
            (3600, "1 hour"),
            (14400, "4 hours"),
            (43200, "12 hours"),
            (86400, "1 day"),
            (259200, "3 days"),
            (604800, "1 week"),
            (1209600, "2 weeks"),
            (2419200, "4 weeks"),
        };

        protected override void Start()
        {
            base.Start();
            // The reward is 2 × (index + 1): 2 tokens for the first level, rising to 16 for the
            // eighth.
            AchievementSO.AchievementLevelInfos = playtimeSteps
                .Select((step, i) => new AchievementSO.AchievementLevelInfo
                {
                    title = $"Playtime!",
                    description = $"Play for {step.readable} to unlock this achievement.",
                    icon = icon,
                    tokenReward = 2 * (i + 1),
                })
                .ToList();
            AchievementSO.maxLevel = AchievementSO.AchievementLevelInfos.Count;
        }

        public override void OnLoad()
        {
            GameTimeTracker.OnMinute += OnMinute;
            PreCheckAchievement();
        }

        private void OnDestroy()
        {
            GameTimeTracker.OnMinute -= OnMinute;
        }

        private void PreCheckAchievement()
        {
            var playtime = GameTimeTracker.InGameTimeSeconds;

            // Starting from the saved level, unlocks each passed threshold in turn. For example,
            // Level 0 with 20000 seconds unlocks 3600 and 14400, stops at 43200 and leaves Level
            // 2.
            for (var levelIndex = Level; levelIndex < playtimeSteps.Count; levelIndex++)
            {
                var expectedPlaytime = playtimeSteps[levelIndex].playtime;
                if (!(playtime >= expectedPlaytime))
                {
                    break;
                }

                Level++;
                AchievementUnlocked(levelIndex + 1);
            }
        }

        private void OnMinute()
        {
            if (IsMaxLevel)
            {
                return;
            }

            var playtime = GameTimeTracker.InGameTimeSeconds;

            var currentLevelRequiredPlaytime = playtimeSteps[Level].playtime;
            // Not reached yet, so only progress listeners are notified, once per minute.
            if (playtime < currentLevelRequiredPlaytime)
            {
                InvokeProgressChange();
                return;
            }

            // At most one level per tick. If playtime is past several thresholds, the others
            // follow on later ticks.
            Level++;
            AchievementUnlocked(Level);
        }

        public override float GetProgress()
        {
            if (IsMaxLevel)
            {
                return 1;
            }

            var playtime = GameTimeTracker.InGameTimeSeconds;

            var currentLevelRequiredPlaytime = playtimeSteps[Level].playtime;
            // For example, 7200 seconds against the 14400 threshold gives 0.5.
            return (float)(playtime / currentLevelRequiredPlaytime);
        }
    }
}
