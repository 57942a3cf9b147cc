/*
 * Runs timed spawning of prefab instances under a holder object, with one coroutine per key passed
 * to StartSpawner and one countdown in seconds per key. A subclass supplies the interval,
 * capacity, spawn permission and post-spawn setup. The base loop counts the timer down in
 * one-second steps. When the timer reaches zero, it picks a key (possibly a weighted random
 * alternative), spawns if allowed and restarts the timer. Spawned objects are children of the
 * holder, so per-key counts and capacity checks scan those children, and a location change
 * destroys them all unless the subclass opts out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Locations;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Features.Spawner
{
    public abstract class AbstractSpawner : MonoBehaviour
    {
        /// <summary>
        /// Remaining seconds until the next spawn attempt, for each started non-null key.
        /// </summary>
        private readonly Dictionary<Enum, float> runningIntervalSecondsDict = new();
        [SerializeField] private GameObject spawnablePrefab;
        [SerializeField] private WorldInfo worldInfo;
        protected Transform SpawnableHolder { get; private set; }

        [SerializeField]
        protected LocationManager locationManager;   

        /// <summary>
        /// Timer for StartSpawner called without a key, kept separately because a Dictionary
        /// rejects null keys.
        /// </summary>
        private float runningIntervalSecondsForNullKey;
        
        protected virtual void Awake()
        {
            // The holder is named after the concrete spawner type and parented to it, so spawned
            // objects are destroyed with the spawner and can be counted as its children.
            SpawnableHolder = new GameObject($"{GetType().Name}Holder").transform;
            SpawnableHolder.SetParent(transform);
        }

        protected virtual void Start()
        {
            // locationManager must be assigned in the inspector before Start; the matching
            // unsubscribe is in OnDestroy.
            locationManager.OnLocationChangedEvent += OnLocationChangedEvent;
        }

        protected virtual void OnDestroy()
        {
            locationManager.OnLocationChangedEvent -= OnLocationChangedEvent;
        }

        private void OnLocationChangedEvent(LocationId fromLocation, LocationId toLocation)
        {
            if (ClearOnLocationChange)
            {
                ClearSpawnables();
            }
        }

        /// <summary>
        /// Subclass hooks: ClearOnLocationChange decides whether a location switch destroys all
        /// spawned objects, InitialWait moves the wait before the spawn check instead of after it,
        /// and SharedMapCapacity makes MapFull count every child rather than only those with the
        /// same key.
        /// </summary>
        protected virtual bool ClearOnLocationChange => true;
        protected virtual bool InitialWait => false;
        protected virtual bool SharedMapCapacity => false;
        /// <summary>
        /// Maximum number of spawned objects for a key; the loop stops spawning at that count.
        /// </summary>
        protected abstract int MapCapacity(Enum key);
        /// <summary>
        /// Each call starts an independent coroutine, and two calls with the same key would read
        /// and write the same timer entry.
        /// </summary>
        protected void StartSpawner(Enum key = null)
        {
            StartCoroutine(SpawnRoutine(key));
        }

        private IEnumerator SpawnRoutine(Enum key)
        {
            // Seeds the timer with a full interval, so the first spawn attempt only happens after
            // one interval has elapsed.
            SetRunningInterval(key, GetSpawnIntervalSeconds(key));

            var waitForSecond = new WaitForSeconds(1);
            while (true)
            {
                // Wait so all other scripts have a chance to get ready or wait initially to spawn.
                if (InitialWait)
                {
                    yield return DoSpawnRoutine();
                }

                // The timer is reset after the attempt whether or not anything spawned, so a
                // blocked spawn waits a full interval before trying again.
                if (GetRunningInterval(key) <= 0)
                {
                    var probKey = GetProbKey();
                    if (CanSpawnKey(probKey))
                    {
                        SpawnSpawnable(probKey);
                    }

                    SetRunningInterval(key, GetSpawnIntervalSeconds(key));
                }

                if (!InitialWait)
                {
                    yield return DoSpawnRoutine();
                }
            }

            // Picks the key to spawn from the weighted alternatives of GetKeyProbabilities plus
            // the loop's own key, which receives the leftover probability.
            Enum GetProbKey()
            {
                var keyProbs = GetKeyProbabilities();
                if (keyProbs == null || keyProbs.Count == 0)
                {
                    return key;
                }

                var probSum = keyProbs.Sum(kp => kp.Item2);
                // Weights summing to 1 or more leave no share for the default key, so the weighted
                // pick is skipped entirely.
                if (probSum >= 1)
                {
                    Debug.Log($"Total probability of {probSum} is greater than 1. Using key {key}.");
                    return key;
                }

                // Example: alternatives A 0.1 and B 0.3 sum to 0.4, so the default key gets 0.6;
                // sorted ascending as A, B, default, a random value of 0.25 passes A's cumulative
                // 0.1 and stops at B's 0.4, selecting B.
                keyProbs.Add((key, 1 - probSum));
                keyProbs = keyProbs.OrderBy(kp => kp.Item2).ToList();

                // Generate a random number to select a key
                float randomValue = UnityEngine.Random.Range(0f, 1f);
                var accumulatedProbability = 0f;
                var newKey = key;

                foreach ((Enum, float) spawnObject in keyProbs)
                {
                    accumulatedProbability += spawnObject.Item2;
                    if (randomValue <= accumulatedProbability)
                    {
                        newKey = spawnObject.Item1;
                        break;
                    }
                }

                // A chosen alternative that cannot spawn falls back to the default key, which the
                // caller then checks again with CanSpawnKey.
                if (!CanSpawnKey(newKey))
                {
                    return key;
                }

                return newKey;
            }

            bool CanSpawnKey(Enum probKey)
            {
                // Spawning also pauses for every key while a prestige is in progress.
                return CanSpawn(probKey) && !MapFull(probKey) && !PrestigeManager.IsPrestiging;
            }

            // Advances the countdown by one step and stores it back. A remainder under one second
            // is waited out exactly and zeroed. Otherwise one second passes and the timer drops by
            // one, or it is only clamped to the current interval if that interval has shrunk.
            // Example: an interval of 2.5 goes 2.5 to 1.5 to 0.5 over two one-second waits, then a
            // 0.5 second wait brings it to 0, totalling 2.5 seconds.
            IEnumerator DoSpawnRoutine()
            {
                var period = GetRunningInterval(key);
                if (period <= 0)
                {
                    yield break;
                }

                if (period < 1)
                {
                    yield return new WaitForSeconds(period);
                    period = 0;
                }
                else
                {
                    var spawnInterval = GetSpawnIntervalSeconds(key);
                    if (period > spawnInterval)
                    {
                        period = spawnInterval;
                    }
                    else
                    {
                        period--;
                    }

                    yield return waitForSecond;
                }

                SetRunningInterval(key, period);
            }
        }

        public float GetRunningInterval(Enum key)
        {
            // Throws KeyNotFoundException for a non-null key whose loop was never started;
            // HasRunningInterval lets callers check first.
            return key != null ? runningIntervalSecondsDict[key] : runningIntervalSecondsForNullKey;
        }

        public bool HasRunningInterval(Enum key)
        {
            // The null key always reports true because its timer is a plain field that defaults to
            // zero.
            return key == null || runningIntervalSecondsDict.ContainsKey(key);
        }

        private void SetRunningInterval(Enum key, float value)
        {
            if (key != null)
            {
                runningIntervalSecondsDict[key] = value;
                return;
            }

            runningIntervalSecondsForNullKey = value;
        }

        public void SpawnSpawnable(Enum key)
        {
            // Spawn
            var go = Instantiate(spawnablePrefab, SpawnableHolder);
            var t = go.transform;
            t.localPosition = worldInfo.GetRandomPositionOnMap(0.4f);

            // The prefab must carry an AbstractSpawnable component; its Key is what MapFull and
            // GetSpawnedCount compare against.
            var abstractSpawnable = t.GetComponent<AbstractSpawnable>();
            abstractSpawnable.Key = key;
            OnSpawn(go, key);
        }

        private bool MapFull(Enum key)
        {
            // A negative capacity disables the limit.
            if (MapCapacity(key) < 0)
            {
                return false;
            }

            // With SharedMapCapacity every child counts, so all keys share one total; otherwise
            // only children with an equal Key count. Example: capacity 5 with three A and two B
            // children is full for any key when shared, but full for neither A nor B alone.
            var currentCount = SpawnableHolder.Cast<Transform>()
                .Count(child => SharedMapCapacity || Equals(child.GetComponent<AbstractSpawnable>().Key, key));
            return currentCount >= MapCapacity(key);
        }

        private void ClearSpawnables()
        {
            SpawnableHolder.DestroyAllChildren();
        }

        /// <summary>
        /// Passing null counts every spawned child regardless of key.
        /// </summary>
        public int GetSpawnedCount(Enum key = null)
        {
            return SpawnableHolder.Cast<Transform>().Count(child =>
                key == null || Equals(child.GetComponent<AbstractSpawnable>().Key, key));
        }

        /// <summary>
        /// Returning null or an empty list keeps spawning on the loop's own key; GetProbKey appends
        /// to and re-sorts a returned list.
        /// </summary>
        protected virtual List<(Enum key, float probability)> GetKeyProbabilities()
        {
            return null;
        }

        protected abstract bool CanSpawn(Enum key);
        protected abstract float GetSpawnIntervalSeconds(Enum key);
        protected abstract void OnSpawn(GameObject spawnable, Enum key);
    }
}
