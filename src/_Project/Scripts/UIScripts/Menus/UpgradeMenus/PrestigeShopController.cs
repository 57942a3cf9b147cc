/*
 * Lists the prestige shop's items, hiding dust-typed items until that dust has been collected or
 * its upgrade is unlocked; dust rows also get the matching DustSO.
 */
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Statistics;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.UpgradeMenus
{
    public class PrestigeShopController : UpgradeMenu<UpgradeRow>
    {
        private DustManager dustManager;
        private GlobalStatisticsManager globalStatisticsManager;

        protected void Start()
        {
            // Both managers are looked up before SetUpgrades, since CanAddRow and RowAdded read
            // them while the rows are built.
            dustManager = FindObjectOfType<DustManager>();
            globalStatisticsManager = FindObjectOfType<GlobalStatisticsManager>();
            SetUpgrades(ShopId.PrestigeShop);
        }

        protected override bool CanAddRow(ShopItem shopItem)
        {
            bool IsNotDust() => shopItem.ShopItemId.GetType() != typeof(DustTypeId);
            bool HasCollectedDust() => globalStatisticsManager.DustStatistics[(DustTypeId)shopItem.ShopItemId].DustLumpsCollected > 0;
            bool HasUnlockedUpgrade() => shopItem.Unlocked.Invoke();

            // Short-circuit order matters: the DustTypeId cast in HasCollectedDust runs only after
            // IsNotDust is false. A dust item with zero lumps collected and a locked upgrade is
            // left out.
            return IsNotDust() || HasCollectedDust() || HasUnlockedUpgrade();
        }

        protected override void RowAdded(UpgradeRow row, ShopItem shopItem)
        {
            if (shopItem.ShopItemId.GetType() == typeof(DustTypeId))
            {
                row.SetUpgrade(shopItem as UpgradeItem, dustManager.GetDustSOById((DustTypeId)shopItem.ShopItemId));
                return;
            }

            row.SetUpgrade(shopItem as UpgradeItem);
        }
    }
}
