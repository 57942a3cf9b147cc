/*
 * Raises lump sell worth for dust types through managers with the MoneyMultiplier primary effect
 * or the AllMoneyMultiplier secondary effect. UpdateEffect sums primary rates per location and
 * secondary rates globally. It then turns them into one multiplier per dust type across the
 * unlocked locations and multiplies the GameStats computed dust stats in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.Features.Managers.EffectManagers
{
    public class MoneyMultiplierEffectManager : AbstractEffectManager
    {
        [SerializeField] private ManagersManager managersManager;
        [SerializeField] private LocationManager locationManager;
        [SerializeField] private GameStats gameStats;

        public override void UpdateEffect()
        {
            // First, filter to only managers that can have their effects applied
            var moneyMultiplierManagers = managersManager.AssignedManagers()
                .Where(m => m.PrimaryEffect == ManagerPrimaryEffectType.MoneyMultiplier
                            || m.SecondaryEffect == ManagerSecondaryEffectType.AllMoneyMultiplier)
                .ToList();
            
            // Compute primary effects --> Dictionary<LocationId, float>
            // AllMoneyMultiplier + MoneyMultiplier 
            var primaryEffectMultiplier = new Dictionary<LocationId, float>();
            var secondaryEffectMultiplier = 0f;
            foreach (var model in moneyMultiplierManagers)
            {
                var stars = model.Manager.Stars;

                // Rates of several managers at one location add up; a missing key starts at 0.
                primaryEffectMultiplier.TryGetValue(model.LocationId, out var incomingPrimaryEffectMultiplier);
                primaryEffectMultiplier[model.LocationId] =
                    (model.PrimaryEffect == ManagerPrimaryEffectType.MoneyMultiplier
                    ? ManagerEffectRateLookup.GetPrimaryEffectRate(model.PrimaryEffect, stars)
                    : 0f) + incomingPrimaryEffectMultiplier;

                secondaryEffectMultiplier += model.SecondaryEffect == ManagerSecondaryEffectType.AllMoneyMultiplier
                    ? ManagerEffectRateLookup.GetSecondaryEffectRate(model.SecondaryEffect, stars)
                    : 0f;
            }

            // Get all dust ids per location, and keep the highest multiplier per dust type
            var dustMultipliers = new Dictionary<DustTypeId, float>();
            // Only unlocked locations count, so dust types found at no unlocked location keep
            // their sell worth.
            foreach (var location in locationManager.GetUnlockedLocations())
            {
                var multiplierForLocation =
                    primaryEffectMultiplier.GetValueOrDefault(location, 0) +
                    secondaryEffectMultiplier;
                
                foreach (var dustTypeId in locationManager.LocationDustTypeIds(location))
                {
                    dustMultipliers.TryGetValue(dustTypeId, out var currentMultiplier);
                    // A dust type at several locations takes the largest location multiplier, not
                    // the sum: location A at 0.2 primary plus 0.1 global gives 0.3, location B
                    // gives 0.1, so shared dust gets 0.3.
                    dustMultipliers[dustTypeId] = Math.Max(multiplierForLocation, currentMultiplier);
                }
            }

            // Multiplies in place, so the result builds on whatever LumpSellWorth holds when this
            // runs; a multiplier of 0 leaves it unchanged, while 0.3 gives ×1.3.
            foreach (var (dustTypeId, dustMultiplier) in dustMultipliers)
                gameStats.ComputedDustStats[dustTypeId].LumpSellWorth *= (1 + dustMultiplier);
        }
    }
}
