/*
 * Unlocks through the prestige shop's Managers item. On load it unlocks directly if that item is
 * already at max level. Otherwise the first purchase event for that id unlocks the achievement and
 * unsubscribes.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class UnlockManagersAchievement : AbstractAchievement
    {
        [SerializeField] private ShopManager shopManager;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            // The load path requires the item at its max level, while the event path unlocks on
            // any purchase of it, whatever the number of levels bought.
            if (shopManager.GetUpgradeItem(PrestigeShopItemId.Managers).IsMaxLevel)
            {
                Level++;
                AchievementUnlocked();
                return;
            }

            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        private void OnDestroy()
        {
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            if (!id.Equals(PrestigeShopItemId.Managers))
            {
                return;
            }
            
            Level++;
            AchievementUnlocked();
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }
    }
}
