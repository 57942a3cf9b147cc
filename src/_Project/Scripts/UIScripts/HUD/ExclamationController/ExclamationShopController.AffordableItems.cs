/*
 * Drives the exclamation for the shop picked by shopId, listing unlocked, available items whose
 * own currency covers their price. After each save load it collects the shop's currencies and
 * subscribes to their changes, so any amount change refreshes the exclamation. For the vacuum
 * shop, a purchase of UnlockNextDust also triggers a refresh. The exclamation is hidden when the
 * menu whose id equals the shop's name opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using JetBrains.Annotations;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.ExclamationController
{
    public partial class ExclamationShopController : ExclamationController
    {
        [SerializeField, CanBeNull] private ShopId shopId;
        /// <summary>
        /// Holds the containers subscribed at the last load, so they can be unsubscribed on reload
        /// and on destroy.
        /// </summary>
        private List<ICurrencyContainer> currenciesInShop = new List<ICurrencyContainer>();
        private CurrencyManager currencyManager;
        private ShopManager shopManager;

        protected override void Awake()
        {
            base.Awake();
            // Found in Awake so they exist before the first load event reaches OnLoadEvent.
            currencyManager = FindObjectOfType<CurrencyManager>();
            shopManager = FindObjectOfType<ShopManager>();
            SaveManager.OnLoadEvent += OnLoadEvent;
        }

        protected override void Start()
        {
            base.Start();
            // Requires special exclamation behavior when purchasing dust because of purchasing meter
            if (shopId == ShopId.VacuumShop)
            {
                // The purchase event is static, so it is subscribed only for the vacuum shop.
                ShopItem.OnItemPurchased += OnItemPurchased;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var currencyContainer in currenciesInShop)
            {
                currencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged;
            }

            SaveManager.OnLoadEvent -= OnLoadEvent;
            // Runs for every shop. Removing a handler that was never added leaves a C# event
            // unchanged.
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnLoadEvent()
        {
            // Rebuilt on every load: the set of currencies the shop uses, each container listed
            // once so each handler is added once. The earlier load's handlers are removed first.
            currenciesInShop.ForEach(currencyContainer => currencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged);
            currenciesInShop = shopManager.GetShop(shopId).ShopItems.Values
                .Select(item => item.CurrencyId)
                .OfType<CurrencyId>()
                .Distinct()
                .Select(id => currencyManager.GetCurrencyContainer(id))
                .ToList();

            // OnDestroy unsubscribes exactly the containers of the last load.
            foreach (var currencyContainer in currenciesInShop)
            {
                currencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
            }
            
            UpdateExclamation();
        }

        protected override void OnMenuOpened(MenuSO menuSo)
        {
            // The menu id is compared with the enum name of shopId.
            if (menuSo == null || menuSo.Id != shopId.ToString())
            {
                return;
            }
            SetExclamationVisibility(false);
        }

        private void OnCurrencyAmountChanged(double changedBy, double amount)
        {
            UpdateExclamation();
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            // Only unlocking the next dust triggers a refresh here, and other purchases are
            // ignored.
            if (!id.Equals(DustShopItemId.UnlockNextDust)) return;
            UpdateExclamation();
        }

        protected override string GetAvailableItemsString()
        {
            var availableItems = shopManager.GetShop(shopId).ShopItems.Values
                .Where(item => item.Unlocked() && item.IsAvailable)
                .Where(item => currencyManager.GetCurrencyContainer(item.CurrencyId).CurrencyAmount >= item.GetItemPrice())
                .Select(item => item.ShopItemId.ToString())
                .ToList();
            return string.Join(", ", availableItems);
        }
    }
}
