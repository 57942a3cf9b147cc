/*
 * Raises an achievement through six counts of opened common chests, read from
 * GlobalStatisticsManager. Start subscribes to chest opens, while OnLoad builds the level infos
 * and grants every count already reached. Each common chest opened starts a coroutine that reads
 * the count only after the rest of that frame has run, then unlocks at most one level. GetProgress
 * divides the count by the next threshold.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Statistics;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class OpenCommonChestsAchievement : AbstractAchievement
    {
        /// <summary>
        /// Ascending thresholds. chestSteps[Level] is the next target, and the list count becomes
        /// maxLevel.
        /// </summary>
        private readonly List<int> chestSteps = new List<int> { 1, 5, 10, 20, 50, 100 };
        [SerializeField] private Sprite icon;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        [SerializeField] private ChestManager chestManager;

        protected override void Start()
        {
            base.Start();
            // Stays subscribed for the object's whole life; the handler itself skips other chest
            // types and a finished achievement.
            chestManager.OnChestOpened += OnChestOpened;
        }

        private void OnDestroy()
        {
            chestManager.OnChestOpened -= OnChestOpened;
        }

        public override void OnLoad()
        {
            // The reward is 2 × (index + 1): 2 tokens for 1 chest, rising to 12 for 100 chests.
            AchievementSO.AchievementLevelInfos = chestSteps
                .Select((step, i) => new AchievementSO.AchievementLevelInfo
                {
                    title = $"Common Chests!",
                    description = $"Open {step} common chests to unlock this achievement.",
                    icon = icon,
                    tokenReward = 2 * (i + 1),
                })
                .ToList();
            AchievementSO.maxLevel = AchievementSO.AchievementLevelInfos.Count;
            PreCheckAchievement();
        }

        private void PreCheckAchievement()
        {
            // A missing Common entry leaves opened at 0, so the loop stops at the first threshold.
            globalStatisticsManager.OpenedChests.TryGetValue(ChestId.Common, out var opened);
            // For example, Level 1 with 12 opened unlocks 5 and 10, stops at 20 and leaves Level
            // 3.
            for (var levelIndex = Level; levelIndex < chestSteps.Count; levelIndex++)
            {
                var expectedOpened = chestSteps[levelIndex];
                if (opened < expectedOpened)
                {
                    break;
                }

                Level++;
                AchievementUnlocked(levelIndex + 1);
            }
        }

        private void OnChestOpened(ChestId chestId)
        {
            if (chestId != ChestId.Common)
            {
                return;
            }

            if (IsMaxLevel)
            {
                return;
            }

            // Each open gets its own coroutine, so several opens in one frame each queue a
            // separate check.
            StartCoroutine(DelayedCheck());
        }

        private IEnumerator DelayedCheck()
        {
            yield return new WaitForEndOfFrame();

            globalStatisticsManager.OpenedChests.TryGetValue(ChestId.Common, out var opened);
            // One level per opened chest at most; levels skipped in one frame are granted on later
            // openings. A check queued before an earlier one reached the last level stops here.
            if (IsMaxLevel || opened < chestSteps[Level])
            {
                yield break;
            }

            // Unlocked a new level
            Level++;
            AchievementUnlocked(Level);
        }

        public override float GetProgress()
        {
            if (IsMaxLevel)
            {
                return 1;
            }

            globalStatisticsManager.OpenedChests.TryGetValue(ChestId.Common, out var opened);
            var currentLevelRequiredOpened = chestSteps[Level];
            // The int count is cast to float before dividing, so 3 opened against 5 gives 0.6
            // rather than 0.
            return (float)opened / currentLevelRequiredOpened;
        }
    }
}
