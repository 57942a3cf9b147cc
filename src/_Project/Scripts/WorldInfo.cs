/*
 * Holds a rectangular world size centred on the origin. It can return a random point inside the
 * rectangle, optionally kept a padding away from each edge, and can test whether a point lies
 * strictly inside. In the editor it draws the bounds, plus the padded bounds when paddingTest is
 * not zero.
 */
using System;
using _Project.Scripts.ScriptableObjects;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Project.Scripts
{
    /// <summary>
    /// Script to display world dimension
    /// </summary>
    public class WorldInfo : MonoBehaviour
    {
        [SerializeField] private Dimension2D worldDimension;
        [FormerlySerializedAs("paddingVisualisation")]
        [FormerlySerializedAs("paddingPercentageVisualisation")]
        [Header("Show the world dimension with a padding value.")]
        [SerializeField] private float paddingTest;

        public Dimension2D WorldDimension => worldDimension;

        /// <summary>
        /// The padding is removed from both sides. For example, a width of 10 with a padding of 0.4
        /// gives a trueWidth of 9.2, so x falls between -4.6 and 4.6.
        /// </summary>
        public Vector2 GetRandomPositionOnMap(float padding = 0f)
        {
            var trueWidth = worldDimension.width - padding * 2;
            var trueHeight = worldDimension.height - padding * 2;

            var randomX = UnityEngine.Random.Range(-trueWidth / 2, trueWidth / 2);
            var randomY = UnityEngine.Random.Range(-trueHeight / 2, trueHeight / 2);

            return new Vector2(randomX, randomY);
        }

        public bool IsOnMap(Vector2 transformPosition)
        {
            // The comparison is strict, so a point exactly on an edge counts as off the map.
            return Math.Abs(transformPosition.x) < worldDimension.width / 2 &&
                   Math.Abs(transformPosition.y) < worldDimension.height / 2;
        }

        // Visualize world in editor
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(worldDimension.width, worldDimension.height));

            // The red padded outline is only a preview in the editor and does not affect the other
            // methods.
            if (paddingTest == 0) return;
            Gizmos.color = Color.red;
            var trueWidth = worldDimension.width - paddingTest * 2;
            var trueHeight = worldDimension.height - paddingTest * 2;

            Gizmos.DrawWireCube(Vector3.zero, new Vector3(trueWidth, trueHeight));
        }
    }
}
