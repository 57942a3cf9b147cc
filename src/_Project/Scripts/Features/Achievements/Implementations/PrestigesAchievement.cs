/*
 * A multi-level achievement driven by the total prestige count in GlobalStatisticsManager, with
 * thresholds 3, 5, 10, 20, 50 and 100. OnLoad builds six level infos with token rewards 2, 4 and
 * so on up to 12, and sets maxLevel to 6. It then catches up on any levels already earned. After
 * that, each OnPrestige call advances at most one level.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Statistics;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class PrestigesAchievement : AbstractAchievement, IPrestigeable
    {
        [SerializeField] private Sprite icon;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;

        private readonly List<int> prestigeSteps = new() { 3, 5, 10, 20, 50, 100};

        public override void OnLoad()
        {
            Start();
                    
            AchievementSO.AchievementLevelInfos = prestigeSteps.Select((step, i) => new AchievementSO.AchievementLevelInfo
            {
                title = "Prestiges!",
                description = $"Prestige {step} times to unlock this achievement.",
                icon = icon,
                tokenReward = 2 * (i + 1)
            }).ToList();
                    
            AchievementSO.maxLevel = AchievementSO.AchievementLevelInfos.Count;
            PreCheckAchievement();
        }

        private void PreCheckAchievement()
        {
            var prestiges = globalStatisticsManager.Prestiges;
                    
            // Starts at the current Level and stops at the first threshold not met. With 12
            // prestiges and Level 0 it unlocks levels 1, 2 and 3, then stops at 20.
            for (var i = Level; i < prestigeSteps.Count; ++i)
            {
                if (prestiges < prestigeSteps[i])
                    break;

                Level++;
                AchievementUnlocked(i + 1);
            }
        }

        public void OnPrestige()
        {
            if (IsMaxLevel)
            {
                return;
            }

            // prestigeSteps[Level] is the threshold for the next level. The IsMaxLevel return
            // above keeps Level below the list's count of 6.
            if (globalStatisticsManager.Prestiges < prestigeSteps[Level])
            {
                return;
            }

            Level++;
            AchievementUnlocked(Level);
        }
        
        public override float GetProgress()
        {
            if (IsMaxLevel)
            {
                return 1f;
            }
            
            var currentPrestiges = globalStatisticsManager.Prestiges;
            var nextLevelPrestiges = prestigeSteps[Level];
            
            // Progress is measured against the next threshold from zero, not from the previous
            // one: 4 prestiges at Level 1 gives 4 / 5 = 0.8.
            return (float)currentPrestiges / nextLevelPrestiges;
        }
    }
}
