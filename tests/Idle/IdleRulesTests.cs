/*
 * Tests the game's economic and formatting rules directly: upgrade prices and how many levels a
 * sum buys, purchase caps, prestige token math, manager effect rates by stars, the AA notation and
 * the save file format. Tests that need scene objects build them through Scene, which gives a
 * fresh world in its own folder and wires fields before Awake. The other tests call the game types
 * without a scene. Upgrade is the shared item, an exponential money upgrade priced at 10 that
 * doubles with each level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Idle.IdlePlay;

namespace Tests.Idle
{
    /// <summary>
    /// The idle game's rules of issue 5: shop prices and purchases, prestige tokens, manager
    /// effects and merges, the AA notation and the save file.
    /// </summary>
    public class IdleRulesTests
    {
        /// <summary>
        /// A fresh world, its data folder a new temp folder, and one scene made by build: as after
        /// Unity loads a scene, Awake runs once the inspector fields are set.
        /// </summary>
        private static string Scene(Action build)
        {
            // FreshWorld runs first, so the scene and any save files land in a new folder, which
            // is returned for the checks.
            var folder = FreshWorld();
            Host.RegisterScene("IdleRules", build);
            SceneManager.LoadScene("IdleRules");
            return folder;
        }

        /// <summary>
        /// Base price 10 with growth 2 on the exponential curve: level n costs 10 * 2^n, so the
        /// first three levels cost 10, 20 and 40.
        /// </summary>
        private static UpgradeItem Upgrade() => new UpgradeItem(AVAShopItemId.Size)
        {
            BasePrice = 10,
            PriceGrowthFactor = 2,
            PriceType = FunctionCalculator.PriceType.Exponential,
            CurrencyId = CurrencyId.Money,
        };

        [Fact]
        public void AnUpgradeCostsMoreWithEachLevelBought()
        {
            var item = Upgrade();
            Assert.Equal(10, item.GetItemPrice());
            // Two levels from level 0 cost the sum 10 + 20 = 30.
            Assert.Equal(30, item.GetItemPrice(2));

            Assert.True(item.Purchase());
            // Each purchase raises the level, so the next single level costs 20, then 40.
            Assert.Equal(20, item.GetItemPrice());
            Assert.True(item.Purchase());
            Assert.Equal(40, item.GetItemPrice());
        }

        [Fact]
        public void TooLittleCurrencyCannotBuyTheItem()
        {
            QuantityManager quantities = null;
            Scene(() =>
            {
                var game = new GameObject("Game");
                var settings = game.AddComponent<GameplaySettingsManager>()
                    .Set("overrideDefaultState", new List<IdObject<SettingId, bool>>());
                quantities = game.AddComponent<QuantityManager>().Set("gameplaySettingsManager", settings);
            });
            var item = Upgrade();

            // With 9 against a price of 10 no level is affordable, and the price info refuses the
            // buy until the balance reaches 10.
            Assert.Equal(0, item.GetAmountPurchasable(9));
            Assert.False(quantities.GetPriceInfo(item, 9).canBuy);
            Assert.True(quantities.GetPriceInfo(item, 10).canBuy);

            // A percentage is of the units the balance affords: 250 at 10 each affords 25.
            quantities.ActiveMenuId = "Menu";
            // The MAX quantity is picked by its index once a menu id is active.
            quantities.SetQuantity(quantities.IndexFromName("MAX"));
            var max = quantities.GetPriceInfo(10, 250);
            Assert.Equal((25d, 250d), (max.quantity, max.price));
        }

        [Fact]
        public void APurchaseBeyondTheCapFailsAndChangesNothing()
        {
            var item = Upgrade();
            // Level 1 of a cap of 2 leaves room for exactly one more level.
            item.MaxLevel = 2;
            item.Level = 1;
            var actions = 0;
            item.PurchaseAction = () => actions++;
            var events = 0;
            ShopItem.ItemPurchasedEvent count = (_, _, _) => events++;
            ShopItem.OnItemPurchased += count;
            try
            {
                // Two levels would pass the cap, so the whole purchase is refused: the level is
                // unchanged and no action or event runs.
                Assert.False(item.Purchase(2));
                Assert.Equal(1, item.Level);
                Assert.Equal((0, 0), (actions, events));

                // One level fits, giving level 2 with one action and one event; any further
                // purchase is refused at the cap.
                Assert.True(item.Purchase());
                Assert.Equal(2, item.Level);
                Assert.False(item.Purchase());
                Assert.Equal(2, item.Level);
                Assert.Equal((1, 1), (actions, events));
            }
            finally
            {
                // OnItemPurchased is static, so the counter is detached to keep it out of later
                // tests.
                ShopItem.OnItemPurchased -= count;
            }
        }

        [Fact]
        public void ALinearUpgradeCountsWholeLevelsWithinItsCapEvenForHugeSums()
        {
            var item = Upgrade();
            item.PriceType = FunctionCalculator.PriceType.Linear;
            // On the linear curve every level costs the base 10: 25 buys 2 levels with 5 left
            // over, and 1e10 buys 1e9.
            Assert.Equal(2, item.GetAmountPurchasable(25));
            Assert.Equal(1e9, item.GetAmountPurchasable(1e10));
            // Counts such as 1e11 are beyond the range of int and still come back exact.
            Assert.Equal(1e11, new ConsumableItem(AVAShopItemId.Speed) { BasePrice = 10 }.GetAmountPurchasable(1e12));

            // At level 4 of a cap of 5, only one more level can be bought however much money is
            // given; at the cap, none.
            item.MaxLevel = 5;
            item.Level = 4;
            Assert.Equal(1, item.GetAmountPurchasable(1000));
            item.Level = 5;
            Assert.Equal(0, item.GetAmountPurchasable(1000));
        }

        [Fact]
        public void PrestigeTokensAreTheRootOfTheCollectedLumpsWorthTimesTheMultiplier()
        {
            // Each common lump is worth 4 and each dirt lump 9.
            var common = ScriptableObject.CreateInstance<DustSO>().Set("dustTypeId", DustTypeId.CommonDust).Set("lumpBaseWorth", 4);
            var dirt = ScriptableObject.CreateInstance<DustSO>().Set("dustTypeId", DustTypeId.Dirt).Set("lumpBaseWorth", 9);
            GameStats stats = null;
            PrestigeManager prestige = null;
            Scene(() =>
            {
                var game = new GameObject("Game");
                var dust = game.AddComponent<DustManager>().Set("DustTypes", new List<DustSO> { common, dirt });
                var currencies = game.AddComponent<CurrencyManager>().Set("dustManager", dust);
                var player = new GameObject("Player").AddComponent<PlayerMouseFollow>();
                // Internal in the game: added by its type, as the scene holds it.
                var statistics = typeof(DustManager).Assembly.GetType("_Project.Scripts.Statistics.PrestigeStatisticsManager");
                game.AddComponent(statistics).Set("dustManager", dust).Set("playerMouseFollow", player).Set("currencyManager", currencies);
                stats = game.AddComponent<GameStats>();
                prestige = game.AddComponent<PrestigeManager>();
            });
            // One frame lets the scene start before lumps are stored.
            Host.Step();

            // 16 common lumps worth 4 and 4 dirt lumps worth 9: sqrt(64 + 36) = 10.
            common.StoredLumps += 16;
            dirt.StoredLumps += 4;
            // Dirt gains 4 lumps and then loses 3, yet the expected sum still counts 4 dirt lumps,
            // so the tokens follow the lumps collected rather than those still held.
            dirt.StoredLumps -= 3;
            // The root is a double, so it is compared to 9 decimal places.
            Assert.Equal(10, prestige.CalculatePrestigeTokens(), 9);

            stats.PrestigeTokenMultiplier = 1.5;
            // A multiplier of 1.5 scales the 10 tokens to 15.
            Assert.Equal(15, prestige.CalculatePrestigeTokens(), 9);
        }

        [Fact]
        public void ManagerEffectRatesFollowTheStars()
        {
            // Primary rates by stars: spawn rate 5% at 1 star, money multiplier 50% at 3, and None
            // gives 0 even at 6.
            Assert.Equal(0.05f, ManagerEffectRateLookup.GetPrimaryEffectRate(ManagerPrimaryEffectType.SpawnRate, 1));
            Assert.Equal(0.50f, ManagerEffectRateLookup.GetPrimaryEffectRate(ManagerPrimaryEffectType.MoneyMultiplier, 3));
            Assert.Equal(0f, ManagerEffectRateLookup.GetPrimaryEffectRate(ManagerPrimaryEffectType.None, 6));

            // Secondary effects begin at three stars.
            Assert.Equal(0f, ManagerEffectRateLookup.GetSecondaryEffectRate(ManagerSecondaryEffectType.AllAutoVacuum, 1));
            Assert.Equal(0f, ManagerEffectRateLookup.GetSecondaryEffectRate(ManagerSecondaryEffectType.AllSpawnRate, 2));
            // From three stars the auto-vacuum secondary grows, 1% at 3 and 3% at 5; the prestige
            // multiplier gives 50% at 6.
            Assert.Equal(0.01f, ManagerEffectRateLookup.GetSecondaryEffectRate(ManagerSecondaryEffectType.AllAutoVacuum, 3));
            Assert.Equal(0.03f, ManagerEffectRateLookup.GetSecondaryEffectRate(ManagerSecondaryEffectType.AllAutoVacuum, 5));
            Assert.Equal(0.50f, ManagerEffectRateLookup.GetSecondaryEffectRate(ManagerSecondaryEffectType.PrestigeTokenMultiplier, 6));
            Assert.Equal(0f, ManagerEffectRateLookup.GetSecondaryEffectRate(ManagerSecondaryEffectType.None, 6));
        }

        [Fact]
        public void TheAANotationUsesKMBTThenTwoLetters()
        {
            // The culture is saved and restored in finally, so the invariant '.' separator does
            // not carry into other tests.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var notation = new AANumberNotation();
                // 0.5 shows as 0, and numbers up to 999 are shown whole.
                Assert.Equal("0", notation.FormatNumber(0.5));
                Assert.Equal("999", notation.FormatNumber(999));
                Assert.Equal("1.5K", notation.FormatNumber(1500));
                // Decimals are cut to two places, not rounded up: 999,999 shows as 999.99K rather
                // than 1000K or 1M.
                Assert.Equal("999.99K", notation.FormatNumber(999_999));
                Assert.Equal("1M", notation.FormatNumber(1_000_000));
                Assert.Equal("2.5M", notation.FormatNumber(2_500_000));
                Assert.Equal("12.34T", notation.FormatNumber(12.345e12));
                // After T (1e12) come two-letter suffixes, one for each factor of 1000: 1e15 is
                // aa, 1e18 is ab, and 26 steps past aa, 3.456e93 is ba.
                Assert.Equal("1aa", notation.FormatNumber(1e15));
                Assert.Equal("1.5aa", notation.FormatNumber(1.5e15));
                Assert.Equal("2ab", notation.FormatNumber(2e18));
                Assert.Equal("3.45ba", notation.FormatNumber(3.456e93));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ASaveIsWrittenAsBase64JsonAndReadBackAndPlainJsonIsAlsoRead()
        {
            // An empty scene gives just the fresh data folder.
            var folder = Scene(() => { });
            // Slot 2 names the file Save2.dat; the slot is set back to 1 at the end.
            SaveFileIO.SaveId = 2;
            var local = new JObject { ["Currencies"] = new JObject { ["Money"] = 12.5 } };
            var global = new JObject { ["Tokens"] = 3 };

            // With true, the local part is written as Base64 of UTF-8 JSON, as the decode below
            // confirms.
            SaveFileIO.Save(new Dictionary<SaveLocation, JObject> { { SaveLocation.Local, local }, { SaveLocation.Global, global } }, true);

            var file = File.ReadAllText(Path.Combine(folder, "SaveData", "Save2.dat"));
            Assert.True(JToken.DeepEquals(local, JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(file)))));
            // Load returns both the local and the global part.
            var loaded = SaveFileIO.Load();
            Assert.True(JToken.DeepEquals(local, loaded[SaveLocation.Local]));
            Assert.True(JToken.DeepEquals(global, loaded[SaveLocation.Global]));

            // With false, the file is written as plain JSON starting with '{', and Load still
            // reads it.
            SaveFileIO.Save(new Dictionary<SaveLocation, JObject> { { SaveLocation.Local, global } }, false);
            Assert.StartsWith("{", File.ReadAllText(Path.Combine(folder, "SaveData", "Save2.dat")));
            Assert.True(JToken.DeepEquals(global, SaveFileIO.Load()[SaveLocation.Local]));
            SaveFileIO.SaveId = 1;
        }
    }
}
