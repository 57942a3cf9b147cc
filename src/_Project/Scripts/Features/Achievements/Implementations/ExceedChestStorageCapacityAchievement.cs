/*
 * Raises the achievement level once any chest type is stored above the maximum count ChestManager
 * reports for it. OnLoad checks every ChestId value right away and unlocks immediately if one
 * already exceeds. Otherwise it waits for chest collection events and unsubscribes after the
 * unlock.
 */
using System;
using System.Linq;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class ExceedChestStorageCapacityAchievement : AbstractAchievement
    {
        [SerializeField] private ChestManager chestManager;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            // Scans every ChestId value, not only the collected ones. Types missing from
            // StoredChests count as not exceeding.
            var currentlyExceeding = Enum.GetValues(typeof(ChestId)).Cast<ChestId>().Any(ExceedsStorage);
            if (currentlyExceeding)
            {
                Level++;
                AchievementUnlocked(Level);
                return;
            }

            // Subscribed only when nothing exceeds yet, so an achievement that is already unlocked
            // or at max level never listens.
            chestManager.OnChestCollected += OnChestCollected;
        }

        private void OnDestroy()
        {
            chestManager.OnChestCollected -= OnChestCollected;
        }

        private void OnChestCollected(ChestId chestId)
        {
            if (!ExceedsStorage(chestId))
            {
                return;
            }

            Level++;
            AchievementUnlocked(Level);
            chestManager.OnChestCollected -= OnChestCollected;
        }

        private bool ExceedsStorage(ChestId chestId)
        {
            // Strictly greater than the maximum: 5 stored against a maximum of 5 does not count,
            // while 6 does.
            return chestManager.StoredChests.TryGetValue(chestId, out var stored) &&
                stored > chestManager.GetMaxChestCount(chestId);
        }
    }
}
