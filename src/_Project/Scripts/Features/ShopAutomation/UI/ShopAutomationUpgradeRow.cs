/*
 * An upgrade row that adds an enable toggle for shop bots. The toggle is hidden for items that are
 * not bots and shown only once the bot is owned, or as soon as it is bought. Setup runs in
 * OnEnable when the row already has an item, and otherwise in Start; didEnable stops Start from
 * setting it up a second time. Every subscription made in SetupRow is removed in OnDisable.
 */
using System;
using _Project.Scripts.Shops;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Features.ShopAutomation.UI
{
    class ShopAutomationUpgradeRow : UIScripts.Menus.UpgradeRow
    {
        [SerializeField] private Toggle shopBotToggle;
        private ShopAutomationManager shopAutomationManager;

        protected override void Awake()
        {
            base.Awake();
            shopAutomationManager = FindObjectOfType<ShopAutomationManager>();
        }

        private bool didEnable;

        protected override void OnEnable()
        {
            base.OnEnable();
            // A row enabled before it has an item is set up later, in Start.
            if (shopItem is null) return;
            didEnable = true;
            SetupRow();
        }

        protected override void Start()
        {
            base.Start();
            if (didEnable) return;
            SetupRow();
        }

        private void SetupRow()
        {
            if (!IsShopBotId())
            {
                shopBotToggle.gameObject.SetActive(false);
                return;
            }

            shopBotToggle.gameObject.SetActive(shopAutomationManager.OwnsShopBot(shopItem.ShopItemId));

            // isOn is assigned before the listener is added, and OnDisable has removed all
            // listeners, so this assignment does not write back to the manager.
            shopBotToggle.isOn = shopAutomationManager.IsShopBotEnabled(shopItem.ShopItemId);
            // A listener is added on every setup and OnDisable removes it, so each re-enable has
            // one.
            shopBotToggle.onValueChanged.AddListener(state =>
            {
                shopAutomationManager.SetShopBotEnabledState(shopItem.ShopItemId, state);
            });
            shopAutomationManager.OnShopBotEnabledStateChange += OnShopBotEnabledStateChange;

            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            shopBotToggle.onValueChanged.RemoveAllListeners();
            shopAutomationManager.OnShopBotEnabledStateChange -= OnShopBotEnabledStateChange;
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            if (!IsShopBotId()) return;
            // Only a purchase of this row's own item reveals the toggle.
            if (!shopItem.ShopItemId.Equals(id)) return;

            shopBotToggle.gameObject.SetActive(true);
        }

        private bool IsShopBotId()
        {
            return shopItem is not null && shopAutomationManager.IsShopBotId(shopItem.ShopItemId);
        }

        private void OnShopBotEnabledStateChange(string shopId, bool enabled)
        {
            // The event carries the id as a string, so it is compared with ToString of this row's
            // id.
            if (shopItem is null || !shopId.Equals(shopItem.ShopItemId.ToString())) return;
            // SetIsOnWithoutNotify updates the toggle without firing onValueChanged, which would
            // call the manager and raise this event again.
            shopBotToggle.SetIsOnWithoutNotify(enabled);
        }
    }
}
