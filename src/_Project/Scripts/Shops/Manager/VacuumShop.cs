/*
 * Builds the vacuum shop as a fixed chain of ten single-level upgrades priced in money. Each
 * vacuum unlocks once the one before it is at max level and its own required dust is unlocked.
 * Unlock and overlay checks are lambdas that query VacuumManager and DustManager each time they
 * run, so they follow dust unlocks made after construction. The beginner vacuum starts owned. On
 * prestige, unless the premium KeepVacuums upgrade is maxed, every level is reset and the beginner
 * vacuum is equipped again.
 */
using System;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.UIScripts.SpriteUtil;
using UnityEngine;
using _Project.Scripts.Dust;

namespace _Project.Scripts.Shops.Manager
{
    /// <summary>
    /// Implements IPrestigeable so the prestige flow can call OnPrestige; the managers are kept for
    /// the deferred checks below.
    /// </summary>
    internal class VacuumShop : Shop, IPrestigeable
    {
        /// <summary>
        /// Used only in OnPrestige, to read the premium KeepVacuums upgrade and to fetch this
        /// shop's item table by id.
        /// </summary>
        private readonly ShopManager shopManager;
        /// <summary>
        /// Maps each VacuumId to its data, whose requiredDustIdToBuy links a vacuum to the dust
        /// that gates it.
        /// </summary>
        private readonly VacuumManager vacuumManger;
        /// <summary>
        /// Resolves dust ids to dust assets whose unlocked flag and sprites drive both the unlock
        /// check and the overlay.
        /// </summary>
        private readonly DustManager dustManager;

