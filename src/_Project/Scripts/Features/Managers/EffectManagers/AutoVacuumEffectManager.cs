/*
 * Automatically adds stored dust once per game second for managers with the AutoVacuum primary
 * effect or the AllAutoVacuum secondary effect. UpdateEffect runs the static ComputeEffects over
 * the assigned managers and caches a rate for each location plus one global rate. The OnSecond
 * handler, subscribed in Awake, applies those cached rates to every unlocked location. The
 * prestige callbacks pause this accrual between pre-prestige and prestige.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.OfflineRewards;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Locations;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using UnityEngine;

namespace _Project.Scripts.Features.Managers.EffectManagers
{
    public class AutoVacuumEffectManager : AbstractEffectManager, IPrestigeable
    {
        [SerializeField] private ManagersManager managersManager;
        [SerializeField] private LocationManager locationManager;
        [SerializeField] private DustTimeCalculator dustTimeCalculator;
        [SerializeField] private DustManager dustManager;
        
        /// <summary>
        /// Holds the rate for each location from AutoVacuum primary effects; UpdateEffect replaces
        /// it wholesale, so it stays empty until that runs.
        /// </summary>
        private Dictionary<LocationId, float> primaryEffectMultiplier = new ();
        private float secondaryEffectMultiplier;
        /// <summary>
        /// Set by OnPrePrestige and cleared by OnPrestige; OnSecond adds nothing in between.
        /// </summary>
        private bool isPrePrestiging;

        private void Awake()
        {
            GameTimeTracker.OnSecond += OnSecond;
        }

        private void OnDestroy()
        {
            GameTimeTracker.OnSecond -= OnSecond;
        }

        public override void UpdateEffect()
        {
            ComputeEffects(managersManager, out var computedPrimary, out var computedSecondary);
            primaryEffectMultiplier = computedPrimary;
            secondaryEffectMultiplier = computedSecondary;
        }

        private void OnSecond()
        {
            // Skips the loop when no location has an entry and the global rate is zero; an entry
            // of zero still lets the loop run.
            if (primaryEffectMultiplier.Count == 0 && secondaryEffectMultiplier == 0) return;
            if (isPrePrestiging) return;
            
            foreach (var location in locationManager.GetUnlockedLocations())
            {
                // Example: 0.2 for this location plus 0.1 global gives 0.3; a location without an
                // entry uses only the global rate.
                var locationMultiplier = primaryEffectMultiplier.GetValueOrDefault(location, 0) +
                                              secondaryEffectMultiplier;
                
                foreach (var dustTypeId in locationManager.LocationDustTypeIds(location))
                {
                    var dustSO = dustManager.GetDustSOById(dustTypeId);
                    if (!dustSO.unlocked) continue;
                    
                    // Particle and lump rates share the multiplier; a dust type listed at several
                    // unlocked locations gains once per location.
                    var particlesPerSecond = dustTimeCalculator.GetParticlesPerSecond(dustTypeId) * locationMultiplier; 
                    var lumpsAsParticlesPerSecond = dustTimeCalculator.GetLumpsAsParticlesPerSecond(dustTypeId) * locationMultiplier;
                    
                    dustSO.StoredParticles += particlesPerSecond + lumpsAsParticlesPerSecond;
                }
            }
        }
        
        /// <summary>
        /// The optional multiplier scales both outputs at the end; the default of 1 leaves them
        /// unchanged.
        /// </summary>
        public static void ComputeEffects(ManagersManager managersManager,
            out Dictionary<LocationId, float> primaryEffectMultiplier,
            out float secondaryEffectMultiplier,
            float multiplier = 1f)
        {
            // Handle AutomaticVacuum vs AllAutomaticVacuum
            var autoVacuumManagers = managersManager.AssignedManagers()
                .Where(m => m.PrimaryEffect == ManagerPrimaryEffectType.AutoVacuum ||
                            m.SecondaryEffect == ManagerSecondaryEffectType.AllAutoVacuum)
                .ToList();

            primaryEffectMultiplier = new Dictionary<LocationId, float>();
            secondaryEffectMultiplier = 0f;

            foreach (var model in autoVacuumManagers)
            {
                var stars = model.Manager.Stars;

                // A missing key starts at 0, so managers at one location add up, e.g. 0.1 + 0.2 =
                // 0.3; a manager picked only for AllAutoVacuum still adds its location's key with
                // 0.
                primaryEffectMultiplier.TryGetValue(model.LocationId, out var incomingPrimaryEffectMultiplier);
                primaryEffectMultiplier[model.LocationId] =
                    (model.PrimaryEffect == ManagerPrimaryEffectType.AutoVacuum
                        ? ManagerEffectRateLookup.GetPrimaryEffectRate(model.PrimaryEffect, stars)
                        : 0f) + incomingPrimaryEffectMultiplier;

                secondaryEffectMultiplier += model.SecondaryEffect == ManagerSecondaryEffectType.AllAutoVacuum
                    ? ManagerEffectRateLookup.GetSecondaryEffectRate(model.SecondaryEffect, stars)
                    : 0f;
            }
            
            primaryEffectMultiplier =  primaryEffectMultiplier.ToDictionary(kvp => kvp.Key, kvp => kvp.Value * multiplier);
            secondaryEffectMultiplier *= multiplier;
        }

        public void OnPrestige()
        {
            isPrePrestiging = false;
        }

        public void OnPrePrestige()
        {
            isPrePrestiging = true;
        }
    }
}
