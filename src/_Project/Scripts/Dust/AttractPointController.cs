/*
 * Converts attract points set up in the inspector as local offsets and facing directions into
 * world-space AttractPoint values that follow this object's transform. GetAttractPoints recomputes
 * them from the current position and rotation on every call, so the result tracks movement and
 * rotation. OnDrawGizmos runs the same conversion. It then fills in axis length, granularity and
 * radius from the optional vacuumSO, or uses fixed defaults when none is assigned, and passes the
 * points to AttractPointUtil for drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.ScriptableObjects.Vacuums;
using UnityEngine;

namespace _Project.Scripts.Dust
{
    public class AttractPointController : MonoBehaviour
    {
        [SerializeField] private List<AttractPointInfo> attractPoints = new();
        /// <summary>
        /// Read only by OnDrawGizmos; when it is null the gizmos use length 1, granularity 5 and
        /// radius 1.
        /// </summary>
        [SerializeField][Header("Optional for accurate attraction visualization")] private VacuumSO vacuumSO;

        [Serializable]
        private struct AttractPointInfo
        {
            public float offsetX;
            public float offsetY;
            public Direction forwardDirection;
            /// <summary>
            /// The attraction axis is the forward direction turned a quarter turn: Right gives Up,
            /// Up gives Left, Left gives Down, Down gives Right. An undefined enum value throws.
            /// </summary>
            public Direction AttractionAxisDirection => forwardDirection switch
            {
                Direction.Right => Direction.Up,
                Direction.Left => Direction.Down,
                Direction.Up => Direction.Left,
                Direction.Down => Direction.Right,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private enum Direction
        {
            Up,
            Down,
            Right,
            Left
        }

        public List<AttractPoint> GetAttractPoints()
        {
            var trans = transform;
            var points = new List<AttractPoint>();

            foreach (var point in attractPoints)
            {
                var up = trans.up;
                var right = trans.right;
                // offsetX moves along negative local up and offsetY along local right. On an
                // unrotated object, offsetX 1 and offsetY 2 give offset (2, -1, 0).
                var offset = up * -point.offsetX + right * point.offsetY;
                var pos = transform.position + offset;

                // forward is stored as a point, the position plus a unit direction, while
                // attractionAxis is a bare direction. Both switches map Right to -up, Left to up
                // and Up to right, with Down falling to the default -right.
                points.Add(new AttractPoint
                {
                    position = pos,
                    forward = pos + point.forwardDirection switch
                    {
                        Direction.Right => -up,
                        Direction.Left => up,
                        Direction.Up => right,
                        _ => -right
                    },
                    attractionAxis = point.AttractionAxisDirection switch
                    {
                        Direction.Right => -up,
                        Direction.Left => up,
                        Direction.Up => right,
                        _ => -right
                    }
                });
            }

            return points;
        }

        private void OnDrawGizmos()
        {
            if (!Application.isEditor) return;

            AttractPointUtil.VisualizeAttractPoints(GetAttractPoints().Select(point =>
            {
                point.attractionAxisLength = vacuumSO == null ? 1f : vacuumSO.width;
                point.attractionAxisGranularity = vacuumSO == null ? 5 : vacuumSO.granularity;
                point.attractionRadius = vacuumSO == null ? 1f : vacuumSO.attractRadius;
                point.enabled = 1;
                return point;
            }).ToList());
        }
    }
}
