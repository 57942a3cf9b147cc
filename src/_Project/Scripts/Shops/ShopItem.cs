/*
 * Base for purchasable shop entries. It holds display text, price inputs, a currency and a Level
 * counter, and it saves only Level. Subclasses decide availability, whether levels can be added,
 * and how the price and the affordable amount are computed. Purchase checks CanAddLevel, raises
 * Level, runs an optional caller action, then runs the item's PurchaseAction and finally the
 * static OnItemPurchased event.
 */
using System;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.SpriteUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace _Project.Scripts.Shops
{
    public abstract class ShopItem : ISaveable
    {
        public struct ShopItemModel
        {
            public int Level;
        }
        
        public delegate void ItemPurchasedEvent(Enum id, ShopItem item, int levels);
        
        /// <summary>
        /// Static, so a single subscription hears purchases from every ShopItem instance.
        /// </summary>
        public static event ItemPurchasedEvent OnItemPurchased;
        
        public readonly Enum ShopItemId;
        
        public ItemType ItemType { get; }

        public abstract bool IsAvailable { get; }

        // Title
        public string Title = "Title Missing!";

        /// <summary>
        /// When DynamicDescription is set it takes priority over FixedDescription and is recomputed
        /// on every read.
        /// </summary>
        public string Description
        {
            get
            {
                if (DynamicDescription != null)
                {
                    return DynamicDescription();
                }

                return FixedDescription;
            }
        }

        public Func<string> DynamicDescription;
        
        public string FixedDescription = "";
        
        // Details
        public double BasePrice;
        
        public float DiscountMultiplier { get; set; } = 1f;
        public SpriteWrapper[] Sprites;
        public SpriteWrapper[] CurrencyIcon;
        
        // Purchasing
        public Enum CurrencyId;
        
        public Action PurchaseAction = () => {};

        public int Level;
        
        public abstract bool CanAddLevel(int levels);

        public abstract double GetAmountPurchasable(double currencyOnHand);

        public abstract double GetItemPrice(double levels = 1);
        
        // Unlock condition
        public Func<bool> Unlocked = () => true;
        
        public Func<SpriteWrapper[]> RequiredOverlaySpriteStack = () => null;

        public Func<string> RequiredOverlayHover = () => "";

        // Utility
        protected ShopItem (Enum shopItemId, ItemType itemType)
        {
            ShopItemId = shopItemId;
            ItemType = itemType;
        }
        
        public bool IsID(Enum id)
        {
            return ShopItemId.Equals(id);
        }

        /// <summary>
        /// Returns false without touching Level when CanAddLevel refuses. preEventAction runs after
        /// Level is raised but before any notification, so listeners already see its effects.
        /// </summary>
        public bool Purchase(int levels = 1, Action preEventAction = null)
        {
            if (CanAddLevel(levels) == false) return false;
            
            Level += levels;
            if (preEventAction != null)
            {
                preEventAction();
            }
            InvokePurchaseEvent(levels);
            return true;
        }

        /// <summary>
        /// Runs PurchaseAction before the static event. It is protected so subclasses can raise
        /// both outside Purchase.
        /// </summary>
        protected void InvokePurchaseEvent(int levels)
        {
            PurchaseAction();
            OnItemPurchased?.Invoke(ShopItemId, this, levels);
        }


        public string GetSaveSectionId()
        {
            return ShopItemId.ToString();
        }

        public JToken CaptureState()
        {
            return JObject.FromObject(new ShopItemModel
            {
                Level = Level
            });
        }

        public void RestoreState(JToken state)
        {
            // A saved object without a Level field deserializes to the struct default, so Level
            // becomes 0.
            var restoredModel = state.ToObject<ShopItemModel>();

            Level = restoredModel.Level;
        }
    }
}
