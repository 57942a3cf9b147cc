/*
 * Builds the upgrade menu for the shop automation shop, listing only unlocked items. Dust-typed
 * items get their dust asset attached to the row. Exposes a single enable-all or disable-all
 * action, which it forwards to ShopAutomationManager.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.UIScripts.Menus.UpgradeMenus;
using UnityEngine;

namespace _Project.Scripts.Features.ShopAutomation.UI
{
    public class ShopAutomationShopController : UpgradeMenu<UpgradeRow>
    {
        private Dust.DustManager dustManager;
        private ShopAutomationManager shopAutomationManager;

        protected void Start()
        {
            dustManager = FindObjectOfType<Dust.DustManager>();
            shopAutomationManager = FindObjectOfType<ShopAutomationManager>();

            SetUpgrades(ShopId.ShopAutomationShop);
        }

        protected override bool CanAddRow(ShopItem shopItem)
        {
            return shopItem.Unlocked();
        }

        protected override void RowAdded(UpgradeRow row, ShopItem shopItem)
        {
            // Bot items keyed by DustTypeId are given their dust asset. Other items, such as the
            // AVA auto buyer, get none.
            if (shopItem.ShopItemId.GetType() == typeof(Persistence.Id.DustTypeId))
                row.SetUpgrade(shopItem as UpgradeItem,
                    dustManager.GetDustSOById((Persistence.Id.DustTypeId)shopItem.ShopItemId));
            else
                row.SetUpgrade(shopItem as UpgradeItem);
        }

        public void SetAllShopBotEnabledState(bool enabled)
        {
            if (enabled) shopAutomationManager.EnableAllShopBots();
            else shopAutomationManager.DisableAllShopBots();
        }
    }
}
