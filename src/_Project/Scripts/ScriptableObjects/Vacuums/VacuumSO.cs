/*
 * A data asset for one vacuum: its id, world and canvas prefabs, attraction settings, pivot
 * offset, the dust type needed to buy it, and options for the compute shader.
 */
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.ScriptableObjects.Vacuums
{
    [CreateAssetMenu(fileName = "Vacuum", menuName = "ScriptableObjects/Vacuum")]
    public class VacuumSO : ScriptableObject
    {
        public VacuumId id;
        
        public GameObject gamePrefab;
        public GameObject canvasPrefab;
        
        public float attractRadius;
        public float attractForce;
        public float maxVelocity;
        /// <summary>
        /// PlayerVacuum adds this to a centred pivot and subtracts it from the spawned prefab's
        /// local position.
        /// </summary>
        public Vector2 pivotOffset;
        public DustTypeId requiredDustIdToBuy;
        
        [Header("Compute Shader Options")]
        [Range(0f, 180f)]
        [Tooltip("The angle at which the vacuum can attract dust.")]
        public float angle;
        [Tooltip("The width of the vacuum head.")]
        public float width = 1;
        [Tooltip("Number of points the vacuum sucks at along the width. Finer granularity requires more computing resources.")]
        public int granularity = 2;
    }
}
