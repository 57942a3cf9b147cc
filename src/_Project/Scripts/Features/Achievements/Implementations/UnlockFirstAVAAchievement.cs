/*
 * Unlocks once the player owns an AVA. On load it sums AVA levels across the dust shops and
 * unlocks at once if the total is above zero. Otherwise it waits for the static
 * ShopItem.OnItemPurchased to report a DustShopItemId.AVA purchase, then unsubscribes.
 */
using System;
using System.Linq;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class UnlockFirstAVAAchievement : AbstractAchievement
    {
        [SerializeField] private ShopManager shopManager;
        
        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            if (OwnedAvas() > 0)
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
            if (!id.Equals(DustShopItemId.AVA))
            {
                return;
            }
            
            Level++;
            AchievementUnlocked();
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }
        
        private int OwnedAvas()
        {
            // Only shops keyed by a DustTypeId count. Each contributes its AVA item's Level, or
            // null when it has no such item, and LINQ's Sum over nullable ints skips nulls.
            return shopManager.Shops
                .Where(pair => pair.Key.IsType<DustTypeId>())
                .Select(pair => pair.Value.GetUpgradeItem(DustShopItemId.AVA)?.Level)
                .Sum() ?? 0;
        }
    }
}
