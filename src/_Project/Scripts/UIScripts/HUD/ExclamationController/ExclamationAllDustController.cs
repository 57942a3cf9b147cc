/*
 * Shows the exclamation mark while some item in a dust-type shop is unlocked, available and
 * affordable, and hides it when the menu with Id "DustMenu" opens. Nothing is wired until a save
 * load. OnLoadEvent then looks up the CurrencyManager and ShopManager, takes the ordered dust
 * types and subscribes to each of their currency containers. After that, any change in a dust
 * amount recomputes the mark through UpdateExclamation. GetAvailableItemsString relies on the
 * fields that the load fills in.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.ExclamationController
{
    public class ExclamationAllDustController : ExclamationController
    {
        List<ICurrencyContainer> dustCurrencyContainers = new List<ICurrencyContainer>();
        List<DustTypeId> dustTypeIds = new List<DustTypeId>();
        private CurrencyManager currencyManager;
        private ShopManager shopManager;

        protected override void Awake()
        {
            base.Awake();
            SaveManager.OnLoadEvent += OnLoadEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // A controller destroyed before any load still has the empty initial list, so nothing
            // is removed here.
            foreach (var currencyContainer in dustCurrencyContainers)
            {
                currencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged;
            }
            SaveManager.OnLoadEvent -= OnLoadEvent;
        }

        private void OnLoadEvent()
        {
            currencyManager = FindObjectOfType<CurrencyManager>();
            shopManager = FindObjectOfType<ShopManager>();
            dustTypeIds = DustManager.AllDustTypesOrdered;
            // Containers are kept in a field so OnDestroy, or the next load, can unsubscribe
            // exactly the ones subscribed.
            dustCurrencyContainers.ForEach(currencyContainer => currencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged);
            // Dust types whose container lookup returns null are dropped, so only existing
            // containers get a handler.
            dustCurrencyContainers = dustTypeIds
                .Select(id => currencyManager.GetCurrencyContainer(id))
                .Where(container => container != null).ToList();
            foreach (var currencyContainer in dustCurrencyContainers)
            {
                currencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
            }
            UpdateExclamation();
        }

        protected override void OnMenuOpened(MenuSO menuSo)
        {
            if ((menuSo == null) || (menuSo.Id != "DustMenu")) return;
            SetExclamationVisibility(false);
        }

        private void OnCurrencyAmountChanged(double changedBy, double amount)
        {
            UpdateExclamation();
        }

        protected override string GetAvailableItemsString()
        {
            // The query filters in stages. It keeps dust types that have a shop and shops whose
            // Unlocked delegate returns true, then items that are unlocked and available, then
            // items whose currency container holds at least the item price. For example, an item
            // priced 50 counts when 50 is held but not when 49 is held. The matching ids are
            // joined with commas.
            var availableItems = dustTypeIds
                .Where(id => shopManager.Shops.ContainsKey(id))
                .Select(id => shopManager.GetShop(id))
                .Where(shop=>shop.Unlocked.Invoke())
                .SelectMany(shop=>shop.ShopItems.Values.Select(item=>(item, shop)))
                .Where(item=>item.item.Unlocked.Invoke() && item.item.IsAvailable).Select(item=>item.item)
                .Where(item => currencyManager.GetCurrencyContainer(item.CurrencyId).CurrencyAmount >=
                               item.GetItemPrice())
                .Select(item => item.ShopItemId.ToString())
                .ToList();
            return string.Join(", ", availableItems);
        }
    }
}
