/*
 * Builds the chest upgrade shop from seven UpgradeItem entries covering chest storage, AVA chest
 * pickup, spawn interval, ground buildup and golden-chest odds. The chest manager, global
 * statistics and game stats are captured inside lambdas, so the unlock check and most descriptions
 * read live values each time they are evaluated rather than values from construction. The first
 * four items are priced in compressed dust tokens and the last three in vacuum tokens.
 */
using System;
using System.Linq;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;

namespace _Project.Scripts.Shops.Manager
{
    /// <summary>
    /// It does not implement IPrestigeable, so nothing in this class resets its levels on prestige.
    /// </summary>
    internal class ChestShop : Shop
    {
        /// <summary>
        /// shopManager is read right away for icons and sprites; chestManager,
        /// globalStatisticsManager and gameStats are only captured and are dereferenced when
        /// Unlocked or a description runs.
        /// </summary>
        public ChestShop(ShopManager shopManager, ChestManager chestManager,
            GlobalStatisticsManager globalStatisticsManager, GameStats gameStats) : base(Id.ShopId.ChestShop)
        {
            // Unlocks while any chest is unopened, or once the collected counts summed over every
            // entry exceed 0; for example, counts of 0 and 1 sum to 1 and unlock. The ||
            // short-circuits, so the sum is skipped while unopened chests exist.
            Unlocked = () => chestManager.HasUnopenedChests() ||
                             globalStatisticsManager.CollectedChests.Sum(pair => pair.Value) > 0;

            // Icons for the compressed dust token price of the first four items; null if no
            // currency entry matches.
            var cdtIcons = shopManager.currencyIcons
                .Find(wrapper => wrapper.id == CurrencyId.CompressedDustTokens)?.sprites;
            // Icons for the vacuum token price of the three golden-chest items.
            var vtIcons = shopManager.currencyIcons.Find(wrapper => wrapper.id == CurrencyId.VacuumTokens)
                ?.sprites;
            // The storage descriptions call GetMaxChestCount at display time. SpawnRate formats
            // both the 30-second step and the current interval with the custom TimeSpan format
            // mm\:ss, where the colon must be escaped; 30 s shows as 00:30 and 300 s as 05:00.
            // GoldenProbability stores a fraction and multiplies it by 100 for display, so 0.0525
            // shows as 5.25%. Both AVACollect items are single purchases with MaxLevel 1.
            // LogPriceTreeAtStart marks three items for LogPriceTree, which logs per-level prices
            // only when a max level is set.
            ShopItems = new()
            {
                {
                    ChestShopItemId.ChestStorageCommon, new UpgradeItem(ChestShopItemId.ChestStorageCommon)
                    {
                        Title = "Common Chest Storage",
                        DynamicDescription = () =>
                            $"Increase your common chest storage by 1! Current storage: {chestManager.GetMaxChestCount(ChestId.Common)}",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.3,
                        MaxLevel = 50,
                        CurrencyIcon = cdtIcons,
                        CurrencyId = CurrencyId.CompressedDustTokens,
                        Sprites = shopManager.chestShopSprites.Find(wrapper => wrapper.id == ChestShopItemId.ChestStorageCommon)?.sprites
                    }
                },
                {
                    ChestShopItemId.AVACollectCommon, new UpgradeItem(ChestShopItemId.AVACollectCommon)
                    {
                        Title = "AVA Chest Technology",
                        FixedDescription =
                            "With this technology, AVAs will collect common chests for you! Requires AVA object compartment.",
                        BasePrice = 10_000,
                        MaxLevel = 1,
                        CurrencyIcon = cdtIcons,
                        CurrencyId = CurrencyId.CompressedDustTokens,
                        Sprites = shopManager.chestShopSprites.Find(wrapper => wrapper.id == ChestShopItemId.AVACollectCommon)?.sprites
                    }
                },
                {
                    ChestShopItemId.SpawnRate, new UpgradeItem(ChestShopItemId.SpawnRate)
                    {
                        Title = "Chest Spawn Rate",
                        DynamicDescription = () =>
                            $"Increase the spawn rate of chests by {TimeSpan.FromSeconds(30):mm\\:ss}! Current spawn rate: {TimeSpan.FromSeconds(gameStats.ChestStats.ChestSpawnIntervalSeconds):mm\\:ss}.",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.8,
                        MaxLevel = 50,
                        CurrencyIcon = cdtIcons,
                        CurrencyId = CurrencyId.CompressedDustTokens,
                        Sprites = shopManager.chestShopSprites.Find(wrapper => wrapper.id == ChestShopItemId.SpawnRate)?.sprites,
                        LogPriceTreeAtStart = true
                    }
                },
                {
                    ChestShopItemId.ChestBuildup, new UpgradeItem(ChestShopItemId.ChestBuildup)
                    {
                        Title = "Chest Buildup",
                        DynamicDescription = () =>
                            $"Increase the maximum amount of chests on the ground by 1! Cannot exceed remaining chest storage. Current maximum: {gameStats.ChestStats.MaxChestsOnGround} <sprite name=\"CommonChest\">",
                        BasePrice = 100,
                        PriceGrowthFactor = 10,
                        MaxLevel = 3,
                        CurrencyIcon = cdtIcons,
                        CurrencyId = CurrencyId.CompressedDustTokens,
                        Sprites = shopManager.chestShopSprites.Find(wrapper => wrapper.id == ChestShopItemId.ChestBuildup)?.sprites
                    }
                },
                {
                    ChestShopItemId.ChestStorageGolden, new UpgradeItem(ChestShopItemId.ChestStorageGolden)
                    {
                        Title = "Golden Chest Storage",
                        DynamicDescription = () =>
                            $"Increase your golden chest storage by 1! Current storage: {chestManager.GetMaxChestCount(ChestId.Golden)}",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.4,
                        MaxLevel = 10,
                        CurrencyIcon = vtIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.chestShopSprites.Find(wrapper => wrapper.id == ChestShopItemId.ChestStorageGolden)?.sprites,
                        LogPriceTreeAtStart = true
                    }
                },
                {
                    ChestShopItemId.AVACollectGolden, new UpgradeItem(ChestShopItemId.AVACollectGolden)
                    {
                        Title = "AVA Advanced Chest Technology",
                        FixedDescription =
                            "With this technology, AVAs will collect golden chests for you! Requires AVA object compartment.",
                        BasePrice = 70,
                        MaxLevel = 1,
                        CurrencyIcon = vtIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.chestShopSprites.Find(wrapper => wrapper.id == ChestShopItemId.AVACollectGolden)?.sprites
                    }
                },
                {
                    ChestShopItemId.GoldenProbability, new UpgradeItem(ChestShopItemId.GoldenProbability)
                    {
                        Title = "Golden Chest Probability",
                        DynamicDescription = () =>
                            $"Increase the probability of spawning a golden chest by {Math.Round(0.2, 2)}%! Current probability: {Math.Round(gameStats.ChestStats.GoldenChestProbability * 100, 2)}%.",
                        BasePrice = 10,
                        PriceGrowthFactor = 1.8,
                        MaxLevel = 10,
                        CurrencyIcon = vtIcons,
                        CurrencyId = CurrencyId.VacuumTokens,
                        Sprites = shopManager.chestShopSprites.Find(wrapper => wrapper.id == ChestShopItemId.GoldenProbability)?.sprites,
                        LogPriceTreeAtStart = true
                    }
                }
            };
        }
    }
}
