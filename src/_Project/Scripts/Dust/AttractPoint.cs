/*
 * Plain value struct describing one attraction source; AVAManager fills one per AVA with its
 * position, axes and shared stats.
 */
using UnityEngine;

namespace _Project.Scripts.Dust
{
    public struct AttractPoint
    {
        public Vector2 position;
        public Vector2 forward;
        public Vector2 attractionAxis;
        public float attractionAxisLength;
        public int attractionAxisGranularity;
        public float attractionRadius;
        public float attractionForce;
        public float attractionAngle;
        /// <summary>
        /// Stored as an int flag; AVAManager always sets it to 1.
        /// </summary>
        public int enabled;
    }
}
