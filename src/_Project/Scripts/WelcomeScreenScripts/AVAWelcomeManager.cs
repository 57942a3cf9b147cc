/*
 * Spawns a set number of AVA prefabs at random map positions, as children of this object. It then
 * exposes each one as an attraction point that dust lumps test against. Start fills the list once.
 * GetAVAAttractionPoints projects that list lazily, so each enumeration reads the AVAs' current
 * transforms.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using UnityEngine;

namespace _Project.Scripts.WelcomeScreenScripts
{
    public class AVAWelcomeManager : MonoBehaviour
    {
        public GameObject avaPrefab;
        public WorldInfo worldInfo;
        private readonly List<GameObject> avaList = new();

        [SerializeField] private int avaCount;
        
        private void Start()
        {
            for (var i = 0; i < avaCount; i++)
            {
                SpawnAVA();
            }
        }

        private void SpawnAVA()
        {
            var randomPosition = worldInfo.GetRandomPositionOnMap();
            var ava = Instantiate(avaPrefab, randomPosition, Quaternion.identity);
            ava.transform.parent = transform;
            avaList.Add(ava);
        }
        
        private void DestroyAVA()
        {
            // Removes the most recently spawned AVA, and does nothing when none are left.
            if (avaList.Count == 0) return;

            var ava = avaList[^1];
            avaList.Remove(ava);

            Destroy(ava);
        }

        public IEnumerable<AttractPoint> GetAVAAttractionPoints()
        {
            // Select is deferred, so a caller that enumerates every physics step gets fresh
            // positions and rotations each time.
            return avaList.Select(ava =>
            {
                var avaPosition = ava.transform.position;
                
                // The forward point is one unit along the AVA's up, so suction faces its up
                // direction. The short sampling axis runs along its right.
                return new AttractPoint
                {
                    position = avaPosition,
                    forward = avaPosition + ava.transform.up,
                    attractionAxis = ava.transform.right,
                    attractionAxisLength = 0.2f,
                    attractionAxisGranularity = 2,
                    attractionRadius = 3,
                    attractionForce = 600,
                    attractionAngle = 52.5f,
                    enabled = 1
                };
            });
        }
    }
}
