/*
 * Shows its GameObject only when the Prestige upgrade in the Dirt dust shop is at max level. It
 * checks on each save load, on prestige and whenever the Prestige item is purchased. IsUnlocked
 * reports the last value set rather than querying the shop again.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.MenuAvailableCheckers
{
    public class GravityWellUnlockedChecker : UnlockedChecker
    {
        private bool unlocked;

        protected override void Awake()
        {
            base.Awake();
            SaveManager.OnLoadEvent += OnLoadEvent;
            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        private void OnLoadEvent()
        {
            var upgradeItem = FindObjectOfType<ShopManager>().GetShop(DustTypeId.Dirt)
                .GetUpgradeItem(DustShopItemId.Prestige);
            SetActive(upgradeItem.IsMaxLevel);
        }

        private void OnDestroy()
        {
            ShopItem.OnItemPurchased -= OnItemPurchased;
            SaveManager.OnLoadEvent -= OnLoadEvent;
        }

        private void OnItemPurchased(System.Enum itemId, ShopItem item, int levels)
        {
            // Purchases of any other item are ignored, and the Prestige item changes visibility
            // only if it is an UpgradeItem.
            if (!item.IsID(DustShopItemId.Prestige))
            {
                return;
            }

            if (item is UpgradeItem upgradeItem)
            {
                SetActive(upgradeItem.IsMaxLevel);
            }
        }

        protected void SetActive(bool active)
        {
            unlocked = active;
            // Deactivating the object does not unsubscribe, because the handlers are removed only
            // in OnDestroy, so a later purchase can reactivate it.
            gameObject.SetActive(active);
        }

        public override void OnPrestige()
        {
            OnLoadEvent();
        }
        
        public override bool IsUnlocked()
        {
            return unlocked;
        }

    }
}
