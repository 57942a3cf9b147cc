/*
 * Unlocks once at least one golden chest has been opened. OnLoad reads the golden count from
 * GlobalStatisticsManager and unlocks right away if it is above zero. Otherwise it listens for
 * chest opens and, on the first golden one, unlocks without reading the statistics and then
 * unsubscribes.
 */
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Statistics;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class OpenGoldenChestAchievement : AbstractAchievement
    {
        [SerializeField] private ChestManager chestManager;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            // A missing Golden entry and a count of 0 both lead to subscribing instead of
            // unlocking.
            if (globalStatisticsManager.OpenedChests.TryGetValue(ChestId.Golden, out var openedChests) &&
                openedChests > 0)
            {
                Level++;
                AchievementUnlocked(Level);
            }
            else
            {
                chestManager.OnChestOpened += OnChestOpened;
            }
        }

        private void OnDestroy()
        {
            chestManager.OnChestOpened -= OnChestOpened;
        }

        private void OnChestOpened(ChestId chestId)
        {
            if (chestId != ChestId.Golden)
            {
                return;
            }

            Level++;
            AchievementUnlocked(Level);
            chestManager.OnChestOpened -= OnChestOpened;
        }
    }
}
