/*
 * Raises an achievement through seven counts of owned managers taken from ManagersManager. OnLoad
 * builds the level infos, grants every count already reached and then subscribes to owned-manager
 * changes. Each change compares the count of the dictionary passed with the event against the next
 * threshold and unlocks at most one level. GetProgress divides the owned count by that threshold.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.Models;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class OwnManagersAchievement : AbstractAchievement
    {
        /// <summary>
        /// Ascending thresholds from 3 to 15 in steps of 2. managerSteps[Level] is the next target.
        /// </summary>
        private readonly List<int> managerSteps = new List<int> { 3, 5, 7, 9, 11, 13, 15 };
        [SerializeField] private Sprite icon;
        [SerializeField] private ManagersManager managersManager;

        public override void OnLoad()
        {
            base.Start();
            AchievementSO.AchievementLevelInfos = managerSteps
                .Select(step => new AchievementSO.AchievementLevelInfo
                {
                    title = $"Workforce!",
                    description = $"Own {step} managers to unlock this achievement.",
                    icon = icon,
                    tokenReward = 2,
                })
                .ToList();
            AchievementSO.maxLevel = AchievementSO.AchievementLevelInfos.Count;
            PreCheckAchievement();

            ManagersManager.OnOwnedManagersChanged += OnOwnedManagersChanged;
        }

        private void OnDestroy()
        {
            ManagersManager.OnOwnedManagersChanged -= OnOwnedManagersChanged;
        }

        private void PreCheckAchievement()
        {
            var owned = managersManager.OwnedManagers.Count;

            // For example, Level 0 with 6 owned unlocks 3 and 5, stops at 7 and leaves Level 2.
            for (var levelIndex = Level; levelIndex < managerSteps.Count; levelIndex++)
            {
                var expectedOwned = managerSteps[levelIndex];
                if (owned < expectedOwned)
                {
                    break;
                }

                Level++;
                AchievementUnlocked(levelIndex + 1);
            }
        }

        public void OnOwnedManagersChanged(Dictionary<string, ManagerModel> ownedManagers)
        {
            if (IsMaxLevel)
            {
                return;
            }

            // Uses the count passed with the event, while the pre-check and GetProgress read
            // managersManager.OwnedManagers instead.
            if (ownedManagers.Count < managerSteps[Level])
            {
                return;
            }

            // Unlocked a new level
            Level++;
            // One level per change: going from Level 1 to 8 owned unlocks the 5 threshold now and
            // the 7 threshold on a later change.
            AchievementUnlocked(Level);
        }

        public override float GetProgress()
        {
            if (IsMaxLevel)
            {
                return 1;
            }

            var owned = managersManager.OwnedManagers.Count;
            var currentLevelRequiredOwned = managerSteps[Level];
            // For example, 4 owned against the 5 threshold gives 0.8.
            return (float)owned / currentLevelRequiredOwned;
        }
    }
}
