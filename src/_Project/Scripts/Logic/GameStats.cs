/*
 * Recomputes derived gameplay values from upgrade levels in the shops and from owned in-game
 * purchase packs. UpdateGameStats first resets every value to its base and then runs the compute
 * steps in a fixed order. It runs after a save load and on prestige, and then raises
 * OnGameStatComputeEvent so listeners read the fresh values. ComputeDustStats sets MoneyMultiplier
 * before using it for lump worth, and it sums AVACount. ComputeDustUpgradePriceDecrease writes
 * DiscountMultiplier into dust shop items, which feeds the price formulas in FunctionCalculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Logic
{
    public class GameStats : MonoBehaviour, IPrestigeable
    {
        /// <summary>
        /// Only the first GameStats to wake is stored here and subscribes to the load event. Any
        /// later one logs an error.
        /// </summary>
        private static GameStats _instance;
        public AVAStats AVAStats;
        [SerializeField] private ShopManager shopManager;
        [SerializeField] private DustManager dustManager;
        [SerializeField] private IGPShopManager igpShopController;

        /// <summary>
        /// Multiplies the particle and lump vacuum multipliers. ResetGameStats does not touch it,
        /// so its value survives recomputes.
        /// </summary>
        public float PlayTestBoost { get; set; } = 1f;
        
        public Dictionary<DustTypeId, DustStats> ComputedDustStats { get; } = new();
        public int MaxParticlesOnGround { get; private set; }
        public int MaxLumpsOnGround { get; private set; }
        public double PrestigeTokenMultiplier { get; set; } = 1d;
        public float PlayerMovementSpeed { get; private set; }
        public float PlayerRotationSpeed { get; private set; }
        public int MaxOfflineTimeMinutes { get; private set; }
        public double MoneyMultiplier { get; private set; } = 1d;
        public int DailyTokenBonus { get; private set; }
        public ChestStats ChestStats { get; private set; } = new();
        public float ShopBotSpeed { get; set; } = 3;

        private bool HasEnthusiastPack => igpShopController.HasEnthusiastPack;
        public bool HasExpertPack => igpShopController.HasExpertPack;

        /// <summary>
        /// Static and raised at the end of every ComputeGameStats, after all values are set.
        /// </summary>
        public static event GameStatComputeEvent OnGameStatComputeEvent;

        /// <summary>
        /// Multipliers go back to 1 rather than 0 because they are multiplied later. ShopBotSpeed
        /// returns to the base 3 used in ComputeShopBotSpeed.
        /// </summary>
        void ResetGameStats()
        {
            AVAStats = default;
            MaxParticlesOnGround = 0;
            MaxLumpsOnGround = 0;

            // Clearing is required because ComputeDustStats uses Add, which throws on a key that
            // is already present.
            ComputedDustStats.Clear();

            PrestigeTokenMultiplier = 1;
            PlayerMovementSpeed = default;
            PlayerRotationSpeed = default;
            MaxOfflineTimeMinutes = default;
            MoneyMultiplier = 1;
            DailyTokenBonus = 0;
            ChestStats = new ChestStats();
            ShopBotSpeed = 3;
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                SaveManager.OnLoadEvent += OnLoadEvent;
            }
            else
            {
                Log.Error("More than one GameStats in scene!");
            }
        }

        private void OnDisable()
        {
            SaveManager.OnLoadEvent -= OnLoadEvent;
        }
        
        private void OnLoadEvent()
        {
            UpdateGameStats();
        }

        public void OnPrestige()
        {
            UpdateGameStats();
        }


        public void UpdateGameStats()
        {
            // Resetting first keeps AVACount from summing across runs and keeps the dictionary
            // empty before its entries are added.
            ResetGameStats();
            ComputeGameStats();
        }

        private void ComputeGameStats()
        {
            // Must run before any step that reads MoneyMultiplier or AVACount. ComputeAVAStats
            // sets the other AVA fields but leaves the count alone.
            ComputeDustStats();
            ComputeDustBuildup();
            ComputeAVAStats();
            ComputePrestigeTokenMultiplier();
            ComputeMovementSpeed();
            ComputeOfflineTime();
            ComputeDailyTokenBonus();
            ComputeDustUpgradePriceDecrease();
            ComputeChestStats();
            ComputeShopBotSpeed();
            OnGameStatComputeEvent?.Invoke();
        }

        /// <summary>
        /// This is the method that computes GameStats.DustStats so that the dust have calculated runtime values for stats that are referenced by all relevant scripts
        /// </summary>
        private void ComputeDustStats()
        {
            // Keeps only shops keyed by a DustTypeId that also appears in
            // AllDustTypesOrderedInGame.
            var dustShops = shopManager.Shops.Where(pair => pair.Key.GetType() == typeof(DustTypeId)).Where(
                pair => DustManager.AllDustTypesOrderedInGame.Contains((DustTypeId)pair.Key)).ToList();
            
            
            
            // Example: prestige level 0, premium level 2 and the expert pack give 1 * 1.5 * 2 = 3.
            MoneyMultiplier = (1 + shopManager.GetUpgradeItem(PrestigeShopItemId.LumpSellMultiplier).Level * Globals.SkillMultiplierImprovement) * // prestige
                              (1 + shopManager.GetUpgradeItem(PremiumShopItemId.LumpSellMultiplier).Level * 0.25f) * // premium
                              (1 + (HasExpertPack ? 1 : 0));

            foreach (var (enumId, dustShop) in dustShops)
            {
                var dustType = (DustTypeId)enumId;
                var dustSO = dustManager.GetDustSOById(dustType);

                // A dust shop without an AVA item adds 0. Levels are summed over all matched dust
                // shops.
                AVAStats.AVACount += dustShop.GetUpgradeItem(DustShopItemId.AVA)?.Level ?? 0;
                
                // ParticleSize gains 0.005 per 30 levels. ParticlesPerLump drops by 5 per level
                // with a floor of 1, so level 20 gives 1. The prestige duplicator item is looked
                // up in the prestige shop by this dust's id. The packs add 1 and 3 to the vacuum
                // factor, so owning both gives 5x. LumpSpawnRate receives level minus 1, which is
                // -1 while LumpSpawning is false.
                ComputedDustStats.Add(dustType, new DustStats
                {
                    ParticleSize = 0.025f + dustShop.GetUpgradeItem(DustShopItemId.ParticleSize).Level * (0.005f / 30f),
                    ParticleSpawnAmount = 24 + dustShop.GetUpgradeItem(DustShopItemId.Carpet).Level * 8,
                    ParticleSpawnRate = GameStatsConstants.ParticleSpawnRate(dustSO.particleBaseSpawnRate, dustSO.particleSpawnRateMax, dustShop.GetUpgradeItem(DustShopItemId.SpawnRate).Level),
                    ParticlesPerLump = Mathf.Max(1, 100 - dustShop.GetUpgradeItem(DustShopItemId.ParticleSize).Level * 5),
                    ParticlesVacuumedMultiplier = (1f + Globals.DustDuplicatorIncrement * shopManager.GetShop(ShopId.PrestigeShop).GetUpgradeItem(enumId).Level) * // prestige
                                                  (1 + shopManager.GetUpgradeItem(PremiumShopItemId.ParticleMultiplier).Level * 0.2f) * // premium
                                                  (1 + (HasEnthusiastPack ? 1 : 0) + ( HasExpertPack ? 3 : 0 )) * PlayTestBoost,
                    LumpSpawning = dustShop.GetUpgradeItem(DustShopItemId.LumpSpawning).Level > 0,
                    LumpSpawnRate = GameStatsConstants.LumpSpawnRate(dustShop.GetUpgradeItem(DustShopItemId.LumpSpawning).Level - 1),
                    LumpSellWorth = dustSO.lumpBaseWorth * MoneyMultiplier,
                    LumpVacuumedMultiplier = (5f * (1 + Globals.DustDuplicatorIncrement * shopManager.GetShop(ShopId.PrestigeShop).GetUpgradeItem(enumId).Level)) *
                                             (1 + (HasEnthusiastPack ? 1 : 0) + ( HasExpertPack ? 3 : 0 )) * PlayTestBoost
                });
            }
        }

        private void ComputeDustUpgradePriceDecrease()
        {
            // Example: level 2 with a bonus of 0.05 gives a discount of 0.9.
            var discount =
                1 - shopManager.GetUpgradeItem(PrestigeShopItemId.DustShopDiscount).Level * Globals.DustShopDiscountLevelBonus;

            List<DustShopItemId> idsToDiscount = new()
            {
                DustShopItemId.UnlockNextDust,
                DustShopItemId.ParticleSize,
                DustShopItemId.SpawnRate,
                DustShopItemId.Carpet,
                DustShopItemId.LumpSpawning,
                DustShopItemId.AVA,
                DustShopItemId.Prestige
            };

            foreach (var dustSO in dustManager.DustTypesInGame)
            {
                // Only DustShopItemId keys that appear in the list are discounted, in each dust
                // type in the game.
                var list = shopManager.GetShop(dustSO.dustTypeId).ShopItems
                    .Where(item => item.Key.IsType<DustShopItemId>())
                    .Where(item => idsToDiscount.Contains((DustShopItemId)item.Key)).ToList();
                
                foreach (var (_, shopItem) in list)
                {
                    // The value is overwritten on each recompute rather than reset, so it always
                    // reflects the current prestige level.
                    shopItem.DiscountMultiplier = discount;
                }
            }
        }

        private void ComputeMovementSpeed()
        {
            var level = shopManager.GetUpgradeItem(PremiumShopItemId.MovementSpeed).Level;
            // Example: level 1 gives a movement speed of 19 and a rotation speed of 8.8.
            PlayerMovementSpeed = (float)Math.Ceiling(10 + level * 9f);
            PlayerRotationSpeed = 8 + level * 0.8f;
        }

        private void ComputeDustBuildup()
        {
            // Owning both packs gives 2.5.
            var multiplier = 1 + (HasEnthusiastPack ? 0.5f : 0) + ( HasExpertPack ? 1 : 0);
            MaxParticlesOnGround = (int)((1000 + shopManager.GetUpgradeItem(PrestigeShopItemId.DustBuildup).Level * Globals.MaxDustBuildupIncrement) * multiplier);
            // Capped at 500000 particles after the multiplier is applied.
            MaxParticlesOnGround = Math.Min(500000, MaxParticlesOnGround);
            // Lumps allowed are 1% of particles, rounded up. 1000 particles give 10.
            MaxLumpsOnGround = (int)Math.Ceiling(MaxParticlesOnGround * 0.01f);
        }

        private void ComputeAVAStats()
        {
            AVAStats.Scale = 0.5f + shopManager.GetUpgradeItem(AVAShopItemId.Size).Level * 0.02f;
            AVAStats.Speed = 1.8f + shopManager.GetUpgradeItem(AVAShopItemId.Speed).Level * 0.06f;
            AVAStats.RotationSpeed = 100 + shopManager.GetUpgradeItem(AVAShopItemId.Speed).Level * 5;
            AVAStats.AttractionAxisLength = 0.2f + shopManager.GetUpgradeItem(AVAShopItemId.Size).Level * 0.03f;
            // Truncated to a whole number. At level 0 the length is 0.2, giving 2.
            AVAStats.AttractionAxisGranularity = (int)(AVAStats.AttractionAxisLength * 10);
            AVAStats.AttractionRadius = 1f + shopManager.GetUpgradeItem(AVAShopItemId.Suction).Level * 0.014f;
            AVAStats.AttractionForce = 300f + shopManager.GetUpgradeItem(AVAShopItemId.Suction).Level * 14f;
            AVAStats.AttractionAngle = 35f + shopManager.GetUpgradeItem(AVAShopItemId.Angle).Level * 1.1f;
        }

        private void ComputePrestigeTokenMultiplier()
        {
            var flatPrestigeMultiplier = 1 + shopManager.GetUpgradeItem(PrestigeShopItemId.PrestigeCoinMultiplier).Level * Globals.CoinMultiplierIncrement;
            var premiumPrestigeMultiplier = 1 + shopManager.GetUpgradeItem(PremiumShopItemId.PrestigeCoinMultiplier).Level * 0.25f;
            // Owning only the enthusiast pack gives 2, only the expert pack gives 3, and both give
            // 4.
            var igpMultiplier = 1 + (HasEnthusiastPack ? 1 : 0) + (HasExpertPack ? 2 : 0);
            PrestigeTokenMultiplier = flatPrestigeMultiplier * premiumPrestigeMultiplier * igpMultiplier;
        }

        private void ComputeOfflineTime()
        {
            // The base is 1440 minutes, and each level adds 144 minutes.
            double baseMinutes = 1440 + (shopManager.GetUpgradeItem(PremiumShopItemId.OfflineTime).Level * (24d * 6));
            // Owning both packs triples the time.
            float multiplier = 1 + (HasEnthusiastPack ? 0.5f : 0) + (HasExpertPack ? 1.5f : 0);
            MaxOfflineTimeMinutes = (int)(baseMinutes * multiplier);
        }

        private void ComputeDailyTokenBonus()
        {
            // Owning both packs adds 70, for a total of 80 tokens.
            int tokenIgpBonus = (HasEnthusiastPack ? 20 : 0) + (HasExpertPack ? 50 : 0);
            DailyTokenBonus = 10 + tokenIgpBonus;
        }

        private void ComputeChestStats()
        {
            int secondsLevel = shopManager.GetUpgradeItem(ChestShopItemId.SpawnRate).Level;
            // Each level cuts 30 seconds. Level 10 gives 1500.
            ChestStats.ChestSpawnIntervalSeconds = 1800 - (secondsLevel * 30);
            
            int probabilityLevel = shopManager.GetUpgradeItem(ChestShopItemId.GoldenProbability).Level;
            // Rises by 0.002 per level, from 0.01 at level 0 to 0.09 at level 40.
            ChestStats.GoldenChestProbability = 0.01f + (probabilityLevel * ((0.09f-0.01f)/40));

            int maxAmountLevel = shopManager.GetUpgradeItem(ChestShopItemId.ChestBuildup).Level;
            ChestStats.MaxChestsOnGround = 2 + (maxAmountLevel);
        }

        private void ComputeShopBotSpeed()
        {
            // The base of 3 matches the value ResetGameStats restores.
            ShopBotSpeed = 3 + (shopManager.GetUpgradeItem(ShopAutomationShopItemId.AutoBuyerSpeed).Level * Globals.AutoBuyerSpeedDecrease);
        }

        public delegate void GameStatComputeEvent();
    }

    /// <summary>
    /// The defaults equal the level-0 results of ComputeChestStats.
    /// </summary>
    public class ChestStats
    {
        public float MaxChestsOnGround = 2f;
        public int ChestSpawnIntervalSeconds = 1800;
        public float GoldenChestProbability = 0.01f;
    }

    /// <summary>
    /// One entry per dust type in ComputedDustStats, filled by ComputeDustStats.
    /// </summary>
    public class DustStats
    {
        public float ParticleSize;
        public int ParticleSpawnAmount;
        public float ParticleSpawnRate;
        public int ParticlesPerLump;
        public double ParticlesVacuumedMultiplier;
        public bool LumpSpawning;
        public float LumpSpawnRate;
        public double LumpSellWorth;
        public double LumpVacuumedMultiplier;
    }
}
