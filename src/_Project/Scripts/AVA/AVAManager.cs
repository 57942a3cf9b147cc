/*
 * Keeps a set of AVA objects sized to a target count and exposes them as attraction points.
 * OnEnable subscribes to the stats-compute event and the setting-change event, and both lead to
 * UpdateAVAGameStats. That method first spawns or destroys instances until the count matches, then
 * refreshes every AVAScript. Spawned objects become children of this object and are kept in
 * avaList, with currentAvaCount moving in step. GetAVAAttractionPoints maps each live instance to
 * an AttractPoint built from the shared AVA stats.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.AVA
{
    public class AVAManager : MonoBehaviour
    {
        [SerializeField] private GameplaySettingsManager gameplaySettingsManager;
        /// <summary>
        /// Spawn order is kept, so DestroyAVA always removes the most recently spawned instance.
        /// </summary>
        private readonly List<GameObject> avaList = new();
        public GameObject avaPrefab;
        private int currentAvaCount;
        private GameStats gameStats;

        public WorldInfo worldInfo;

        private GameStats GameStats
        {
            // Looked up lazily and cached, because OnEnable subscribes to the static event on the
            // type and reads no instance.
            get => gameStats ??= FindObjectOfType<GameStats>();
        }

        private int TargetAVACount
        {
            get
            {
                // Turning the setting off makes the target 0, so the next check destroys every
                // spawned instance.
                return !gameplaySettingsManager.GetSettingState(SettingId.AVAsEnabled) ? 0 : GameStats.AVAStats.AVACount;
            }
        }

        private void OnEnable()
        {
            GameStats.OnGameStatComputeEvent += UpdateAVAGameStats;
            GameplaySettingsManager.OnSettingStateChanged += OnSettingStateChanged;
        }

        private void OnDisable()
        {
            GameStats.OnGameStatComputeEvent -= UpdateAVAGameStats;
            GameplaySettingsManager.OnSettingStateChanged -= OnSettingStateChanged;
        }

        private void OnSettingStateChanged(SettingId settingId, bool state)
        {
            if (settingId != SettingId.AVAsEnabled) return;
            UpdateAVAGameStats();
        }

        public void UpdateAVAGameStats()
        {
            CheckAvaCount();
            // The count is settled first, so this refresh also reaches instances spawned by the
            // call above.
            foreach (var avaScript in avaList.Select(go => go.GetComponent<AVAScript>()))
                avaScript.UpdateProperties();
        }

        private void CheckAvaCount()
        {
            if (TargetAVACount == currentAvaCount) return;
            // For example, with a target of 2 and a current count of 5 the difference is -3, so
            // the loop calls DestroyAVA three times.
            var difference = TargetAVACount - currentAvaCount;
            for (var i = 0; i < System.Math.Abs(difference); i++)
                if (difference > 0)
                    SpawnAVA();
                else
                    DestroyAVA();
        }

        private void SpawnAVA()
        {
            var avaObject = Instantiate(avaPrefab, worldInfo.GetRandomPositionOnMap(), Quaternion.identity);
            avaObject.transform.parent = transform;
            avaList.Add(avaObject);
            currentAvaCount++;
        }

        private void DestroyAVA()
        {
            // On an empty list nothing is destroyed and currentAvaCount is left unchanged.
            if (avaList.Count == 0) return;
            var element = avaList[^1];
            avaList.Remove(element);
            Destroy(element);
            currentAvaCount--;
        }

        public IEnumerable<AttractPoint> GetAVAAttractionPoints()
        {
            // Select is deferred, so positions and stats are read when the result is enumerated.
            // Forward is a point one unit along the AVA's up vector from its position.
            return avaList.Select(ava =>
            {
                var position = ava.transform.position;
                return new AttractPoint
                {
                    position = position,
                    forward = position + ava.transform.up,
                    attractionAxis = ava.transform.right,
                    attractionAxisLength = GameStats.AVAStats.AttractionAxisLength,
                    attractionAxisGranularity = GameStats.AVAStats.AttractionAxisGranularity,
                    attractionRadius = GameStats.AVAStats.AttractionRadius,
                    attractionForce = GameStats.AVAStats.AttractionForce,
                    attractionAngle = GameStats.AVAStats.AttractionAngle,
                    enabled = 1
                };
            });
        }
    }
}
