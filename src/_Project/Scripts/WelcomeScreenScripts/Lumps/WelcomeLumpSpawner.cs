using System.Collections;
using System.Collections.Generic;
using _Project.Scripts.ScriptableObjects.Dust;
using UnityEngine;

namespace _Project.Scripts.WelcomeScreenScripts.Lumps
{
    /// <summary>
    /// Fills the welcome screen with lumps, starting with a burst and then one spawner per dust
    /// type, capped by maxLumps. The mouse pushes nearby lumps away.
    /// </summary>
    public class WelcomeLumpSpawner : MonoBehaviour
    {
        [SerializeField] private GameObject lumpPrefab;
        [SerializeField] private int maxLumps = 40;
        /// <summary>
        /// Value corresponding to the amount of lump to spawn at the beginning of the game (before the spawn countdown)
        /// unit: lump amount
        /// </summary>
        [SerializeField] private int instantSpawnLump = 10;
        /// <summary>
        /// Value corresponding to the amount of seconds before spawning another lump
        /// unit: seconds
        /// </summary>
        [SerializeField] private float spawnFrequency = 2.0f;
        [SerializeField] private WorldInfo worldInfo;
        [SerializeField] private List<DustSO> dusts;
        
        [Range(1, 100)]
        [SerializeField] private int force = 20;

        private Transform lumpHolder;
        private Camera cam;
        
        /// <summary>
        /// Returns true if the maximum number of lumps is reached
        /// </summary>
        private bool MapFull => lumpHolder.childCount >= maxLumps;
        
        private void Awake()
        {
            cam = Camera.main;
            // The holder is created at the world origin; its child count is what MapFull compares
            // against maxLumps.
            lumpHolder = new GameObject("LumpHolder").transform;
            
            foreach (var dustType in dusts)
            {
                // Each coroutine runs up to its first yield inside Awake, so every type spawns one
                // lump immediately, then one every spawnFrequency seconds.
                StartCoroutine(LumpSpawnCoroutine(dustType));
            }
            
            // The initial burst ignores maxLumps. dusts must not be empty, or indexing element 0
            // throws.
            for (var i = 0; i < instantSpawnLump; i++)
            {
                SpawnLump(dusts[Random.Range(0, dusts.Count)]);
            }
        }
        
        // add the pushing force
        private void Update()
        {
            var mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
            foreach (Transform child in lumpHolder)
            {
                // The Vector3 positions convert to Vector2, so depth is ignored here and in the push.
                var dist = Vector2.Distance(child.position, mousePos);
                if (dist < 1f)
                {
                    var dir = ((Vector2)(child.position - mousePos)).normalized;
                    // Velocity is replaced, not added, and grows as 1 / dist. With force 20, a
                    // lump at 0.5 units moves at 40, and one at 0.1 units at 200.
                    child.GetComponent<Rigidbody2D>().velocity = dir * force * (1f / dist);
                }
            }
        }

        private IEnumerator LumpSpawnCoroutine(DustSO dustType)
        {
            // The wait is created once, so changing spawnFrequency after start does not affect
            // running coroutines.
            var waitForSeconds = new WaitForSeconds(spawnFrequency);
            while (true)
            {
                if (!MapFull)
                {
                    SpawnLump(dustType);
                }

                yield return waitForSeconds;
            }
        }

        /// <summary>
        /// Spawn a Lump with random position, rotation and scale
        /// </summary>
        /// <param name="dustType">Lump type given</param>
        private void SpawnLump(DustSO dustType)
        {
            var lump = Instantiate(lumpPrefab, lumpHolder);

            var lumpTransform = lump.transform;

            // A padding of 0.4 keeps each spawn at least 0.4 units inside every map edge.
            var newPosition = worldInfo.GetRandomPositionOnMap(0.4f);
            lumpTransform.localPosition = newPosition;
            // The float overload is inclusive, so the scale ranges from 0.2 to 0.3.
            lumpTransform.localScale = Vector3.one * Random.Range(0.2f, 0.3f);
            // The int overload gives whole degrees from 0 to 359.
            lumpTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0, 360));
            lump.GetComponent<WelcomeDustLumpComponent>().SetDustType(dustType);
        }
    } 
}
