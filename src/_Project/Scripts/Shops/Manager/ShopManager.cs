/*
 * Central registry for every shop and, through a flat index, every non-dust shop item. On Awake it
 * builds one DustShop for each dust type in the game and then the fixed shops, handing each the
 * scene managers and sprite lists it needs. Other code then fetches shops by enum or name, and
 * items by id. It also passes prestige on to shops that implement IPrestigeable, and saves or
 * restores all shops as one JSON section keyed by each shop id's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Features.Timelapse;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Shops.Manager
{
    public class ShopManager : MonoBehaviour, ISaveable, IPrestigeable
    {
        /// <summary>
        /// These scene references are assigned in the inspector and passed straight into shop
        /// constructors by CreateShops, so they must be set before Awake runs.
        /// </summary>
        [SerializeField] private DustManager dustManager;
        [SerializeField] private LocationManager locationManager;
        [SerializeField] private GameStats gameStats;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        [SerializeField] private ManagersManager managersManager;
        [SerializeField] private TimeLapseManager timeLapseManager;
        [SerializeField] private VacuumManager vacuumManager;
        [SerializeField] private ChestManager chestManager;
        [SerializeField] private TutorialManager tutorialManager;

        /// <summary>
        /// Shops search these id-to-sprite lists with Find; in the prestige and automation shops,
        /// an id missing from its list leaves that item's sprites null.
        /// </summary>
        public List<IdSpriteWrapper<DustShopItemId>> dustShopItemSprites;
        public List<IdSpriteWrapper<AVAShopItemId>> avaShopItemSprites;
        public List<IdSpriteWrapper<PrestigeShopItemId>> prestigeShopSprites;
        public List<IdSpriteWrapper<PremiumShopItemId>> premiumIcons;
        public List<IdSpriteWrapper<LocationId>> locationsShopSprites;
        public List<IdSpriteWrapper<ChestShopItemId>> chestShopSprites;
        public List<IdSpriteWrapper<ShopAutomationShopItemId>> shopAutomationShopSprites;
        public List<IdSpriteWrapper<CurrencyId>> currencyIcons;

        public SpriteWrapper gravityWellSprite;
        public SpriteWrapper vacuumSprite;
        public SpriteWrapper locationIconSprite;
        public SpriteStackSO spriteStackSO;

        /// <summary>
        /// Dust shops are keyed by DustTypeId and the rest by ShopId; boxed enums of different
        /// types never compare equal, so the two ranges cannot clash.
        /// </summary>
        public Dictionary<Enum, Shop> Shops { get; } = new();

        /// <summary>
        /// Flat lookup used by GetShopItem. Items keyed by DustTypeId are left out because the
        /// prestige and automation shops both key one item per dust type by the same DustTypeId,
        /// which a single dictionary could not hold; those items must be read through their shop.
        /// </summary>
        private Dictionary<Enum, ShopItem> ShopItems { get; } = new();

        /// <summary>
        /// Building the shops in Awake makes them available before other components' Start methods
        /// query them.
        /// </summary>
        private void Awake()
        {
            CreateShops();
        }

        private void CreateShops()
        {
            // Specialized shops
            foreach (var dustType in dustManager.DustTypesInGame)
            {
                Shops.Add(dustType.dustTypeId, new DustShop(this, dustManager, dustType, gameStats, tutorialManager,
                    globalStatisticsManager,
                    locationManager));
            }

            // Shops
            List<Shop> shops = new()
            {
                new AVAShop(this),
                new VacuumShop(this, vacuumManager, dustManager),
                new PrestigeShop(this, dustManager, globalStatisticsManager, managersManager, gameStats,
                    locationManager),
                new LocationShop(this, locationManager, managersManager),
                new PremiumShop(this, timeLapseManager, gameStats, globalStatisticsManager),
                new ManagerShop(this),
                new ChestShop(this, chestManager, globalStatisticsManager, gameStats),
                new ShopAutomationShop(this, dustManager, gameStats, globalStatisticsManager)
            };

            // A ShopId or non-dust item id registered twice makes Add throw an ArgumentException,
            // which stops registration of everything after it.
            foreach (var shop in shops)
            {
                Shops.Add(shop.ShopId, shop);

                foreach (var (key, value) in shop.ShopItems)
                {
                    var id = key;
                    var item = value;

                    if (!id.IsType<DustTypeId>())
                        ShopItems.Add(id, item);

                    // Check if item is an upgrade item and has logging enabled
                    if (item is UpgradeItem upgradeItem && upgradeItem.LogPriceTreeAtStart)
                    {
                        // This runs only for upgrade items that opt in through
                        // LogPriceTreeAtStart.
                        upgradeItem.LogPriceTree();
                    }
                }
            }
        }

        public Shop GetShop(string shopName)
        {
            // Dust names are tried before ShopId names, so a name valid in both enums resolves to
            // the dust shop. Enum.TryParse also accepts numeric strings, so "2" always parses as
            // DustTypeId 2 and never reaches the ShopId check.
            var shopId = TryParseShopId(shopName);
            if (shopId != null && Shops.TryGetValue(shopId, out var shop))
            {
                return shop;
            }

            Log.Error("Shop " + shopName + " not found");
            return null;
        }

        private static Enum TryParseShopId(string shopName)
        {
            if (System.Enum.TryParse(shopName, out DustTypeId dustTypeId))
            {
                return dustTypeId;
            }

            if (System.Enum.TryParse(shopName, out ShopId shopId))
            {
                return shopId;
            }

            return null;
        }

        /// <summary>
        /// Unknown ids are logged and return null, so callers must null-check the result.
        /// </summary>
        public Shop GetShop(Enum shopId)
        {
            if (Shops.TryGetValue(shopId, out var shop))
            {
                return shop;
            }

            Log.Error($"Shop {shopId} not found");
            return null;
        }

        /// <summary>
        /// Only the flat index is searched, and DustTypeId ids are refused up front because they
        /// are never in it. A found item of the wrong type comes back null from the as cast without
        /// any error being logged, unlike a missing id.
        /// </summary>
        public T GetShopItem<T>(Enum shopItemId) where T : ShopItem
        {
            if (shopItemId.GetType() == typeof(DustTypeId))
            {
                Log.Error(
                    $"ShopItem {shopItemId} is a DustTypeId. This does not work. Get the shop using GetShop and then get the shop item from the shop.");
                return null;
            }

            if (ShopItems.TryGetValue(shopItemId, out var shopItem))
            {
                return shopItem as T;
            }

            Log.Error($"ShopItem {shopItemId} not found");
            return null;
        }

        public UpgradeItem GetUpgradeItem(Enum upgradeItemId)
        {
            return GetShopItem<UpgradeItem>(upgradeItemId);
        }

        public ConsumableItem GetConsumableItem(Enum consumableItemId)
        {
            return GetShopItem<ConsumableItem>(consumableItemId);
        }

        public void OnPrestige()
        {
            // Only shops that implement IPrestigeable are reset; their items are left to the shops
            // to handle.
            foreach (var shop in Shops.Values.OfType<IPrestigeable>())
                shop.OnPrestige();
        }

        public string GetSaveSectionId()
        {
            return SaveFileSectionId.Shops.ToString();
        }

        /// <summary>
        /// Each shop is stored under its id's ToString name; if a DustTypeId and a ShopId shared a
        /// name, Add would throw.
        /// </summary>
        public JToken CaptureState()
        {
            var shopManagerDataDict = new Dictionary<string, JToken>();
            foreach (var (key, shop) in Shops)
            {
                shopManagerDataDict.Add(key.ToString(), shop.CaptureState());
            }

            return JObject.FromObject(new ShopManagerModel() { ShopData = shopManagerDataDict });
        }

        /// <summary>
        /// Shops are matched to saved entries by the same name. A shop with no saved entry keeps
        /// its freshly built state, and saved entries with no matching shop are ignored. The model
        /// is a struct, so only a missing ShopData is checked before any shop is touched.
        /// </summary>
        public void RestoreState(JToken state)
        {
            var saveData = state.ToObject<ShopManagerModel>();
            if (saveData.ShopData == null)
                return;

            foreach (var (key, shop) in Shops)
            {
                if (saveData.ShopData.TryGetValue(key.ToString(), out var shopState))
                {
                    shop.RestoreState(shopState);
                }
            }
        }

        /// <summary>
        /// Newtonsoft serialises this as an object whose ShopData field maps shop-id names to each
        /// shop's own state token.
        /// </summary>
        public struct ShopManagerModel
        {
            public Dictionary<string, JToken> ShopData;
        }
    }
}
