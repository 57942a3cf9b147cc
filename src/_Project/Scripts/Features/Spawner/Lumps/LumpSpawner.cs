/*
 * Spawns dust lumps on the map, starting one spawner loop per dust type in the game after the
 * first game-stat computation. A type spawns at its lump spawn rate only if it is unlocked, has
 * lump spawning enabled and belongs to the active location. All types share a single cap on lumps
 * on the ground. Spawned lumps get a random size and rotation, their dust asset and a separate
 * holder for floating text. The class also keeps static copies of the equipped vacuum and a
 * maximum speed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Logic;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Vacuums;
using UnityEngine;

namespace _Project.Scripts.Features.Spawner.Lumps
{
    public class LumpSpawner : AbstractSpawner
    {
        private Transform textHolder;
        private List<Persistence.Id.DustTypeId> currentDustTypeIds;
        [SerializeField] private DustManager dustManager;
        [SerializeField] private GameStats gameStats;

        [SerializeField] private VacuumManager vacuumManager;
        /// <summary>
        /// All dust types together count against MaxLumpsOnGround, not each type separately.
        /// </summary>
        protected override bool SharedMapCapacity => true;

        public static float MaxSpeed { get; set; }
        public static VacuumSO EquippedVacuum { get; private set; }

        /// <summary>
        /// Counts every spawned lump of all types.
        /// </summary>
        public int CurrentLumpsOnGround => SpawnableHolder.childCount;

        protected override void Awake()
        {
            base.Awake();
            // Floating texts live under their own holder, so capacity checks do not count them and
            // a location change does not clear them.
            textHolder = new GameObject("LumpTextHolder").transform;
            textHolder.SetParent(transform);

            // Subscribed in Awake so that the first stat computation starts the loops.
            GameStats.OnGameStatComputeEvent += OnGameStatComputeEvent;
        }

        protected override void Start()
        {
            base.Start();
            EquippedVacuum = vacuumManager.GetEquippedVacuum();
            vacuumManager.OnVacuumEquipped += OnVacuumEquipped;
            // Subscribed after base.Start, so the base clears lumps before this handler refreshes
            // the location's dust types.
            locationManager.OnLocationChangedEvent += OnLocationChangedEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            locationManager.OnLocationChangedEvent -= OnLocationChangedEvent;
            GameStats.OnGameStatComputeEvent -= OnGameStatComputeEvent;
            vacuumManager.OnVacuumEquipped -= OnVacuumEquipped;
        }

        private void OnVacuumEquipped(VacuumSO vacuum)
        {
            EquippedVacuum = vacuum;
        }

        private void OnGameStatComputeEvent()
        {
            foreach (DustSO dustType in dustManager.DustTypesInGame)
            {
                StartSpawner(dustType.dustTypeId);
            }

            // Unsubscribing keeps later stat computations from starting the loops again.
            GameStats.OnGameStatComputeEvent -= OnGameStatComputeEvent;
        }

        private void OnLocationChangedEvent(Persistence.Id.LocationId from, Persistence.Id.LocationId to)
        {
            currentDustTypeIds = locationManager.ActiveLocationDustTypeIds;
        }

        /// <summary>
        /// The same cap applies to every key; the base compares it with the total lump count
        /// because capacity is shared.
        /// </summary>
        protected override int MapCapacity(Enum key)
        {
            return gameStats.MaxLumpsOnGround;
        }

        protected override bool CanSpawn(Enum key)
        {
            var dustType = dustManager.GetDustSOById((Persistence.Id.DustTypeId)key);
            bool DustUnlocked() => dustType.unlocked;
            bool LumpSpawningUnlocked() => gameStats.ComputedDustStats[dustType.dustTypeId].LumpSpawning;

            bool CorrectLocation()
            {
                // Fetched lazily, then replaced on every location change.
                currentDustTypeIds ??= locationManager.ActiveLocationDustTypeIds;
                return currentDustTypeIds.Contains(dustType.dustTypeId);
            }

            return DustUnlocked() && LumpSpawningUnlocked() && CorrectLocation();
        }

        protected override float GetSpawnIntervalSeconds(Enum key)
        {
            var dustType = dustManager.GetDustSOById((Persistence.Id.DustTypeId)key);
            return gameStats.ComputedDustStats[dustType.dustTypeId].LumpSpawnRate;
        }

        protected override void OnSpawn(GameObject spawnable, Enum key)
        {
            var t = spawnable.transform;
            // Uniform scale between 0.2 and 0.3; the integer Range overload below gives a
            // whole-degree rotation from 0 to 359.
            t.localScale = Vector3.one * UnityEngine.Random.Range(0.2f, 0.3f);

            t.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));

            spawnable.GetComponent<DustLumpComponent>().SetTextParent(textHolder);
            spawnable.GetComponent<DustLumpComponent>().SetDustType(dustManager.GetDustSOById((Persistence.Id.DustTypeId)key));
        }
    }
}
