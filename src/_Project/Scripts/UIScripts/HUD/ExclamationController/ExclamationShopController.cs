using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.ExclamationController
{
    public class ExclamationShopController : ExclamationController
    {
        [SerializeField] private ShopId shopId;
        private Shops.Manager.ShopManager shopManager;

        protected override void Awake()
        {
            base.Awake(); 
            shopManager = FindObjectOfType<Shops.Manager.ShopManager>();
            SaveManager.OnLoadEvent += OnLoadEvent;
        }
        
        /// <summary>
        /// Assumes the same shop id resolves to the same items as when OnLoadEvent subscribed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var shopItem in shopManager.GetShop(shopId).ShopItems.Values)
            {
                shopItem.OnLevelChanged -= OnLevelChanged;
            }
            SaveManager.OnLoadEvent -= OnLoadEvent;
        }

        /// <summary>
        /// Subscriptions are added on every load; a second load without a destroy first would
        /// attach the handler twice to each item.
        /// </summary>
        private void OnLoadEvent()
        {
            foreach (var shopItem in shopManager.GetShop(shopId).ShopItems.Values)
            {
                shopItem.OnLevelChanged += OnLevelChanged;
            }
            UpdateExclamation();
        }

        private void OnLevelChanged(ShopItem shopItem, int level)
        {
            UpdateExclamation();
        }
        
        protected override void OnMenuOpened(MenuSO menuSo)
        {
            if ((menuSo == null) || (menuSo.Id != "ShopMenu")) return;
            SetExclamationVisibility(false);
        }

        /// <summary>
        /// The string lists affordable items; a change in its content drives the base marker logic.
        /// </summary>
        protected override string GetAvailableItemsString()
        {
            return Shop.GetAvailableItemsString(shopManager.GetShop(shopId), shopManager.CurrencyManager);
        }
    }

}
