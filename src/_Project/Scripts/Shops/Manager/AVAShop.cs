/*
 * Builds a shop of money-priced AVA upgrades that stays locked until some dust-type shop has its
 * AVA item above level 0, and wipes its own upgrades on prestige. The constructor pulls icons and
 * sprites from the ShopManager it receives, stores an unlock check that re-reads the other shops
 * on every call, and fills ShopItems with five UpgradeItem entries. OnPrestige later sets each of
 * those entries back to level 0.
 */
using System;
using System.Linq;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;

namespace _Project.Scripts.Shops.Manager
{
    internal class AVAShop : Shop, IPrestigeable
    {
        public AVAShop(ShopManager shopManager) : base(Id.ShopId.AVAShop)
        {
            // One lookup serves all five items; if it yields no entry, the ?. leaves the icons
            // null instead of throwing.
            var moneyIcons = shopManager.currencyIcons.Find(tuple => tuple.id == CurrencyId.Money)?.sprites;
            // Evaluated lazily: each call scans the shops keyed by a DustTypeId and unlocks if any
            // of them holds DustShopItemId.AVA above level 0, with a missing item counted as level
            // 0. OnPrestige here changes only this shop's items, so the lock state comes wholly
            // from the dust shops.
            Unlocked = () => shopManager.Shops.Where(pair => pair.Key.IsType<DustTypeId>()).Select(pair => pair.Value)
                .Any(shop => (shop.ShopItems.TryGetValue(DustShopItemId.AVA, out var shopItem) ? shopItem.Level : 0) > 0);

            // Each item's sprites are looked up by its own id. IsMaxLevel makes Size, Speed,
            // Suction and Angle unavailable at levels 10, 20, 50 and 50. Objects has MaxLevel 1
            // and no growth factor, so it is a single purchase. The Nozzle description reads this
            // dictionary when shown, so at level 10 it reports 35 + 1.1 × 10 = 46 degrees.
            ShopItems = new()
            {
                { AVAShopItemId.Size, new UpgradeItem(AVAShopItemId.Size)
                {
                    Title = "Elixir of Growth",
                    FixedDescription = "Increase the size of your AVAs to vacuum more dust.",
                    Sprites = shopManager.avaShopItemSprites.Find(tuple => tuple.id == AVAShopItemId.Size)?.sprites,
                    CurrencyIcon = moneyIcons,
                    CurrencyId = CurrencyId.Money,

                    BasePrice = 20,
                    PriceGrowthFactor = 2.5,
                    MaxLevel = 10
                }},
                
                { AVAShopItemId.Speed, new UpgradeItem(AVAShopItemId.Speed)
                {
                    Title = "Speed",
                    FixedDescription = "AVAs will vacuum quicker.",
                    Sprites = shopManager.avaShopItemSprites.Find(tuple => tuple.id == AVAShopItemId.Speed)?.sprites,
                    CurrencyIcon = moneyIcons,
                    CurrencyId = CurrencyId.Money,
                    
                    BasePrice = 15,
                    PriceGrowthFactor = 1.9,
                    MaxLevel = 20
                }},
                
                { AVAShopItemId.Suction, new UpgradeItem(AVAShopItemId.Suction)
                {
                    Title = "Electric Motor",
                    FixedDescription = "Upgrade the electrical motor to increase AVA suction range and suction force.",
                    Sprites = shopManager.avaShopItemSprites.Find(tuple => tuple.id == AVAShopItemId.Suction)?.sprites,
                    CurrencyIcon = moneyIcons,
                    CurrencyId = CurrencyId.Money,
                    
                    BasePrice = 15,
                    PriceGrowthFactor = 1.8,
                    MaxLevel = 50
                }},
                
                { AVAShopItemId.Angle, new UpgradeItem(AVAShopItemId.Angle)
                {
                    Title = "Nozzle",
                    DynamicDescription = () => 
                        $"Increase the suction angle by {1.1f} degrees with a bigger nozzle. Current angle: {35f + 1.1f * ShopItems[AVAShopItemId.Angle].Level} degrees.",
                    Sprites = shopManager.avaShopItemSprites.Find(tuple => tuple.id == AVAShopItemId.Angle)?.sprites,
                    CurrencyIcon = moneyIcons,
                    CurrencyId = CurrencyId.Money,
                    
                    BasePrice = 10,
                    PriceGrowthFactor = 1.7,
                    MaxLevel = 50
                }},
                
                { AVAShopItemId.Objects, new UpgradeItem(AVAShopItemId.Objects)
                {
                    Title = "Object Compartment",
                    FixedDescription = "AVAs will vacuum most objects on the floor.",
                    Sprites = shopManager.avaShopItemSprites.Find(tuple => tuple.id == AVAShopItemId.Objects)?.sprites,
                    CurrencyIcon = moneyIcons,
                    CurrencyId = CurrencyId.Money,
                    
                    BasePrice = 250,
                    MaxLevel = 1
                }},
            };
        }

        /// <summary>
        /// Sets every item in ShopItems back to level 0, discarding the key of each pair, so all
        /// AVA upgrades must be bought again; the entries and the Unlocked check are kept.
        /// </summary>
        public void OnPrestige()
        {
            foreach ((var _, var shopItem) in ShopItems)
                shopItem.Level = 0;
        }
    }
}
