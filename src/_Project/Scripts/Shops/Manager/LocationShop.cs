/*
 * Sells locations as a chain of one-level items paid in compressed dust tokens, where each unlocks
 * only when the previous location is at max level. The shop itself shows once the prestige
 * Locations upgrade is maxed. Each purchase except Home runs an action that records the location
 * in the location manager. If the prestige Managers upgrade is maxed, that action also grants one
 * free School manager and posts a notification.
 */
using System;
using System.Collections.Generic;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Locations;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.SpriteUtil;

namespace _Project.Scripts.Shops.Manager
{
    internal class LocationShop : Shop
    {
        private readonly ShopManager shopManager;
        /// <summary>
        /// Resolved before ShopItems is built, because LocationItem copies it into each item.
        /// </summary>
        private readonly SpriteWrapper[] currencyIcon;

        public LocationShop(ShopManager shopManager, LocationManager locationManager, ManagersManager managersManager) : base(Id.ShopId.LocationShop)
        {
            this.shopManager = shopManager;
            Unlocked = () => shopManager.GetUpgradeItem(PrestigeShopItemId.Locations).IsMaxLevel;

            currencyIcon = this.shopManager.currencyIcons.Find(tuple => tuple.id == CurrencyId.CompressedDustTokens)?.sprites;

            // Prices rise tenfold per step, from 10 to 1,000,000. The Unlocked lambdas call
            // GetUpgradeItem only when evaluated, after this dictionary is assigned. Home costs 0
            // and gets Level 1 at creation, so it starts maxed and Neighbour is unlockable from
            // the start.
            ShopItems = new Dictionary<Enum, ShopItem>
            {
                // This has unlocked for consistency but is always unlocked
                { LocationId.Home, LocationItem(LocationId.Home, "Home", "No place like home.", 0, () => true, null, item => item.Level = 1) },
                { LocationId.Neighbour, LocationItem(LocationId.Neighbour, "Neighbour's House", "Their floor isn't as nice as yours; however, they have a lot of sand that needs vacuuming.", 10, () => GetUpgradeItem(LocationId.Home).IsMaxLevel, OnUnlockedLocation(LocationId.Neighbour)) },
                { LocationId.Lawn, LocationItem(LocationId.Lawn, "Lawn", "A nice, green lawn. It's a shame it's so dirty.", 100, () => GetUpgradeItem(LocationId.Neighbour).IsMaxLevel, OnUnlockedLocation(LocationId.Lawn)) },
                { LocationId.Road, LocationItem(LocationId.Road, "Road", "Roads get dirty too, you know.", 1000, () => GetUpgradeItem(LocationId.Lawn).IsMaxLevel, OnUnlockedLocation(LocationId.Road)) },
                { LocationId.Sawmill, LocationItem(LocationId.Sawmill, "Sawmill", "An endless supply of sawdust!", 10000, () => GetUpgradeItem(LocationId.Road).IsMaxLevel, OnUnlockedLocation(LocationId.Sawmill)) },
                { LocationId.Mine, LocationItem(LocationId.Mine, "Mine", "Mines are filthy. It's a good thing you have a vacuum!", 100000, () => GetUpgradeItem(LocationId.Sawmill).IsMaxLevel, OnUnlockedLocation(LocationId.Mine)) },
                { LocationId.Spaceport, LocationItem(LocationId.Spaceport, "Spaceport", "Space is full of dust. Who knew?", 1000000, () => GetUpgradeItem(LocationId.Mine).IsMaxLevel, OnUnlockedLocation(LocationId.Spaceport)) },
            };
            // Ends the constructor; the local function below is only called from the entries
            // above.
            return;

            Action OnUnlockedLocation(LocationId locationId) => () =>
            {
                // While the location is already in HasBeenUnlockedLocations, the action returns
                // here, so repeat purchases grant no further manager.
                if (locationManager.HasBeenUnlockedLocations.Contains(locationId)) return;
                locationManager.HasBeenUnlockedLocations.Add(locationId);

                // The location stays recorded even when Managers is not maxed, so later calls stop
                // at the guard above and never grant a manager for it.
                if (!shopManager.GetUpgradeItem(PrestigeShopItemId.Managers).IsMaxLevel)
                    return;

                managersManager.AddFreeManagers(ManagerType.School, 1);

                NotificationManager.PublishNotification($"You found a new manager at the new location! Claim them in the manager tab!", time: 3f);
            };
        }

        /// <summary>
        /// Builds a one-level location item. The description must be a string (fixed text) or a
        /// Func&lt;string&gt; (dynamic text); anything else throws.
        /// </summary>
        private UpgradeItem LocationItem(LocationId locationId, string title, object description, double basePrice, Func<bool> unlocked = null, Action onPurchase = null, Action<UpgradeItem> additionalModifications = null)
        {
            if (description is not string && description is not Func<string>)
                throw new ArgumentException(nameof(description));

            if (description is string && description == null)
                throw new ArgumentNullException(nameof(description));
            if (description is Func<string> && description == null)
                throw new ArgumentNullException(nameof(description));

            // The two as-casts fill exactly one of FixedDescription and DynamicDescription.
            // Without an unlocked check the item never unlocks, and without onPurchase buying it
            // runs no extra action.
            var item = new UpgradeItem(locationId)
            {
                Title = title,
                FixedDescription = description as string,
                DynamicDescription = description as Func<string>,
                BasePrice = basePrice,
                Level = 0,
                MaxLevel = 1,
                CurrencyId = CurrencyId.CompressedDustTokens,
                CurrencyIcon = currencyIcon,
                Sprites = shopManager.locationsShopSprites.Find(tuple => tuple.id == locationId)?.sprites,
                Unlocked = unlocked ?? (() => false), // Temporary fallback if I haven't explicitly set every case.
                PurchaseAction = onPurchase ?? (() => {}),
            };

            // Applied last so it can override the defaults, as Home does with its level.
            additionalModifications?.Invoke(item);
            return item;
        }
    }
}
