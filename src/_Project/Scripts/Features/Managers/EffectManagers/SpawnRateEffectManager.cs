/*
 * Reduces particle and lump spawn rates for the active location's dust types. It does this through
 * managers with the SpawnRate primary effect at that location or the AllSpawnRate secondary effect
 * anywhere. Because the result depends on the active location, a location change asks GameStats to
 * update again.
 */
using System;
using System.Linq;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using UnityEngine;

namespace _Project.Scripts.Features.Managers.EffectManagers
{
    public class SpawnRateEffectManager : AbstractEffectManager
    {
        [SerializeField] private ManagersManager managersManager;
        [SerializeField] private LocationManager locationManager;
        [SerializeField] private GameStats gameStats;

        private void Awake()
        {
            locationManager.OnLocationChangedEvent += OnLocationChangedEvent;
        }

        private void OnDestroy()
        {
            locationManager.OnLocationChangedEvent -= OnLocationChangedEvent;
        }
        
        private void OnLocationChangedEvent(Persistence.Id.LocationId from, Persistence.Id.LocationId to)
        {
            gameStats.UpdateGameStats();
        }

        public override void UpdateEffect()
        {
            // Compute the sum for the cumulative spawn rate debuff
            var sum = managersManager.AssignedManagers().Where(model =>
                    (model.PrimaryEffect == ManagerPrimaryEffectType.SpawnRate && model.LocationId.Equals(locationManager.ActiveLocation)) ||
                    model.SecondaryEffect == ManagerSecondaryEffectType.AllSpawnRate)
                .Select(model =>
                {
                    var primaryEffectRate = model.PrimaryEffect == ManagerPrimaryEffectType.SpawnRate
                        ? ManagerEffectRateLookup.GetPrimaryEffectRate(model.PrimaryEffect, model.Manager.Stars)
                        : 0f;
                    
                    var secondaryEffectRate = model.SecondaryEffect == ManagerSecondaryEffectType.AllSpawnRate
                        ? ManagerEffectRateLookup.GetSecondaryEffectRate(model.SecondaryEffect, model.Manager.Stars)
                        : 0f;
                    
                    return primaryEffectRate + secondaryEffectRate;
                })
                .Sum();

            // Default max rate is 50% for debuffing
            var finalCumulativeRate = Math.Min(0.5f, sum);

            var locationManagerActiveLocationDustTypeIds = locationManager.ActiveLocationDustTypeIds;
            // Only entries for the active location's dust types change; other dust types keep
            // their computed rates.
            foreach (var (dustTypeId, dustStats) in gameStats.ComputedDustStats.Where(pair => locationManagerActiveLocationDustTypeIds.Contains(pair.Key))) //Modifying references from for each is possible.
            {
                // Multiplied in place, so the reduction applies to whatever rate GameStats holds
                // when this runs.
                dustStats.ParticleSpawnRate *= (1 - finalCumulativeRate);
                dustStats.LumpSpawnRate *= (1 - finalCumulativeRate);
            }
        }
    }
}
