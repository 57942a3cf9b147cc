using _Project.Scripts.Dust;
using _Project.Scripts.Features.Spawner.Lumps;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.WelcomeScreenScripts.Lumps
{
    /// <summary>
    /// Welcome screen dust lump. It slows down every physics step and is pulled by nearby AVAs. It
    /// is removed when it touches an AVA vacuum collider or leaves the map.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class WelcomeDustLumpComponent : MonoBehaviour
    {
        public delegate void DustLumpCollectedEvent(DustSO dustSO);

        /// <summary>
        /// The event is static and fires for every removal, including lumps that drift off the map.
        /// dustSO is null if SetDustType was never called.
        /// </summary>
        public static event DustLumpCollectedEvent OnDustLumpCollected;
        private const float MaxVelocity = 50f;

        private WorldInfo worldInfo;
        private AVAWelcomeManager avaWelcomeManager;
        private Rigidbody2D lumpRigidbody;
        private DustSO dustSO;
        private bool removed;
        
        private void Start()
        {
            // Rigidbody2D is not enforced by an attribute, so the prefab must provide one.
            lumpRigidbody = GetComponent<Rigidbody2D>();
            worldInfo = FindObjectOfType<WorldInfo>();
            avaWelcomeManager = FindObjectOfType<AVAWelcomeManager>();
        }

        private void FixedUpdate()
        {
            // if lump is not on map well remove it
            CheckOnMap();
            // calculate velocity to make it accelerate
            ComputeVelocity();
        }

        private void OnCollisionEnter2D(Collision2D col)
        {
            // Any contact with a collider tagged AVAVacuumCollider removes the lump.
            if (col.gameObject.CompareTag("AVAVacuumCollider")) RemoveLump();
        }

        private void ComputeVelocity()
        {

            // On peut pas juste forcer sans arrêt non plus donc on va moduler une velocity pour l'influencer par
            // alors on calcule et on apply la force pour influencer la velocity 

            var targetMovementSpeed = lumpRigidbody.velocity;
            // Decrease velocity over time
            targetMovementSpeed -= targetMovementSpeed * (Time.deltaTime * 5f);

            // Damping removes 5 × deltaTime of the velocity each step. With a 0.02 second fixed
            // step that is 10%, so the speed halves in about 7 steps.
            lumpRigidbody.velocity = targetMovementSpeed;

            // Check for all avas if lump is in attraction field
            foreach (var attractionPoint in avaWelcomeManager.GetAVAAttractionPoints())
                if (attractionPoint.enabled == 1 && attractionPoint.attractionForce > 0.0f)
                    VacuumAtPoint(attractionPoint);
        }


        /// <summary>
        /// Samples attractionAxisGranularity points along the attraction axis. The first point
        /// whose radius and cone contain the lump applies its pull.
        /// </summary>
        private void VacuumAtPoint(AttractPoint attractionPoint)
        {
            var particlePosition = transform.position.ToVector2();

            // Sets the spacing between sample points. With length 0.2 and granularity 2, the
            // spacing is 0.2 and the half-offset is 0.1, giving points at -0.1 and +0.1 along the
            // axis.
            var axisGranularityOffset = attractionPoint.attractionAxisLength /
                                        (attractionPoint.attractionAxisGranularity - 1);

            var isAxisGranularityEven = attractionPoint.attractionAxisGranularity % 2 == 0;

            var evenAxisGranularityOffset = isAxisGranularityEven ? axisGranularityOffset / 2 : 0;

            var attractionCenter = attractionPoint.position;

            for (uint i = 0; i < attractionPoint.attractionAxisGranularity; i++)
            {
                var axisNormalized = attractionPoint.attractionAxis.normalized;

                Vector2 axisOffset;
                // With an odd count, the first point sits at the centre and the rest alternate
                // sides moving outward. A count of 3 with length 0.2 gives -0.1, 0 and +0.1.
                if (i == 0 && !isAxisGranularityEven)
                {
                    axisOffset = new Vector2(0.0f, 0.0f);
                }
                else if (i % 2 == 0 == isAxisGranularityEven)
                {
                    axisOffset = -axisNormalized *
                                 (evenAxisGranularityOffset + Mathf.Ceil(i / 2.0f) * axisGranularityOffset);
                }
                else
                {
                    axisOffset = axisNormalized *
                                 (evenAxisGranularityOffset + Mathf.Ceil((i - 1) / 2.0f) * axisGranularityOffset);
                }

                var attractPosition = attractionPoint.position + axisOffset;
                var attractPositionForward = attractionPoint.forward + axisOffset;

                var difVector = attractPosition - particlePosition;
                var distanceSquared = Vector2.Dot(difVector, difVector);

                // Squared distances are compared to skip the square root for points out of range.
                if (distanceSquared > attractionPoint.attractionRadius *
                    attractionPoint.attractionRadius) continue;
                // Only lumps within attractionAngle of the forward direction are pulled; the
                // manager's 52.5 degrees makes a 105 degree cone.
                if (AngleToVacuum(attractPosition,
                        attractPositionForward,
                        particlePosition) > attractionPoint.attractionAngle) continue;

                var distance = Mathf.Sqrt(distanceSquared);

                // The pull aims at the attraction centre, so every sample point pulls toward the
                // same spot, at unit length whatever the distance to the matched sample point.
                var directionVector = (attractionCenter - particlePosition).normalized;
                // The factor is 1 at the point and 0 at the radius edge. A radius of 3 at distance
                // 1.5 gives 0.5.
                var factor = 1.0f - distance / attractionPoint.attractionRadius;

                // With force 600, factor 0.5 and a 0.02 second step, the pull adds 3 units per
                // second of speed.
                var targetMovementSpeed = lumpRigidbody.velocity;

                // The semi constant force we want to add
                // Increases the closer we are to the attraction point
                targetMovementSpeed += directionVector * 
                                       (Time.deltaTime * attractionPoint.attractionForce * 0.5f * factor);
                // the speed is calculated, time to compare it with the global max speed
                var targetMovementSpeedMagnitude = targetMovementSpeed.magnitude;
                // Records the speed before clamping.
                RecordVelocity(targetMovementSpeedMagnitude);

                // clamp speed
                targetMovementSpeed = Vector2.ClampMagnitude(targetMovementSpeed, MaxVelocity);

                // finish by setting the movement speed to the velocity of the rb
                lumpRigidbody.velocity = targetMovementSpeed;
                // Only one sample point acts per AVA per step, so overlapping points never add up.
                break;
            }
        }

        /// <summary>
        /// Keeps a shared running maximum; an equal or lower speed leaves it unchanged.
        /// </summary>
        private void RecordVelocity(float lumpRigidbodyVelocity)
        {
            if (lumpRigidbodyVelocity <= LumpSpawner.MaxSpeed) return;
            LumpSpawner.MaxSpeed = lumpRigidbodyVelocity;
        }

        /// <summary>
        /// The result is an unsigned angle from 0 to 180 degrees, so the cone is symmetric around
        /// forward.
        /// </summary>
        private float AngleToVacuum(Vector2 attractPosition, Vector2 attractPositionForward, Vector2 particlePosition)
        {
            var attractDirectionVec = attractPositionForward - attractPosition;
            var dustDirectionVec = particlePosition - attractPosition;

            return Vector2.Angle(attractDirectionVec, dustDirectionVec);
        }

        private void CheckOnMap()
        {
            // IsOnMap is strict, so a lump exactly on the border is removed.
            if (!worldInfo.IsOnMap(transform.position)) RemoveLump();
        }

        private void RemoveLump()
        {
            // Destroy waits for the frame's end; a second removal before then is ignored.
            if (removed) return;
            removed = true;
            OnDustLumpCollected?.Invoke(dustSO);
            // The event fires before Destroy, while the object still exists.
            Destroy(gameObject);
        }

        // used to set type of lump, to calculate the amount of money the player earns when this lump is sucked
        public void SetDustType(DustSO dustType)
        {
            dustSO = dustType;
            GetComponent<SpriteRenderer>().sprite = dustType.icon;
        }
    } 
}
