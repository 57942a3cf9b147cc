/*
 * Drives the exclamation for one dust type, listing the unlocked, available items in that dust's
 * shop that its dust currency can pay for. SetDustType binds the dust type, finds the managers,
 * subscribes to that currency's changes and refreshes the exclamation. The exclamation also
 * refreshes after a save load. It is hidden when the dust menu opens showing this same dust.
 */
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.UIScripts.Menus;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.ExclamationController
{
    public class ExclamationDustSliderController : ExclamationController
    {
        private CurrencyManager currencyManager;
        private ShopManager shopManager;
        private ICurrencyContainer dustCurrencyContainer;
        private DustSO dustType;

        protected override void Awake()
        {
            base.Awake();
            SaveManager.OnLoadEvent += OnLoadEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The container is null when SetDustType never ran, so there is nothing to
            // unsubscribe.
            if (dustCurrencyContainer != null)
            {
                dustCurrencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged;
            }

            SaveManager.OnLoadEvent -= OnLoadEvent;
        }

        protected override void OnMenuOpened(MenuSO menuSo)
        {
            // Ignores every menu except the dust menu.
            if (menuSo == null || menuSo.Id != "DustMenu")
            {
                return;
            }
            
            if (!MenuManager.TryGetCachedMenu(menuSo, out var foundMenu))
                return;

            var dustShopMenu = foundMenu.GetComponent<Menus.UpgradeMenus.DustUpgradeMenu>();
            // The dust menu serves several dust types, so the exclamation is hidden only when it
            // shows this one.
            if (dustShopMenu.CurrentDustSo.dustTypeId != dustType.dustTypeId) return;
            
            //Turn off if the dust shop menu is currently showing the specific dust
            SetExclamationVisibility(false);
        }
        
        public void SetDustType(DustSO dustType)
        {
            this.dustType = dustType;
            currencyManager = FindObjectOfType<CurrencyManager>();
            shopManager = FindObjectOfType<ShopManager>();
            dustCurrencyContainer = currencyManager.GetCurrencyContainer(dustType.dustTypeId);
            // Calling SetDustType again subscribes again without removing the earlier handler.
            dustCurrencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
            UpdateExclamation();
        }

        private void OnLoadEvent()
        {
            UpdateExclamation();
        }

        private void OnCurrencyAmountChanged(double changedBy, double amount)
        {
            // Guards against currency events arriving before SetDustType has set all three fields.
            if (shopManager == null || dustCurrencyContainer == null || dustType == null) return;
            UpdateExclamation();
        }

        protected override string GetAvailableItemsString()
        {
            // Items count as affordable when the dust currency amount is at least their current
            // price. The result is their ids joined by commas, and empty when none qualify.
            var availableItems = shopManager.GetShop(dustType.dustTypeId).ShopItems.Values
                .Where(item => item.Unlocked() && item.IsAvailable) // Filter for available items
                .Where(item => dustCurrencyContainer.CurrencyAmount >= item.GetItemPrice())
                .Select(item => item.ShopItemId.ToString())
                .ToList();
            return string.Join(", ", availableItems);
        }
    }
}