        public VacuumShop(ShopManager shopManager,
            VacuumManager vacuumManger,
            DustManager dustManager) :
            base(Id.ShopId.VacuumShop)
        {
            this.shopManager = shopManager;
            this.vacuumManger = vacuumManger;
            this.dustManager = dustManager;

            // Finds the money entry among the shop manager's currency icons once. If no entry
            // matches, the null-conditional leaves moneySprites null, and every item shares that
            // null icon.
            SpriteWrapper[] moneySprites = shopManager.currencyIcons
                .Find(tuple => tuple.id == CurrencyId.Money)?.sprites;

            // The ten items form one linear chain in which each Unlocked lambda names its
            // predecessor; for example, AdvancedStick needs BasicStick maxed. Every item has
            // MaxLevel 1, so a single purchase completes it. The beginner vacuum has price 0,
            // starts at level 1, is always unlocked and has no dust overlay, so it is owned from
            // the start. BasePrice rises from 10 to 100000000000; the last two literals exceed int
            // range, so BasePrice cannot be an int.
            ShopItems = new()
            {
                {
                    VacuumId.BeginnerVacuum, new UpgradeItem(VacuumId.BeginnerVacuum)
                    {
                        Title = "Beginner Vacuum",
                        FixedDescription = "All vacuum adventures begin here!",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 0,
                        Level = 1,
                        MaxLevel = 1,
                        Unlocked = () => true
                    }
                },
                {
                    VacuumId.BasicStick, new UpgradeItem(VacuumId.BasicStick)
                    {
                        Title = "Basic Vacuum",
                        FixedDescription = "Ready for more power?",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 10,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.BeginnerVacuum, VacuumId.BasicStick),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.BasicStick)
                    }
                },
                {
                    VacuumId.AdvancedStick, new UpgradeItem(VacuumId.AdvancedStick)
                    {
                        Title = "Turbo Stick",
                        FixedDescription = "A stick vacuum with a turbo engine...",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 100,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.BasicStick, VacuumId.AdvancedStick),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.AdvancedStick)
                    }
                },
                {
                    VacuumId.BasicUpright, new UpgradeItem(VacuumId.BasicUpright)
                    {
                        Title = "Dust Assassin",
                        FixedDescription = "Dust is no match for this vacuum!",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 10000,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.AdvancedStick, VacuumId.BasicUpright),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.BasicUpright)
                    }
                },
                {
                    VacuumId.AdvancedUpright, new UpgradeItem(VacuumId.AdvancedUpright)
                    {
                        Title = "Dust Eliminator",
                        FixedDescription = "What is dust?",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 1000000,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.BasicUpright, VacuumId.AdvancedUpright),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.AdvancedUpright)
                    }
                },
                {
                    VacuumId.BasicBackpack, new UpgradeItem(VacuumId.BasicBackpack)
                    {
                        Title = "The Eradicator",
                        FixedDescription = "Try not to get dust in your eyes",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 10000000,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.AdvancedUpright, VacuumId.BasicBackpack),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.BasicBackpack)
                    }
                },
                {
                    VacuumId.AdvancedBackpack, new UpgradeItem(VacuumId.AdvancedBackpack)
                    {
                        Title = "Gravity Backpack",
                        FixedDescription = "Stay out of the gravity zone!",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 100000000,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.BasicBackpack, VacuumId.AdvancedBackpack),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.AdvancedBackpack)
                    }
                },
                {
                    VacuumId.MegaAVA, new UpgradeItem(VacuumId.MegaAVA)
                    {
                        Title = "Mega AVA",
                        FixedDescription = "I always wanted to ride an AVA!",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 1000000000,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.AdvancedBackpack, VacuumId.MegaAVA),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.MegaAVA)
                    }
                },
                {
                    VacuumId.BasicPushableSweeper, new UpgradeItem(VacuumId.BasicPushableSweeper)
                    {
                        Title = "Super Sweeper",
                        FixedDescription = "Sweeping is the new vacuuming",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 10000000000,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.MegaAVA, VacuumId.BasicPushableSweeper),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.BasicPushableSweeper)
                    }
                },
                {
                    VacuumId.AdvancedPushableSweeper, new UpgradeItem(VacuumId.AdvancedPushableSweeper)
                    {
                        Title = "Ultra Sweeper",
                        FixedDescription = "Triple the sweeping, triple the fun!",
                        Sprites = null,
                        CurrencyIcon = moneySprites,
                        CurrencyId = CurrencyId.Money,
                        BasePrice = 100000000000,
                        Level = 0,
                        MaxLevel = 1,
                        Unlocked = () => IsUnlocked(VacuumId.BasicPushableSweeper, VacuumId.AdvancedPushableSweeper),
                        RequiredOverlaySpriteStack = GetRequiredOverlaySpriteStack(VacuumId.AdvancedPushableSweeper)
                    }
                }
            };
        }

        /// <summary>
        /// Returns a deferred query rather than a fixed value, so the overlay follows the dust's
        /// current unlock state whenever it is read.
        /// </summary>
        private Func<SpriteWrapper[]> GetRequiredOverlaySpriteStack(VacuumId vacuumId)
        {
            return () =>
            {
                // On every invocation, resolves the vacuum id to its required dust id and then to
                // the dust asset.
                var requiredDust = dustManager.GetDustSOById(vacuumManger.GetVacuumById(vacuumId).requiredDustIdToBuy);
                // While that dust is locked, its sprites are returned as the overlay stack; once
                // it is unlocked, null means no overlay.
                if (!requiredDust.unlocked)
                {
                    return requiredDust.sprites;
                }

                return null;
            };
        }

        /// <summary>
        /// An item is purchasable only when both conditions hold: the previous vacuum in the chain
        /// is at max level and this vacuum's required dust is unlocked. For BasicUpright, that
        /// means AdvancedStick is owned and BasicUpright's dust is unlocked; if either is missing,
        /// it stays locked.
        /// </summary>
        private bool IsUnlocked(VacuumId previousVacuumId, VacuumId vacuumId)
        {
            // The dust lookup runs before the level check, so it happens on every call, even while
            // the predecessor is not yet owned.
            var isRequiredDustUnlocked = dustManager
                .GetDustSOById(vacuumManger.GetVacuumById(vacuumId).requiredDustIdToBuy).unlocked;
        
            return GetUpgradeItem(previousVacuumId).IsMaxLevel && isRequiredDustUnlocked;
        }

        public void OnPrestige()
        {
            // When the premium KeepVacuums upgrade is maxed, prestige leaves every vacuum level
            // and the equipped vacuum untouched.
            if (shopManager.GetShopItem<UpgradeItem>(PremiumShopItemId.KeepVacuums).IsMaxLevel)
            {
                return;
            }

            // Iterates the vacuum shop as registered in shopManager, deconstructing each key/value
            // pair into its enum id and item.
            foreach ((Enum id, ShopItem shopItem) in shopManager.GetShop(Id.ShopId.VacuumShop).ShopItems)
            {
                // Restores the starting levels: 1 for the beginner vacuum so it stays owned, 0 for
                // every other vacuum. Since each Unlocked lambda reads its predecessor's
                // IsMaxLevel, the chain is evaluated again from the start.
                shopItem.Level = id is VacuumId.BeginnerVacuum ? 1 : 0;
            }

            // Equips the beginner vacuum, the only one left at level 1 after the reset.
            vacuumManger.EquipVacuum(VacuumId.BeginnerVacuum);
        }
    }
}
