/*
 * Unlocks once every upgrade item in the AVAShop is at its max level. OnLoad checks this now and
 * otherwise listens to the static purchase event on ShopItem. It rechecks only for purchases whose
 * id is an AVAShopItemId and unsubscribes after the unlock.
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
    public class MaxedAvasAchievement : AbstractAchievement
    {
        [SerializeField] private ShopManager shopManager;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            var currentlyMaxed = AllUpgradesPurchased();
            if (currentlyMaxed)
            {
                Level++;
                AchievementUnlocked(-1);
            }
            else
            {
                ShopItem.OnItemPurchased += OnItemPurchased;
            }
        }

        private void OnDestroy()
        {
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            // Purchases from other shops are skipped before the full scan below is run.
            var isAvaShopItem = id.IsType<AVAShopItemId>();
            if (!isAvaShopItem || !AllUpgradesPurchased())
            {
                return;
            }

            Level++;
            AchievementUnlocked(-1);
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private bool AllUpgradesPurchased()
        {
            // Items that are not UpgradeItem are dropped by OfType. An AVAShop with no upgrade
            // items makes All return true.
            return shopManager
                .GetShop(ShopId.AVAShop)
                .ShopItems
                .Select(pair => pair.Value)
                .OfType<UpgradeItem>()
                .All(shopItem => shopItem.IsMaxLevel);
        }
    }
}
