/*
 * A collectible physics object that is pulled toward nearby attraction points, slows itself each
 * physics step, and removes itself when it touches a vacuum collider or leaves the map. Start
 * looks up the scene services it reads later: map bounds, player vacuum, the AVA object
 * compartment upgrade, attraction points, gutter and vacuum manager. Each FixedUpdate refreshes
 * the speed cap from the equipped vacuum, checks the map bounds, then applies damping and
 * attraction. Every removal goes through RemoveSpawnable, which raises the collection callbacks
 * only for removals that count as vacuumed. Subclasses supply OnCollected and may refuse vacuum
 * contacts through CanCollide.
 */
using System;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Utils;
using _Project.Scripts.Dust;
using UnityEngine;

namespace _Project.Scripts.Features.Spawner
{
    public abstract class AbstractSpawnable : MonoBehaviour
    {
        /// <summary>
        /// Scales only the attraction pull added in VacuumAtPoint, not the damping or the speed
        /// cap. At 0.5 the object gains speed toward a point half as fast, but its top speed is
        /// still the equipped vacuum's maxVelocity.
        /// </summary>
        [Header("Pseudo way to make the spawnable slower/faster simulating weight.")]
        [SerializeField]
        [Range(0.1f, 2f)]
        private float velocityMultiplier = 1f;
        
        [SerializeField] protected SpriteRenderer spriteRenderer;
        [SerializeField] private Rigidbody2D lumpRigidbody;

        public Enum Key { get; set; }

        private WorldInfo worldInfo;
        private PlayerVacuum playerVacuum;
        private UpgradeItem avaObjectCompartment;
        private GutterController gutterController;
        private AttractPointManager attractPointManager;
        private VacuumManager vacuumManager;

        /// <summary>
        /// Refreshed on every FixedUpdate, so equipping another vacuum changes the speed cap from
        /// the next physics step on.
        /// </summary>
        private float maxVelocity;
        /// <summary>
        /// Set by the first removal: Destroy waits for the frame's end, and the physics steps
        /// before it must not remove or collect the object again.
        /// </summary>
        private bool removed;
        

        /// <summary>
        /// Shared by all spawnables through the static event below. It fires after the subclass's
        /// OnCollected and before Destroy, and only for vacuumed removals.
        /// </summary>
        public delegate void CollectedEvent(AbstractSpawnable spawnable);

        public static event CollectedEvent OnCollectedEvent;

        protected virtual void Start()
        {
            worldInfo = GameObject.Find("GameManager").GetComponent<WorldInfo>();
            playerVacuum = FindObjectOfType<PlayerVacuum>();
            avaObjectCompartment = FindObjectOfType<ShopManager>().GetUpgradeItem(AVAShopItemId.Objects);
            attractPointManager = FindObjectOfType<AttractPointManager>();
            gutterController = FindObjectOfType<GutterController>();
            vacuumManager = FindObjectOfType<VacuumManager>();
        }

        /// <summary>
        /// The gates run in order: contacts are ignored while prestiging, and only the two vacuum
        /// tags count. The AVA collider collects only once the AVA Objects compartment is at max
        /// level, and the player collider only while the vacuum is enabled. Last, the subclass gets
        /// a veto through CanCollide.
        /// </summary>
        protected virtual void OnCollisionEnter2D(Collision2D col)
        {
            if (PrestigeManager.IsPrestiging)
            {
                return;
            }
            
            bool isAVAVacuum = col.gameObject.CompareTag("AVAVacuumCollider");
            bool isPlayerVacuum = col.gameObject.CompareTag("PlayerVacuumCollider");

            if (!isPlayerVacuum && !isAVAVacuum)
            {
                return;
            }
            
            if (isAVAVacuum && !avaObjectCompartment.IsMaxLevel)
            {
                return;
            }
            
            if (isPlayerVacuum && !playerVacuum.VacuumEnabled)
            {
                return;
            }

            if (!CanCollide(col))
            {
                return;
            }
            
            RemoveSpawnable(true);
        }

        /// <summary>
        /// The default accepts every vacuum contact that passed the tag, upgrade and enabled
        /// checks.
        /// </summary>
        protected virtual bool CanCollide(Collision2D col)
        {
            return true;
        }

        /// <summary>
        /// Leaving the map always destroys the object. It counts as collected only while the gutter
        /// is enabled; otherwise it vanishes without callbacks.
        /// </summary>
        private void CheckOnMap()
        {
            bool isOnMap = worldInfo.IsOnMap(transform.position);

            if (!isOnMap)
            {
                RemoveSpawnable(gutterController.IsEnabled);
            }
        }

        private void RemoveSpawnable(bool vacuumed)
        {
            if (removed) return;
            removed = true;
            if (vacuumed)
            {
                OnCollected();
                OnCollectedEvent?.Invoke(this);
            }
            
            Destroy(gameObject);
        }
        
        protected abstract void OnCollected();

