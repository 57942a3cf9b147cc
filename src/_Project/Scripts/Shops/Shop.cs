/*
 * Groups shop items under one enum id and saves and loads them as a single section. Items sit in a
 * dictionary keyed by their enum id, and the typed lookups cast the item they find. CaptureState
 * writes each item's state under that item's own save section id. RestoreState hands each saved
 * entry back to the matching item already in the dictionary, so items must be registered before
 * state is restored.
 */
using System;
using System.Collections.Generic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace _Project.Scripts.Shops
{
    public abstract class Shop : ISaveable
    {
        public struct ShopModel
        {
            public Dictionary<string, JToken> ShopItems;
        }
        
        public Enum ShopId { get; }
        
        public Func<bool> Unlocked = () => true;
        
        public Dictionary<Enum, ShopItem> ShopItems { get; set; } = new Dictionary<Enum, ShopItem>();

        public Shop(ShopId shopId)
        {
            ShopId = shopId;
        }

        public Shop(DustTypeId dustTypeShopId)
        {
            ShopId = dustTypeShopId;
        }
        
        /// <summary>
        /// Returns null both when the id is absent and when the stored item is not a T, because the
        /// as cast yields null on a type mismatch.
        /// </summary>
        public T GetShopItem<T>(Enum shopItemId) where T : ShopItem
        {
            if (ShopItems.TryGetValue(shopItemId, out ShopItem shopItem))
            {
                return shopItem as T;
            }

            return default;
        }

        public UpgradeItem GetUpgradeItem(Enum shopItemId)
        {
            return GetShopItem<UpgradeItem>(shopItemId);
        }
        
        public ConsumableItem GetConsumableItem(Enum shopItemId)
        {
            return GetShopItem<ConsumableItem>(shopItemId);
        }
        
        public string GetSaveSectionId()
        {
            return ShopId.ToString();
        }

        public JToken CaptureState()
        {
            var shopItemStates = new Dictionary<string, JToken>(); 
            foreach (ShopItem shopItem in ShopItems.Values)
            {
                // Dictionary.Add throws if two items produce the same section id string, for
                // example two enum values from different enums that share a name.
                shopItemStates.Add(shopItem.GetSaveSectionId(), shopItem.CaptureState());
            }

            return JObject.FromObject(new ShopModel
            {
                ShopItems = shopItemStates
            });
        }

        public void RestoreState(JToken state)
        {
            var restoredModel = state.ToObject<ShopModel>();

            // A save with no ShopItems entry leaves every item at its current level.
            if (restoredModel.ShopItems == null)
            {
                return;
            }
            
            // Iterates the current items rather than the saved keys. Saved entries with no
            // matching item are therefore ignored, and items with no saved entry keep their state.
            foreach (ShopItem shopItem in ShopItems.Values)
            {
                if (restoredModel.ShopItems.TryGetValue(shopItem.GetSaveSectionId(), out JToken shopItemState))
                {
                    shopItem.RestoreState(shopItemState);
                }
            }
        }
    }
}
