/*
 * Unlocks once the AVA upgrade levels, summed over every shop keyed by a dust type, reach 10.
 * OnLoad checks the sum now and otherwise listens to purchases. It rechecks only when the
 * purchased id equals DustShopItemId.AVA and unsubscribes after the unlock.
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
    public class OwnTenAvasAchievement : AbstractAchievement
    {
        [SerializeField] private ShopManager shopManager;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            // The test is at least 10, so a sum of 12 also unlocks.
            var ownSufficientAvas = OwnedAvas() >= 10;
            if (ownSufficientAvas)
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
            var isAva = id.Equals(DustShopItemId.AVA);
            if (!isAva || OwnedAvas() < 10)
            {
                return;
            }

            Level++;
            AchievementUnlocked(-1);
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private int OwnedAvas()
        {
            // Each shop keyed by a DustTypeId contributes the level of its AVA upgrade. A shop
            // without that item yields null, which Sum skips, so levels 4 and 6 plus one missing
            // item give 10.
            return shopManager
                .Shops
                .Where(pair => pair.Key.IsType<DustTypeId>())
                .Select(pair => pair.Value.GetUpgradeItem(DustShopItemId.AVA)?.Level)
                .Sum() ?? 0;
        }
    }
}
