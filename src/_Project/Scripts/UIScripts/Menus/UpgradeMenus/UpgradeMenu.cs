/*
 * Base for menus that show one shop's items as rows. A subclass calls SetUpgrades with a shop id;
 * the old rows are destroyed, each item passing CanAddRow gets a rowPrefab instance under content,
 * and RowAdded fills its TRow component. The shop id and listed item ids are kept for
 * CheckShouldUpdateUpgrades, which runs on every enable and on every purchase while enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.UpgradeMenus
{
    public abstract partial class UpgradeMenu<TRow> : MonoBehaviour
    {
        public GameObject rowPrefab;
        public Transform content;
        /// <summary>
        /// Ids of the items shown now, in row order; cleared and refilled by each SetUpgrades.
        /// </summary>
        private readonly List<Enum> currentItemIds = new();
        private ShopManager shopManager;
        private Enum currentShopId;

        protected abstract void RowAdded(TRow row, ShopItem shopItem);

        /// <summary>
        /// Overrides must call base.Awake, or shopManager stays null and SetUpgrades fails.
        /// </summary>
        protected virtual void Awake()
        {
            shopManager = FindObjectOfType<ShopManager>();
        }

        protected virtual void OnEnable()
        {
            CheckShouldUpdateUpgrades();

            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        protected virtual void OnDisable()
        {
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            CheckShouldUpdateUpgrades();
        }

        protected virtual bool CanAddRow(ShopItem shopItem)
        {
            return true;
        }

        protected void SetUpgrades(Enum shopId)
        {
            currentShopId = shopId;
            // Clearing first keeps currentItemIds matched to the rows of this shop alone.
            ClearPreviousMenu();

            foreach (var item in shopManager.GetShop(shopId).ShopItems.Values.Where(CanAddRow))
            {
                var go = Instantiate(rowPrefab, content, false);
                go.transform.localScale = Vector3.one;
                // rowPrefab must carry a TRow component, or RowAdded receives null.
                var row = go.GetComponent<TRow>();
                RowAdded(row, item);
                currentItemIds.Add(item.ShopItemId);
            }
        }

        private void ClearPreviousMenu()
        {
            foreach (Transform child in content)
            {
                // Destroy is deferred to the end of the frame, so the old rows still exist while
                // the new ones are added.
                Destroy(child.gameObject);
            }

            currentItemIds.Clear();
        }
    }
}
