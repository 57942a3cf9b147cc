/*
 * Builds the shop for one dust type, paid in that dust, from its DustSO. It can hold an item that
 * unlocks the next dust type, a Prestige item (Dirt shop only), four stat upgrades, and AVA for
 * early dust types. Items are stored by DustShopItemId in ShopItems. Their descriptions, overlays
 * and unlock checks are lambdas, so they read game stats, prestige count and location state each
 * time they are called rather than once at construction. On prestige every item's level goes back
 * to zero.
 */
using System;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.SpriteUtil;

namespace _Project.Scripts.Shops.Manager
{
    internal class DustShop : Shop, IPrestigeable
    {
        public DustShop(
            ShopManager shopManager,
            DustManager dustManager,
            DustSO dustSO,
            GameStats gameStats,
            TutorialManager tutorialManager,
            GlobalStatisticsManager globalStatisticsManager,
            LocationManager locationManager
        ) : base(dustSO.dustTypeId)
        {
            // Evaluated on each call, so the shop shows as soon as the DustSO's unlocked flag is
            // set.
            Unlocked = () => dustSO.unlocked;

            // UnlockNextDust
            if (dustSO.dustTypeId != dustSO.unlocksDustTypeId && !DustManager.IsLastDustTypeInGame(dustSO.dustTypeId))
            {
                // Looked up once here, so the title and description keep the target's name as it
                // was at construction.
                DustSO dustToUnlock = dustManager.GetDustSOById(dustSO.unlocksDustTypeId);
                // The base price grows fivefold per position in AllDustTypesOrdered: position 0
                // costs 100, and position 2 costs 100 * 25 = 2500. The item has one level, and
                // buying it calls DustManager.UnlockDust on the target looked up above.
                UpgradeItem unlockNextDust = new(DustShopItemId.UnlockNextDust)
                {
                    Title = "Unlock " + dustToUnlock.Name,
                    FixedDescription = dustToUnlock.Name + " will spawn in certain locations.",
                    Sprites = shopManager.spriteStackSO.sprites,
                    CurrencyId = dustSO.dustTypeId,
                    BasePrice = 100 * Math.Pow(5, DustManager.AllDustTypesOrdered.IndexOf(dustSO.dustTypeId)),
                    MaxLevel = 1,
                    PurchaseAction = () => { DustManager.UnlockDust(dustToUnlock); },
                };

                // For CommonDust the item stays locked until the initial tutorial is completed,
                // and the overlay points the player to a vacuum.
                if (dustSO.dustTypeId == DustTypeId.CommonDust)
                {
                    unlockNextDust.RequiredOverlayHover = () => "You should get a new vacuum<br>before unlocking this.";
                    unlockNextDust.RequiredOverlaySpriteStack = () => new[] { shopManager.vacuumSprite };
                    unlockNextDust.Unlocked = () => tutorialManager.InitialTutorialCompleted;
                }

                if (dustSO.dustTypeId == DustTypeId.Dirt)
                {
                    // The hint moves through three stages: no prestige yet, then the prestige
                    // Locations upgrade not yet maxed, then a pointer to the Neighbour location.
                    unlockNextDust.RequiredOverlayHover = () =>
                    {
                        int prestiges = globalStatisticsManager.Prestiges;
                        bool prestigeLocationLevelIsMax = shopManager.GetShop(Id.ShopId.PrestigeShop).GetUpgradeItem(PrestigeShopItemId.Locations).IsMaxLevel;
                        if (prestiges == 0)
                            return "Prestiging might reveal where<br>to find this dust.";
                        if (!prestigeLocationLevelIsMax)
                            return "You should unlock locations<br>before unlocking this.";

                        return "Maybe your Neighbour knows<br>where to find Sand.";
                    };

                    // The icon follows the same branching: the gravity well sprite with zero
                    // prestiges, the Neighbour location's icon once Locations is maxed, and
                    // otherwise the generic location icon.
                    unlockNextDust.RequiredOverlaySpriteStack = () =>
                    {
                        int prestiges = globalStatisticsManager.Prestiges;
                        bool prestigeLocationLevelIsMax = shopManager.GetShop(Id.ShopId.PrestigeShop).GetUpgradeItem(PrestigeShopItemId.Locations).IsMaxLevel;
                        return new[]
                        {
                            prestiges == 0
                                ? shopManager.gravityWellSprite
                                : prestigeLocationLevelIsMax
                                    ? new SpriteWrapper { sprite = locationManager.GetLocationIcon(LocationId.Neighbour) }
                                    : shopManager.locationIconSprite,
                        };
                    };
                    // Unlocks only after Neighbour is in HasBeenUnlockedLocations, which
                    // LocationShop's purchase action adds it to.
                    unlockNextDust.Unlocked = () => locationManager.HasBeenUnlockedLocations.Contains(LocationId.Neighbour);
                }

                // This runs after the two specific cases. For any dust at index 2 or later in
                // AllDustTypesOrderedInGame, its overlay and unlock check replace anything set
                // above, and the item unlocks once some location offers the target dust.
                if (DustManager.AllDustTypesOrderedInGame.IndexOf(dustSO.dustTypeId) >= 2)
                {
                    unlockNextDust.RequiredOverlaySpriteStack = () => locationManager.GetFirstLocationWithDustIcon(dustToUnlock.dustTypeId);
                    unlockNextDust.Unlocked = () => locationManager.AvailableDusts.Contains(dustToUnlock.dustTypeId);
                }

                ShopItems[DustShopItemId.UnlockNextDust] = unlockNextDust;
            }

            // Only the Dirt shop sells Prestige, for 100 Dirt; no PurchaseAction is set on it
            // here.
            if (dustSO.dustTypeId == DustTypeId.Dirt)
                ShopItems[DustShopItemId.Prestige] = new UpgradeItem(DustShopItemId.Prestige)
                {
                    Title = $"Prestige",
                    FixedDescription = "Unlock the Gravity Well to compress all your dust and prestige to unlock new features!",
                    Sprites = shopManager.dustShopItemSprites.Find(tuple => tuple.id == DustShopItemId.Prestige)?.sprites,
                    CurrencyId = dustSO.dustTypeId,
                    BasePrice = 100,
                    MaxLevel = 1,
                };

            // The description is rebuilt on each call, so Current shows the live
            // ParticleSpawnAmount; the 8 per level is fixed text.
            ShopItems[DustShopItemId.Carpet] = new UpgradeItem(DustShopItemId.Carpet)
            {
                Title = "Carpet",
                DynamicDescription = () => $"Increase {dustSO.Name} particle spawn amount by {8}" +
                                           $" per level. Current: {gameStats.ComputedDustStats[dustSO.dustTypeId].ParticleSpawnAmount}",
                Sprites = shopManager.dustShopItemSprites.Find(tuple => tuple.id == DustShopItemId.Carpet)?.sprites,
                CurrencyId = dustSO.dustTypeId,
                BasePrice = 2,
                PriceGrowthFactor = 1.8d,
                MaxLevel = 30,
            };

            // The 5 in the text is fixed; Current reads ParticlesPerLump from this dust's computed
            // stats.
            ShopItems[DustShopItemId.ParticleSize] = new UpgradeItem(DustShopItemId.ParticleSize)
            {
                Title = "Elixir of Growth",
                DynamicDescription = () => $"Increase {dustSO.Name} particle size." +
                                           $" Reduces the amount required for a lump by {5}." +
                                           $" Current: {gameStats.ComputedDustStats[dustSO.dustTypeId].ParticlesPerLump}",
                Sprites = shopManager.dustShopItemSprites.Find(tuple => tuple.id == DustShopItemId.ParticleSize)?.sprites,
                CurrencyId = dustSO.dustTypeId,
                BasePrice = 3,
                PriceGrowthFactor = 1.8d,
                MaxLevel = 15,
            };

            // The per-level percentage comes from GameStatsConstants using this dust's base and
            // maximum spawn rates, rounded to two places. Current is the spawn interval in
            // seconds.
            ShopItems[DustShopItemId.SpawnRate] = new UpgradeItem(DustShopItemId.SpawnRate)
            {
                Title = "Spawn Rate",
                DynamicDescription =
                    () => $"Increase {dustSO.Name} particle spawn rate by" +
                          $" {Math.Round(GameStatsConstants.ParticleSpawnRatePercentagePerLevel(dustSO.particleBaseSpawnRate, dustSO.particleSpawnRateMax), 2)}% per level." +
                          $" Current: {Math.Round(gameStats.ComputedDustStats[dustSO.dustTypeId].ParticleSpawnRate, 2)} sec",
                Sprites = shopManager.dustShopItemSprites.Find(tuple => tuple.id == DustShopItemId.SpawnRate)?.sprites,
                CurrencyId = dustSO.dustTypeId,
                BasePrice = 4,
                PriceGrowthFactor = 1.6d,
                Level = 0,
                MaxLevel = 50,
            };

            // Uses the same sprite stack as the unlock item, and its growth factor is written as a
            // float.
            ShopItems[DustShopItemId.LumpSpawning] = new UpgradeItem(DustShopItemId.LumpSpawning)
            {
                Title = "Lump Spawning",
                DynamicDescription = () => $"Spawn {dustSO.Name} lumps." +
                                           $" Leveling increases spawn rate by {Math.Round(5.263158f, 2)}%." +
                                           $" Current: {Math.Round(gameStats.ComputedDustStats[dustSO.dustTypeId].LumpSpawnRate, 2)} sec",
                Sprites = shopManager.spriteStackSO.sprites,
                CurrencyId = dustSO.dustTypeId,
                BasePrice = 20,
                PriceGrowthFactor = 1.8f,
                MaxLevel = 20,
            };

            // AVA is offered only for dusts at index 4 or lower in AllDustTypesOrdered. It has
            // three levels, a base price of 50 and a growth factor of 10.
            if (DustManager.AllDustTypesOrdered.IndexOf(dustSO.dustTypeId) <= 4)
                ShopItems[DustShopItemId.AVA] = new UpgradeItem(DustShopItemId.AVA)
                {
                    Title = "Autonomous Vacuuming Assistant",
                    FixedDescription = "AVAs will help clean your floors",
                    Sprites = shopManager.dustShopItemSprites.Find(tuple => tuple.id == DustShopItemId.AVA)?.sprites,
                    CurrencyId = dustSO.dustTypeId,
                    BasePrice = 50,
                    PriceGrowthFactor = 10,
                    MaxLevel = 3,
                };
        }

        /// <summary>
        /// Sets the level of every item in this shop back to 0, including the unlock and prestige
        /// items; the items themselves stay in ShopItems.
        /// </summary>
        public void OnPrestige()
        {
            // The dictionary key is discarded, since only the item is needed.
            foreach ((Enum _, ShopItem value) in ShopItems)
                value.Level = 0;
        }
    }
}