        /// <summary>
        /// Returns the unsigned angle in degrees, from 0 to 180, between the point's facing vector
        /// and the vector from the point to the object. An object straight ahead gives 0, one
        /// straight behind gives 180.
        /// </summary>
        private float AngleToVacuum(Vector2 attractPosition, Vector2 attractPositionForward,
            Vector2 particlePosition)
        {
            Vector2 worldVector = attractPositionForward - attractPosition;
            Vector2 localVector = particlePosition - attractPosition;
            return Vector2.Angle(worldVector, localVector);
        }

        /// <summary>
        /// The map check runs before the velocity work. An object removed here still gets its
        /// velocity computed this step, because Destroy only takes effect at the end of the frame.
        /// </summary>
        private void FixedUpdate()
        {
            maxVelocity = vacuumManager.GetEquippedVacuum().maxVelocity;
            
            CheckOnMap();
            ComputeVelocity();
        }

        private void ComputeVelocity()
        {
            // In FixedUpdate, Time.deltaTime equals the fixed step. With a 0.02 s step, velocity
            // keeps 90% of itself each step, so a contact-free object coasts to a stop.
            Vector2 velocity = lumpRigidbody.velocity;
            velocity -= velocity * (Time.deltaTime * 5);
            lumpRigidbody.velocity = velocity;

            // Each enabled point with positive force can add its own pull, so overlapping points
            // stack; the cap is applied after each one.
            foreach (AttractPoint attractPoint in attractPointManager.GetEnabledAttractionPoints())
            {
                if (attractPoint.attractionForce <= 0)
                {
                    continue;
                }

                VacuumAtPoint(attractPoint);
            }
        }
        
        /// <summary>
        /// Samples attractionAxisGranularity positions spread along the normalized axis around the
        /// point's position. The first sample whose radius and angle cone contain the object
        /// applies the pull, and the method returns.
        /// </summary>
        private void VacuumAtPoint(AttractPoint attractionPoint)
        {
            Vector2 position = transform.position.ToVector2();
            
            // With length 4 and granularity 5 the segment is 1. With length 3 and granularity 4 it
            // is also 1, and baseOffset becomes 0.5.
            float segmentLength = attractionPoint.attractionAxisLength / (attractionPoint.attractionAxisGranularity - 1);
            
            // With an even granularity the sample points are offset by half a segment, so they
            // straddle the center instead of one sitting on it.
            bool isEven = attractionPoint.attractionAxisGranularity % 2 == 0;
            float baseOffset = isEven ? segmentLength / 2f : 0f;
            
            Vector2 positionToVacuumDirection = attractionPoint.position;

            // The offsets alternate sides, growing outward. With granularity 5 and segment 1 the
            // samples sit at 0, -1, +1, -2, +2. With granularity 4 and baseOffset 0.5 they sit at
            // -0.5, +0.5, -1.5, +1.5, so either way they span the full axis length.
            for (uint i = 0; i < attractionPoint.attractionAxisGranularity; i++)
            {
                Vector2 attractDirection = attractionPoint.attractionAxis.normalized;
                Vector2 centerOffset;
                if (i == 0 && !isEven)
                {
                    centerOffset = new Vector2();
                }
                else if ((i % 2 == 0) == isEven)
                {
                    centerOffset = -attractDirection * (baseOffset + Mathf.Ceil(i / 2f) * segmentLength);
                } else
                {
                    centerOffset = attractDirection * (baseOffset + Mathf.Ceil((i - 1) / 2f) * segmentLength);
                }

                Vector2 attractPosition = attractionPoint.position + centerOffset;

                // The forward point gets the same offset, so every sample keeps the point's facing
                // direction in the angle test.
                Vector2 attractPositionForward = attractionPoint.forward + centerOffset;


                Vector2 vectorDistance = attractPosition - position;
                // Squared distance is compared with the squared radius, so rejected samples cost
                // no square root.
                float sqrDistance = Vector2.Dot(vectorDistance, vectorDistance);

                if (sqrDistance > (attractionPoint.attractionRadius * attractionPoint.attractionRadius))
                {

                    continue;
                }

                float angle = AngleToVacuum(attractPosition, attractPositionForward, position);

                if (angle > attractionPoint.attractionAngle)
                {
                    continue;
                }

                float distance = Mathf.Sqrt(sqrDistance);

                // The pull points at the attraction point's center, not at the sample point that
                // matched, so the axis only widens the catch area. At the center it is zero.
                Vector2 normalizedDirectionToVacuum = (positionToVacuumDirection - position).normalized;

                // Falls linearly from 1 at the sample to 0 at the edge of the radius. For example,
                // radius 4 at distance 1 gives 0.75.
                float multiplier = 1 - (distance / attractionPoint.attractionRadius);

                Vector2 velocity = lumpRigidbody.velocity;
                // With force 10, a 0.02 s step, multiplier 0.75 and velocityMultiplier 1, the
                // object gains 10 × 0.02 × 0.5 × 0.75 = 0.075 units/s toward the center this step.
                velocity += normalizedDirectionToVacuum * (Time.deltaTime * attractionPoint.attractionForce * 0.5f * multiplier * velocityMultiplier);

                velocity =
                    Vector2.ClampMagnitude(velocity,
                        maxVelocity);

                lumpRigidbody.velocity = velocity;
                
                // Only one sample per point may pull each step, so a wide axis does not add its
                // pull several times over.
                return;
            }
        }
    }
}
