/*
 * Builds the catalogue for a shop that is priced entirely in vacuum tokens. The constructor sets
 * the unlock rule, looks up the token icon sprites once, and fills ShopItems with level-based
 * upgrades. It then appends four time-skip consumables generated from a table. The description and
 * consume lambdas capture the constructor's dependencies and the ShopItems dictionary itself. They
 * are evaluated later, so they show current levels and stats rather than values from construction
 * time.
 */
using System;
using System.Collections.Generic;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Statistics;
using _Project.Scripts.Features.Timelapse;
using _Project.Scripts.UIScripts.SpriteUtil;

namespace _Project.Scripts.Shops.Manager
{
    /// <summary>
    /// Shop subclass whose whole content is defined by the item set built in its constructor.
    /// </summary>
    internal class PremiumShop : Shop
    {
        /// <summary>
        /// shopManager is read immediately for icon lookups. The other three dependencies are only
        /// captured by lambdas, so those objects must still be usable whenever the shop is checked,
        /// described or consumed.
        /// </summary>
        public PremiumShop(ShopManager shopManager, TimeLapseManager timeLapseManager, GameStats gameStats, GlobalStatisticsManager globalStatisticsManager) : base(Id.ShopId.PremiumShop)
        {
            // A delegate rather than a stored bool, so the live token count is re-read on every
            // check. The shop counts as unlocked while the player holds at least one vacuum token.
            Unlocked = () => globalStatisticsManager.VacuumTokens > 0;
            // List.Find returns null when no wrapper matches, and ?. then yields null, so a
            // missing token entry leaves every item's CurrencyIcon null rather than throwing. The
            // result is fetched once and shared by all items below.
            var tokenIcons = shopManager.currencyIcons.Find(wrapper => wrapper.id == CurrencyId.VacuumTokens)?.sprites;

            // The collection initializer calls Add for each pair, so a repeated key would throw
            // ArgumentException. The DynamicDescription lambdas index ShopItems by their own id
            // when invoked, which works because the dictionary is fully assigned before any
            // description is requested. For example, LumpSellMultiplier at level 3 renders 3 *
            // 0.25 * 100 = 75% as its current bonus.
            ShopItems = new Dictionary<Enum, ShopItem>
            {
                {
                    PremiumShopItemId.KeepVacuums,
                    new UpgradeItem(PremiumShopItemId.KeepVacuums)
                    {
                        Title = "Persistent Vacuums",
                        FixedDescription = "You will no longer have to re-buy vacuums when you prestige!",
                        BasePrice = 100,
                        MaxLevel = 1,
                        CurrencyIcon = tokenIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.premiumIcons.Find(wrapper => wrapper.id == PremiumShopItemId.KeepVacuums)?.sprites
                    }
                },
                {
                    PremiumShopItemId.ExtraManagerSlot,
                    new UpgradeItem(PremiumShopItemId.ExtraManagerSlot)
                    {
                        Title = "Extra Manager Slot",
                        FixedDescription = "Assign an extra manager per location!",
                        BasePrice = 150,
                        PriceGrowthFactor = 1.5,
                        MaxLevel = 1,
                        CurrencyIcon = tokenIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.premiumIcons.Find(wrapper => wrapper.id == PremiumShopItemId.ExtraManagerSlot)?.sprites
                    }
                },
                {
                    PremiumShopItemId.MovementSpeed,
                    new UpgradeItem(PremiumShopItemId.MovementSpeed)
                    {
                        Title = "Movement Speed",
                        DynamicDescription = () => $"Increase your movement speed by {9f}! Current speed: {gameStats.PlayerMovementSpeed}",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.3,
                        MaxLevel = 10,
                        CurrencyIcon = tokenIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.premiumIcons.Find(wrapper => wrapper.id == PremiumShopItemId.MovementSpeed)?.sprites
                    }
                },
                {
                    PremiumShopItemId.LumpSellMultiplier,
                    new UpgradeItem(PremiumShopItemId.LumpSellMultiplier)
                    {
                        Title = "Lump Sell Multiplier",
                        DynamicDescription = () => $"Increase the amount of money you get from selling lumps by {0.25f * 100f}%! Current bonus: {ShopItems[PremiumShopItemId.LumpSellMultiplier].Level * 0.25f * 100f}%",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.3,
                        MaxLevel = 15,
                        CurrencyIcon = tokenIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.premiumIcons.Find(wrapper => wrapper.id == PremiumShopItemId.LumpSellMultiplier)?.sprites
                    }
                },
                {
                    PremiumShopItemId.ParticleMultiplier,
                    new UpgradeItem(PremiumShopItemId.ParticleMultiplier)
                    {
                        Title = "Particle Multiplier",
                        DynamicDescription = () => $"Increase the amount of particles you get from vacuuming by {0.2f * 100f}%! Current bonus: {ShopItems[PremiumShopItemId.ParticleMultiplier].Level * 0.2f * 100f}%",
                        BasePrice = 15,
                        PriceGrowthFactor = 1.4,
                        MaxLevel = 15,
                        CurrencyIcon = tokenIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.premiumIcons.Find(wrapper => wrapper.id == PremiumShopItemId.ParticleMultiplier)?.sprites
                    }
                },
                {
                    PremiumShopItemId.PrestigeCoinMultiplier,
                    new UpgradeItem(PremiumShopItemId.PrestigeCoinMultiplier)
                    {
                        Title = "Prestige Token Multiplier",
                        DynamicDescription = () => $"Increase the amount of prestige tokens you get from prestiging by {0.25f * 100f}%! Current bonus: {ShopItems[PremiumShopItemId.PrestigeCoinMultiplier].Level * 0.25f * 100f}%",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.5,
                        MaxLevel = 15,
                        CurrencyIcon = tokenIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.premiumIcons.Find(wrapper => wrapper.id == PremiumShopItemId.PrestigeCoinMultiplier)?.sprites
                    }
                },
                {
                    PremiumShopItemId.OfflineTime,
                    new UpgradeItem(PremiumShopItemId.OfflineTime)
                    {
                        Title = "Offline Time",
                        DynamicDescription = () => $"Increase the amount of time you can be offline by {144d} minutes! Current: {GameStatisticsManager.FormatTime(gameStats.MaxOfflineTimeMinutes)}",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.3,
                        MaxLevel = 10,
                        CurrencyIcon = tokenIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.premiumIcons.Find(wrapper => wrapper.id == PremiumShopItemId.OfflineTime)?.sprites
                    }
                }
            };
            // Each tuple gives the enum key, the text used in title and description, the duration
            // in minutes handed to the time lapse, and the token price. For example, the 24h entry
            // skips 1440 minutes for 350 tokens.
            var infinityCapsules = new List<(PremiumShopItemId itemId, string label, int minutes, int price)>
            {
                (PremiumShopItemId.InfinityCapsule1, "30m", 30, 30),
                (PremiumShopItemId.InfinityCapsule2, "4h", 240, 75),
                (PremiumShopItemId.InfinityCapsule3, "12h", 720, 200),
                (PremiumShopItemId.InfinityCapsule4, "24h", 1440, 350),
            };

            // Deconstructing into foreach variables gives each iteration its own copies. Each
            // OnConsume closure therefore keeps its own minutes value instead of all capsules
            // sharing the last one.
            foreach (var (itemId, label, minutes, price) in infinityCapsules)
            {
                // These use ShopItems.Add after construction, so a capsule id that matched an
                // upgrade key above would throw. ConsumableItem sets no MaxLevel or growth factor
                // here, leaving those to the base class. Consuming one runs a time lapse of the
                // tuple's minutes with the reward menu shown.
                ShopItems.Add(itemId, new ConsumableItem(itemId)
                {
                    Title = $"Infinity Capsule {label}",
                    FixedDescription = $"Consume this capsule to travel through time and space for {label}!",
                    BasePrice = price,
                    CurrencyIcon = tokenIcons,
                    CurrencyId = CurrencyId.VacuumTokens,
                    Sprites = shopManager.premiumIcons.Find(wrapper => wrapper.id == PremiumShopItemId.InfinityCapsule1)?.sprites,
                    OnConsume = () => timeLapseManager.Timelapse(minutes, showRewardMenu: true),
                });
            }
        }
    }
}
