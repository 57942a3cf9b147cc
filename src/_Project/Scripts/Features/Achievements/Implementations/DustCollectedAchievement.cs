/*
 * Tracks the collected lump total of one dust type, as kept by GlobalStatisticsManager, and raises
 * the achievement level through ten fixed thresholds. Start builds one level info per threshold
 * from the assigned dustSO and sets the level count to match. OnLoad looks up the statistics
 * manager and grants every threshold already met. Only after that does it subscribe to lump
 * changes, so later gains unlock at most one level per event. GetProgress reports the collected
 * total as a fraction of the next threshold.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.Numbers;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class DustCollectedAchievement : AbstractAchievement
    {
        /// <summary>
        /// Thresholds in ascending order. collectSteps[Level] is the target for the next level, and
        /// the list count becomes maxLevel.
        /// </summary>
        private readonly List<double> collectSteps = new List<double>
        {
            100, 500, 1000, 10000, 100000, 1000000, 10000000,
            100000000, 1000000000, 10000000000,
        };

        [SerializeField] public DustSO dustSO;

        private GlobalStatisticsManager globalStatisticsManager;

        protected override void Start()
        {
            base.Start();
            // Each threshold becomes one level with the same title, icon and 2-token reward. Only
            // the description changes, showing the threshold formatted by NumberNotationManager
            // with "N0".
            AchievementSO.AchievementLevelInfos = collectSteps.Select(step => new AchievementSO.AchievementLevelInfo
                {
                    title = $"Collect {dustSO.Name}!",
                    description =
                        $"Collect {NumberNotationManager.Instance.FormatNumber(step, "N0")} {dustSO.Name} to unlock this achievement.",
                    icon = dustSO.icon,
                    tokenReward = 2,
                })
                .ToList();
            AchievementSO.maxLevel = AchievementSO.AchievementLevelInfos.Count;
        }

        public override void OnLoad()
        {
            // The manager is found here rather than serialized, so every method that reads
            // statistics depends on OnLoad having run first.
            globalStatisticsManager = FindObjectOfType<GlobalStatisticsManager>();
            PreCheckAchievement();

            dustSO.OnLumpAmountChanged += OnLumpAmountChanged;
        }

        private void OnDestroy()
        {
            dustSO.OnLumpAmountChanged -= OnLumpAmountChanged;
        }

        private void PreCheckAchievement()
        {
            // A dust type with no statistics entry yet counts as 0 collected, which stops the loop
            // below at the first threshold.
            var collected = globalStatisticsManager.DustStatistics
                .TryGetValue(dustSO.dustTypeId, out var dustStatistics)
                ? dustStatistics.DustLumpsCollected
                : 0;

            // Starts at the saved level and unlocks consecutive thresholds that are met. For
            // example, Level 1 with 1500 collected unlocks 500 and 1000, stops at 10000 and leaves
            // Level 3.
            for (var levelIndex = Level; levelIndex < collectSteps.Count; levelIndex++)
            {
                var expectedCollected = collectSteps[levelIndex];
                if (!(collected >= expectedCollected))
                {
                    break;
                }

                Level++;
                AchievementUnlocked(levelIndex + 1);
            }
        }

        private void OnLumpAmountChanged(DustSO dustso, double changedby, double totallumps)
        {
            // Ignores other dust types, decreases and a finished achievement. A change of exactly
            // zero still falls through to the check.
            if (dustso.dustTypeId != dustSO.dustTypeId || changedby < 0 || IsMaxLevel)
            {
                return;
            }

            // Reads the running total from statistics rather than using the totallumps value
            // passed with the event.
            var collected = globalStatisticsManager.DustStatistics[dustSO.dustTypeId].DustLumpsCollected;
            var currentLevelRequiredCollected = collectSteps[Level];
            // Still below the next threshold, so only progress listeners are notified.
            if (collected < currentLevelRequiredCollected)
            {
                InvokeProgressChange();
                return;
            }

            // At most one level per event, even if the total has passed several thresholds. The
            // rest unlock on later events.
            Level++;
            AchievementUnlocked(Level);
        }

        public override float GetProgress()
        {
            if (IsMaxLevel)
            {
                return 1;
            }

            var collected = globalStatisticsManager.DustStatistics[dustSO.dustTypeId].DustLumpsCollected;
            var currentLevelRequiredCollected = collectSteps[Level];
            // For example, 250 collected against the 500 threshold gives 0.5.
            return (float)(collected / currentLevelRequiredCollected);
        }
    }
}
