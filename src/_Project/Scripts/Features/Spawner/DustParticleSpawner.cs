/*
 * Feeds dust particles to a shader-based dust system through a shared queue of dust type ids.
 * After the first game-stat computation, one coroutine per dust type enqueues its particle amount
 * at its own rate. A single batch coroutine polls the dust count on the map every half second and
 * drains the queue in multiples of 16 while below the rounded ground limit. It hands the grouped
 * counts to the shader manager. Its canSpawn flag also gates the producers, and location changes
 * or prestige empty both the queue and the shader dust.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Statistics;
using UnityEngine;

namespace _Project.Scripts.Features.Spawner
{
    public class DustParticleSpawner : MonoBehaviour, IPrestigeable
    {
        private const float SpawnFrequency = 0.5f;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        [Header("Dust Particle Options")] public DustShaderManager dustShaderManager;

        public DustManager dustManager;
        public GameStats gameStats;
        private LocationManager locationManager;
        /// <summary>
        /// Extra wait in seconds when the map is already at its particle limit.
        /// </summary>
        private const int DustOnMapCooldown = 2;


        public int DustOnMap { get; private set; }
        /// <summary>
        /// Set each frame in Update when more than 16 ids are queued.
        /// </summary>
        private bool batchReady;
        /// <summary>
        /// Written only by SpawnBatch after a count arrives, so producers enqueue nothing before
        /// the first measurement.
        /// </summary>
        private bool canSpawn;
        private readonly Queue<DustTypeId> spawnQueue = new Queue<DustTypeId>();

        private List<DustTypeId> currentDustTypeIds;
        /// <summary>
        /// Marks that the first batch of a fresh save is pending; that one batch passes 10 instead
        /// of -1 to SpawnDust.
        /// </summary>
        private bool newGame;

        private void Start()
        {
            locationManager = FindObjectOfType<LocationManager>();
            locationManager.OnLocationChangedEvent += OnLocationChangedEvent;
        }

        private void Awake()
        {
            GameStats.OnGameStatComputeEvent += OnGameStatComputeEvent;
        }

        private void OnDisable()
        {
            GameStats.OnGameStatComputeEvent -= OnGameStatComputeEvent;
            locationManager.OnLocationChangedEvent -= OnLocationChangedEvent;
        }

        private void OnLocationChangedEvent(LocationId from, LocationId to)
        {
            // A change to the same location is ignored.
            if (from == to)
                return;
            ClearParticles();
        }

        private void OnGameStatComputeEvent()
        {
            // A save with no common dust particles or lumps collected counts as a new game and
            // gets 500 common dust queued up front.
            if (globalStatisticsManager.DustStatistics.TryGetValue(DustTypeId.CommonDust, out var commonDustStat))
            {
                if (commonDustStat.ParticlesCollected <= 0 && commonDustStat.DustLumpsCollected <= 0)
                {
                    //new game
                    newGame = true;
                    for (int i = 0; i < 500; i++)
                    {
                        spawnQueue.Enqueue(DustTypeId.CommonDust);
                    }
                }
            }

            foreach (DustSO dustType in dustManager.DustTypesInGame)
            {
                StartCoroutine(DustSpawn(dustType));
            }

            StartCoroutine(nameof(SpawnBatch));
            // Unsubscribing here makes the coroutines start only once, even if stats are computed
            // again.
            GameStats.OnGameStatComputeEvent -= OnGameStatComputeEvent;
        }

        private void Update()
        {
            
            // Strictly more than 16 is needed, so exactly 16 queued ids do not yet form a batch.
            batchReady = (spawnQueue.Count > 16);
        }

        private IEnumerator DustSpawn(DustSO dustType)
        {
            // ParticleSpawnRate is used directly as the wait in seconds between enqueues.
            float GetNewSpawnRate() => gameStats.ComputedDustStats[dustType.dustTypeId].ParticleSpawnRate;

            bool IsUnlocked() => dustType.unlocked;

            bool CanSpawn()
            {
                if (!canSpawn)
                {
                    return false;
                }

                if (!IsUnlocked())
                {
                    return false;
                }

                // Fetched lazily on first use and replaced in ClearParticles.
                currentDustTypeIds ??= locationManager.ActiveLocationDustTypeIds;

                return currentDustTypeIds.Contains(dustType.dustTypeId);
            }

            void EnqueueDust()
            {
                for (int i = 0; i < gameStats.ComputedDustStats[dustType.dustTypeId].ParticleSpawnAmount; i++)
                {
                    spawnQueue.Enqueue(dustType.dustTypeId);
                }
            }

            var spawnRate = GetNewSpawnRate();
            var waitForSeconds = new WaitForSeconds(spawnRate);
            while (true)
            {
                // The wait object is rebuilt only when the rate has really changed, which avoids
                // an allocation on every loop.
                if (Math.Abs(spawnRate - GetNewSpawnRate()) > 0.0001f)
                {
                    spawnRate = GetNewSpawnRate();
                    waitForSeconds = new WaitForSeconds(spawnRate);
                }

                if (CanSpawn())
                {
                    EnqueueDust();
                }

                yield return waitForSeconds;
            }
        }

        private IEnumerator SpawnBatch()
        {
            var waitForSeconds = new WaitForSeconds(SpawnFrequency);
            var cooldown = new WaitForSeconds(DustOnMapCooldown);
            while (true)
            {
                // The count comes from an asynchronous task, polled each frame until it completes.
                var dustOnMapTask = dustShaderManager.GetDustOnMap();
                yield return new WaitUntil(() => dustOnMapTask.IsCompleted);

                DustOnMap = dustOnMapTask.Result;

                // The limit is rounded up to a multiple of 16, e.g. 100 becomes 112 while 96
                // stays.
                canSpawn = DustOnMap < RoundToMultipleOfNumThreads(gameStats.MaxParticlesOnGround);
                if (!canSpawn)
                {
                    yield return cooldown;
                }

                if (canSpawn && batchReady)
                {
                    // Takes the largest multiple of 16 the queue holds, capped at 65535; e.g. 50
                    // queued gives 48, leaving 2 for a later batch.
                    var numToSpawn = Math.Min(spawnQueue.Count - (spawnQueue.Count % 16), 65535);
                    // Groups the dequeued ids into one count per dust type, so SpawnDust gets one
                    // entry per type.
                    var dustBatch = new Dictionary<DustTypeId, int>();
                    for (var i = 0; i < numToSpawn; i++)
                    {
                        var dustTypeId = spawnQueue.Dequeue();
                        if (dustBatch.TryGetValue(dustTypeId, out var count))
                        {
                            dustBatch[dustTypeId] = count + 1;
                        }
                        else
                        {
                            dustBatch.Add(dustTypeId, 1);
                        }
                    }

                    var dustSpawnData = dustBatch.Select(kvp =>
                        new DustSpawnData(dustManager.GetDustSOById(kvp.Key), kvp.Value)).ToList();
                    if (newGame)
                    {
                        newGame = false;
                        dustShaderManager.SpawnDust(dustSpawnData, 10);
                    }
                    else
                    {
                        dustShaderManager.SpawnDust(dustSpawnData, -1);
                    }
                }

                yield return waitForSeconds;
            }
        }

        private static int RoundToMultipleOfNumThreads(int value)
        {
            var remainder = value % 16;
            return remainder == 0 ? value : value + (16 - remainder);
        }


        public void OnPrestige()
        {
            ClearParticles();
        }

        private void ClearParticles()
        {
            spawnQueue.Clear();
            dustShaderManager.ClearDust();
            // Refreshes the location's dust types so producers for types absent there stop
            // enqueueing.
            currentDustTypeIds = locationManager.ActiveLocationDustTypeIds;
        }
    }

    /// <summary>
    /// Pairs a dust asset with how many of it to spawn in one batch.
    /// </summary>
    public struct DustSpawnData
    {
        public readonly DustSO dustSO;
        public readonly int spawnAmount;

        public DustSpawnData(DustSO dustSO, int spawnAmount)
        {
            this.dustSO = dustSO;
            this.spawnAmount = spawnAmount;
        }
    }
}
