/*
 * Builds the shop-bot shop, which opens once the prestige shop's Shop Bots upgrade is maxed. It
 * holds a levelled speed upgrade for the auto buyer, a one-off AVA bot bought with money, and one
 * bot for each dust type in the game, each paid for in that dust type's own currency.
 */
using System;
using _Project.Scripts.Dust;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;

namespace _Project.Scripts.Shops.Manager
{
    class ShopAutomationShop : Shop
    {
        public ShopAutomationShop(ShopManager shopManager, DustManager dustManager, GameStats gameStats,
            Statistics.GlobalStatisticsManager globalStatisticsManager) : base(Id.ShopId.ShopAutomationShop)
        {
            // This goes through ShopManager's flat item index, which only gains prestige items
            // once CreateShops registers them. Invoked during construction, it would get null from
            // the not-found path and then throw on IsMaxLevel.
            Unlocked = () => shopManager.GetUpgradeItem(PrestigeShopItemId.ShopAutomation).IsMaxLevel;

            // Keys here are ShopAutomationShopItemId values, and the dust loop below adds
            // DustTypeId keys alongside them.
            ShopItems = new()
            {
                {
                    ShopAutomationShopItemId.AutoBuyerSpeed,
                    new UpgradeItem(ShopAutomationShopItemId.AutoBuyerSpeed)
                    {
                        Title = "Auto Bot CPU Speed",
                        DynamicDescription = () =>
                            $"Increase the speed of the auto buyer by {Math.Round(Math.Abs(Globals.AutoBuyerSpeedDecrease), 2)} seconds. Buys one item per shop per {Math.Round(gameStats.ShopBotSpeed, 2)} seconds.",
                        BasePrice = 30,
                        PriceGrowthFactor = 1.5f,
                        Unlocked = () => true,
                        MaxLevel = 20,
                        Sprites = shopManager.shopAutomationShopSprites.Find(wrapper =>
                                wrapper.id == ShopAutomationShopItemId.AutoBuyerSpeed)
                            ?.sprites,
                        CurrencyIcon = shopManager.currencyIcons
                            .Find(wrapper => wrapper.id == CurrencyId.CompressedDustTokens)?.sprites,
                        CurrencyId = CurrencyId.CompressedDustTokens
                    }
                },
                {
                    ShopAutomationShopItemId.AvaAutoBuyer,
                    new UpgradeItem(ShopAutomationShopItemId.AvaAutoBuyer)
                    {
                        Title = "AVA Shop Bot",
                        FixedDescription = "Bots buying upgrades for bots. Automatically buys AVA upgrades.",
                        BasePrice = 5000,
                        MaxLevel = 1,
                        Unlocked = () => true,
                        Sprites = shopManager.shopAutomationShopSprites.Find(wrapper =>
                                wrapper.id == ShopAutomationShopItemId.AvaAutoBuyer)
                            ?.sprites,
                        CurrencyIcon = shopManager.currencyIcons.Find(wrapper => wrapper.id == CurrencyId.Money)
                            ?.sprites,
                        CurrencyId = CurrencyId.Money
                    }
                }
            };

            // This follows the same per-dust-type closure pattern and the same unlock rule as the
            // duplicators in PrestigeShop.
            foreach (var dustType in dustManager.DustTypesInGame)
            {
                // The price scales with the dust type's position in
                // DustManager.AllDustTypesOrdered, not in DustTypesInGame: positions 0, 1 and 2
                // cost 1000, 2000 and 3000. The bot's icon and currency are the dust type itself,
                // so it is bought with that dust.
                ShopItems.Add(dustType.dustTypeId,
                    new UpgradeItem(dustType.dustTypeId)
                    {
                        Title = $"{dustType.Name} Shop Bot",
                        FixedDescription = $"Automatically buys {dustType.Name} upgrades.",
                        BasePrice = 1000 * (1 + DustManager.AllDustTypesOrdered.IndexOf(dustType.dustTypeId)),
                        MaxLevel = 1,
                        Unlocked = () => dustType.unlocked || (globalStatisticsManager.DustStatistics.TryGetValue(
                                                                  dustType.dustTypeId,
                                                                  out var dustStatistics) &&
                                                              dustStatistics.DustLumpsCollected > 0),
                        Sprites = dustType.sprites,
                        CurrencyIcon = dustType.sprites,
                        CurrencyId = dustType.dustTypeId
                    });
            }
        }
    }
}
