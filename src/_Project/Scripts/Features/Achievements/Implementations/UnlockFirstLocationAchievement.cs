/*
 * Unlocks on the purchase of any item whose id is a LocationId. It subscribes on every load and
 * stays subscribed until destroyed, relying on the handler's own max-level check.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Utils;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class UnlockFirstLocationAchievement : AbstractAchievement
    {
        public override void OnLoad()
        {
            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        private void OnDestroy()
        {
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            // Once the achievement is maxed, later location purchases return here and do not raise
            // Level again.
            if (IsMaxLevel)
            {
                return;
            }
            
            if (!id.IsType<LocationId>())
            {
                return;
            }
            
            Level++;
            AchievementUnlocked();
        }
    }
}
