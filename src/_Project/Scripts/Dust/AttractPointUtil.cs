/*
 * Draws each attract point as gizmos: a green line along the attraction axis centred on the point,
 * red spheres at the sample positions along that line, and a yellow line of attractionRadius
 * length set at right angles to the axis.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Project.Scripts.Dust
{
    public static class AttractPointUtil
    {
        public static void VisualizeAttractPoints(List<AttractPoint> attractPoints)
        {
            Gizmos.color = Color.green;

            foreach (var point in attractPoints)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(point.position - point.attractionAxis * point.attractionAxisLength / 2f,
                    point.position + point.attractionAxis * point.attractionAxisLength / 2f);

                Gizmos.color = Color.red;
                // Samples spread the axis length over granularity - 1 gaps, so length 1 with
                // granularity 5 gives a step of 0.25. An even count shifts every sample by half a
                // step, which leaves no sample at the centre.
                var granularitySteps = point.attractionAxisLength / (point.attractionAxisGranularity - 1);
                var isGranularityEven = (point.attractionAxisGranularity % 2) == 0;
                var offset = isGranularityEven ? granularitySteps / 2 : 0f;

                for (uint i = 0; i < point.attractionAxisGranularity; i++)
                {
                    Vector2 offsetToApply;
                    var axisNormalized = point.attractionAxis.normalized;

                    // Samples alternate sides moving outward. With granularity 5 and step 0.25 the
                    // offsets are 0, -0.25, +0.25, -0.5, +0.5. With granularity 4 and length 1
                    // (step 1/3, shift 1/6) they are -1/6, +1/6, -1/2, +1/2.
                    if (i == 0 && !isGranularityEven)
                    {
                        offsetToApply = new Vector2(0, 0);
                    }
                    else if (i % 2 == 0 == isGranularityEven)
                    {
                        offsetToApply = -axisNormalized * (offset + Mathf.Ceil(i / 2f) * granularitySteps);
                    }
                    else
                    {
                        offsetToApply = axisNormalized * (offset + Mathf.Ceil((i - 1) / 2f) * granularitySteps);
                    }

                    Gizmos.DrawSphere(point.position + offsetToApply, 0.01f);
                }

                Gizmos.color = Color.yellow;
                // Vector2.Perpendicular turns the axis 90 degrees counter-clockwise. Subtracting
                // it draws the radius on the clockwise side of the axis.
                Gizmos.DrawLine(point.position, point.position - Vector2.Perpendicular(point.attractionAxis) * point.attractionRadius);
            }
        }
    }
}
