/*
 * Spawns chests on a timer through AbstractSpawner, starting the Common chest spawner after a save
 * load. If the initial tutorial is not finished, it waits for a tutorial step that completes it.
 * Spawning is limited by a cap on chests on the ground and by storage room for the chest type. The
 * time left until the next chest is saved. On load it is used once as the next interval, then
 * intervals come from GameStats again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Statistics;
using _Project.Scripts.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Features.Spawner.Chests
{
    public class ChestSpawner : AbstractSpawner, ISaveable
    {
        [SerializeField] private TutorialManager tutorialManager;
        [SerializeField] private ChestManager chestManager;
        [SerializeField] private GameStats gameStats;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        [SerializeField] private List<IdObject<ChestId, Sprite>> chestSprites;

        public int CurrentChestsOnGround => SpawnableHolder.childCount;

        protected override void Awake()
        {
            base.Awake();
            SaveManager.OnLoadEvent += OnLoadEvent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SaveManager.OnLoadEvent -= OnLoadEvent;
        }

        private void OnLoadEvent()
        {
            if (!tutorialManager.InitialTutorialCompleted)
            {
                // The handler unsubscribes itself once the tutorial is complete, so the spawner is
                // started a single time.
                tutorialManager.OnTutorialStepCompleted += OnTutorialStepCompleted;
            }
            else
            {
                StartSpawner(ChestId.Common);
            }
        }

        private void OnTutorialStepCompleted(TutorialStep tutorialStep)
        {
            if (!tutorialManager.InitialTutorialCompleted) return;
            tutorialManager.OnTutorialStepCompleted -= OnTutorialStepCompleted;
            StartSpawner(ChestId.Common);
        }

        protected override int MapCapacity(Enum key) => -1;

        protected override bool CanSpawn(Enum key)
        {
            var spawnedCount = GetSpawnedCount();
            var storedChestCount = chestManager.GetStoredChestCount((ChestId)key);
            var remainingChestCount = chestManager.GetMaxChestCount((ChestId)key) - storedChestCount;
            var initialTutorialCompleted = tutorialManager.InitialTutorialCompleted;
            // Both limits must allow it. For example, with a maximum of 10 and 10 stored, the
            // remaining count is 0 and nothing spawns.
            return (spawnedCount < gameStats.ChestStats.MaxChestsOnGround && remainingChestCount > 0) &&
                   initialTutorialCompleted;
        }

        protected override float GetSpawnIntervalSeconds(Enum key)
        {
            // A restored interval is returned once and reset to -1, so later intervals come from
            // the stats.
            if (restoredInterval > 0)
            {
                var value = restoredInterval;
                restoredInterval = -1f;
                return value;
            }

            var totalCollectedChests = globalStatisticsManager.CollectedChests.Sum(pair => pair.Value);
            // Before any chest has been collected or spawned, the first interval is 180 seconds.
            if (totalCollectedChests == 0 && GetSpawnedCount() == 0) return 180;

            return gameStats.ChestStats.ChestSpawnIntervalSeconds;
        }

        protected override void OnSpawn(GameObject spawnable, Enum key)
        {
            // First throws if no sprite is listed for the key, so every spawnable ChestId needs an
            // entry in chestSprites.
            spawnable.GetComponent<ChestSpawnable>().SetChestIcon(
                chestSprites.First(x => x.id == (ChestId)key).obj);
        }

        protected override bool ClearOnLocationChange => false;
        protected override bool InitialWait => true;

        protected override List<(Enum, float)> GetKeyProbabilities()
        {
            // Golden is the only key listed, with its probability taken from the chest stats.
            return new List<(Enum, float)>
            {
                (ChestId.Golden, gameStats.ChestStats.GoldenChestProbability)
            };
        }

        public string GetSaveSectionId() => SaveFileSectionId.Timers.ToString();

        public JToken CaptureState()
        {
            // Saves the running interval if there is one, otherwise a pending restored interval,
            // otherwise a fresh interval. It is clamped to at least 5, so 2.3 seconds left is
            // saved as 5. restoredInterval is checked before GetSpawnIntervalSeconds because that
            // call would use up the pending value.
            var timerModel = new ChestTimerModel
            {
                SecondsTillNextChest = Math.Max(
                    5f,
                    HasRunningInterval(ChestId.Common)
                        ? GetRunningInterval(ChestId.Common)
                        : restoredInterval > 0 ? restoredInterval : GetSpawnIntervalSeconds(ChestId.Common))
            };

            return JToken.FromObject(timerModel);
        }

        public void RestoreState(JToken state)
        {
            var loadedData = state.ToObject<ChestTimerModel>();
            if (loadedData == null) return;

            // A saved value that is zero or negative is ignored, so the normal interval applies.
            if (loadedData.SecondsTillNextChest > 0)
                restoredInterval = loadedData.SecondsTillNextChest;
        }

        /// <summary>
        /// -1 means there is no restored interval waiting to be used.
        /// </summary>
        private float restoredInterval = -1;

        public class ChestTimerModel
        {
            public float SecondsTillNextChest { get; set; }
        }
    }
}
