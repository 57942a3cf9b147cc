/*
 * Builds the prestige shop's catalogue, all priced in compressed dust tokens. It holds a fixed set
 * of one-off unlocks and levelled bonuses, followed by one duplicator upgrade for each dust type
 * in the game. All of the work happens in the constructor, which reads sprites and the currency
 * icon from the ShopManager it is given. The constructor also wires lambdas that run later, so
 * descriptions, unlock checks and the Managers purchase action read live state from the captured
 * statistics, location, manager and game-stat objects, not values fixed at construction.
 */
using System;
using System.Collections.Generic;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.Numbers;

namespace _Project.Scripts.Shops.Manager
{
    /// <summary>
    /// ShopManager registers this under Id.ShopId.PrestigeShop and copies its non-dust items into
    /// its flat item index, which is how other code, such as ShopAutomationShop, reaches them by
    /// PrestigeShopItemId.
    /// </summary>
    class PrestigeShop : Shop
    {
        /// <summary>
        /// Only shopManager's sprite and icon lists and dustManager.DustTypesInGame are read during
        /// construction; every other dependency is only captured by lambdas, so only those lists
        /// must be populated before this runs.
        /// </summary>
        public PrestigeShop(ShopManager shopManager, DustManager dustManager,
            GlobalStatisticsManager globalStatisticsManager,
            ManagersManager managersManager, GameStats gameStats, LocationManager locationManager) : base(
            Id.ShopId.PrestigeShop)
        {
            // The whole shop stays locked until at least one prestige has happened; the counter is
            // re-read each time Unlocked is invoked.
            Unlocked = () => globalStatisticsManager.Prestiges > 0;

            // This is looked up once and shared by every item. If no wrapper carries
            // CompressedDustTokens, the null-conditional leaves it null, so every item gets a null
            // icon instead of an exception being thrown.
            var currencyIcon =
                shopManager.currencyIcons.Find(wrapper => wrapper.id == CurrencyId.CompressedDustTokens)?.sprites;
            // Keys are boxed PrestigeShopItemId values, and the loop below adds DustTypeId keys to
            // the same dictionary; boxed enums of different types never compare equal, so the two
            // ranges cannot collide even where their numeric values match. The DynamicDescription
            // lambdas index ShopItems by their own key each time they run, so the "Current bonus"
            // figures track the item's present Level.
            ShopItems = new Dictionary<Enum, ShopItem>
            {
                {
                    PrestigeShopItemId.Locations,
                    new UpgradeItem(PrestigeShopItemId.Locations)
                    {
                        Title = "Locations",
                        FixedDescription =
                            "Take your vacuum adventure to new locations and uncover new dust types, secrets, challenges, and more!",
                        BasePrice = 20,
                        PriceGrowthFactor = 1.5f,
                        Unlocked = () => true,
                        MaxLevel = 1,
                        Sprites = shopManager.prestigeShopSprites
                            .Find(wrapper => wrapper.id == PrestigeShopItemId.Locations)?.sprites,
                        CurrencyIcon = currencyIcon,
                        CurrencyId = CurrencyId.CompressedDustTokens
                    }
                },
                {
                    PrestigeShopItemId.Managers,
                    new UpgradeItem(PrestigeShopItemId.Managers)
                    {
                        Title = "Managers",
                        FixedDescription = "Unlock managers to help you manage your vacuum adventure!",
                        BasePrice = 20,
                        PriceGrowthFactor = 1.5f,
                        Unlocked = () => true,
                        MaxLevel = 1,
                        Sprites = shopManager.prestigeShopSprites.Find(wrapper => wrapper.id ==
                                PrestigeShopItemId.Managers)
                            ?.sprites,
                        CurrencyIcon = currencyIcon,
                        CurrencyId = CurrencyId.CompressedDustTokens,
                        PurchaseAction = () =>
                        {
                            // This is counted when the purchase runs, not when the shop is built,
                            // so a player with two unlocked locations receives 3 + 2 = 5 School
                            // managers.
                            var visitedLocations = locationManager.HasBeenUnlockedLocations.Count;
                            managersManager.AddFreeManagers(ManagerType.School, 3 + visitedLocations);
                            // The {3} interpolation always prints the literal 3; the per-location
                            // extras are described in words and are not counted in the message.
                            NotificationManager.PublishNotification(
                                $"You have received {3} free managers and one for each location you have visited! Claim them in the managers menu!",
                                3);
                        }
                    }
                },
                {
                    PrestigeShopItemId.ShopAutomation,
                    new UpgradeItem(PrestigeShopItemId.ShopAutomation)
                    {
                        Title = "Shop Bots",
                        FixedDescription = "Unlock shop bots to automatically buy upgrades for you!",
                        BasePrice = 1000,
                        Unlocked = () => true,
                        MaxLevel = 1,
                        Sprites = shopManager.prestigeShopSprites.Find(wrapper => wrapper.id ==
                                PrestigeShopItemId.ShopAutomation)
                            ?.sprites,
                        CurrencyIcon = currencyIcon,
                        CurrencyId = CurrencyId.CompressedDustTokens
                    }
                },
                {
                    PrestigeShopItemId.LumpSellMultiplier,
                    new UpgradeItem(PrestigeShopItemId.LumpSellMultiplier)
                    {
                        Title = "Dust Merchant",
                        DynamicDescription = () =>
                            $"Improved sales skills allow you to sell dust lumps for {Globals.SkillMultiplierImprovement * 100}% more! Current bonus: {ShopItems[PrestigeShopItemId.LumpSellMultiplier].Level * Globals.SkillMultiplierImprovement * 100}%",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.4,
                        Unlocked = () => true,
                        MaxLevel = 50,
                        Sprites = shopManager.prestigeShopSprites.Find(wrapper => wrapper.id ==
                                PrestigeShopItemId.LumpSellMultiplier)
                            ?.sprites,
                        CurrencyIcon = currencyIcon,
                        CurrencyId = CurrencyId.CompressedDustTokens
                    }
                },
                {
                    PrestigeShopItemId.DustShopDiscount,
                    new UpgradeItem(PrestigeShopItemId.DustShopDiscount)
                    {
                        Title = "Bargaining Skills",
                        DynamicDescription = () =>
                            $"Decrease prices on dust upgrades by {Globals.DustShopDiscountLevelBonus * 100}% with improved bargaining skills. Current bonus: {ShopItems[PrestigeShopItemId.DustShopDiscount].Level * Globals.DustShopDiscountLevelBonus * 100}%",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.5f,
                        Unlocked = () => true,
                        MaxLevel = 50,
                        Sprites = shopManager.prestigeShopSprites.Find(wrapper => wrapper.id ==
                                PrestigeShopItemId.DustShopDiscount)
                            ?.sprites,
                        CurrencyIcon = currencyIcon,
                        CurrencyId = CurrencyId.CompressedDustTokens
                    }
                },
                {
                    PrestigeShopItemId.DustBuildup,
                    new UpgradeItem(PrestigeShopItemId.DustBuildup)
                    {
                        Title = "Dust Buildup",
                        DynamicDescription = () =>
                            $"Increase the maximum amount of dust particles on the ground by {Globals.MaxDustBuildupIncrement} per level. Current: {NumberNotationManager.Instance.FormatNumber(gameStats.MaxParticlesOnGround, "N0")} <sprite name=\"CommonDustParticleFontIcon\"> / Current Lumps: {NumberNotationManager.Instance.FormatNumber(gameStats.MaxLumpsOnGround, "N0")} <sprite name=\"CommonDustFontIcon\">",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.5f,
                        Unlocked = () => true,
                        MaxLevel = 100,
                        Sprites = shopManager.prestigeShopSprites.Find(wrapper => wrapper.id ==
                                PrestigeShopItemId.DustBuildup)
                            ?.sprites,
                        CurrencyIcon = currencyIcon,
                        CurrencyId = CurrencyId.CompressedDustTokens
                    }
                },
                {
                    PrestigeShopItemId.PrestigeCoinMultiplier,
                    new UpgradeItem(PrestigeShopItemId.PrestigeCoinMultiplier)
                    {
                        Title = "Dust Token Compression Technology",
                        DynamicDescription = () =>
                            $"Get {Globals.CoinMultiplierIncrement * 100}% more tokens per level. Current bonus: {ShopItems[PrestigeShopItemId.PrestigeCoinMultiplier].Level * Globals.CoinMultiplierIncrement * 100}%",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.8,
                        Unlocked = () => true,
                        MaxLevel = 100,
                        Sprites = shopManager.prestigeShopSprites.Find(wrapper => wrapper.id ==
                                PrestigeShopItemId.PrestigeCoinMultiplier)
                            ?.sprites,
                        CurrencyIcon = currencyIcon,
                        CurrencyId = CurrencyId.CompressedDustTokens
                    }
                }
            };

            // The loop adds one duplicator per dust type present in the game. The foreach variable
            // is fresh on each pass, so each Title, description and Unlocked lambda refers to its
            // own dust type. A dust type listed twice would make ShopItems.Add throw an
            // ArgumentException.
            foreach (var dustType in dustManager.DustTypesInGame)
            {
                // The description rounds the bonus to a whole percent: with Level 3 and an
                // increment of 0.05 it shows Math.Round(15) = 15%. Unlocked holds once the dust
                // type is flagged unlocked or, failing that, once global statistics record at
                // least one of its lumps collected; a type with no statistics entry stays locked.
                ShopItems.Add(dustType.dustTypeId,
                    new UpgradeItem(dustType.dustTypeId)
                    {
                        Title = $"{dustType.Name} Duplicator",
                        DynamicDescription = () =>
                            $"Yield {Globals.DustDuplicatorIncrement * 100}% more {dustType.Name} particles and lumps. Current bonus: {Math.Round(ShopItems[dustType.dustTypeId].Level * Globals.DustDuplicatorIncrement * 100f)}%",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.8f,
                        Unlocked = () => dustType.unlocked ||
                                         (globalStatisticsManager.DustStatistics.TryGetValue(dustType.dustTypeId,
                                             out var dustStatistics) && dustStatistics.DustLumpsCollected > 0),
                        Sprites = dustType.sprites,
                        CurrencyIcon = currencyIcon,
                        CurrencyId = CurrencyId.CompressedDustTokens
                    });
            }
        }
    }
}
