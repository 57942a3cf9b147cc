/*
 * Moves an AVA around the map. It turns in place toward a random target, drives straight to it,
 * then picks a new target and turns again. The rotating flag switches Update between these two
 * phases. The map bounds come from the parent AVAWelcomeManager's WorldInfo, so the object must be
 * spawned as that manager's child.
 */
using UnityEngine;

namespace _Project.Scripts.WelcomeScreenScripts
{
    public class AVAWelcomeScript : MonoBehaviour
    {
        private WorldInfo worldInfo;
        private Vector2 targetPosition;
        /// <summary>
        /// Hides Component.transform behind a field cached in Awake.
        /// </summary>
        private Transform transform;
        private bool rotating = true;

        private void Awake()
        {
            transform = base.transform;
            transform.localScale = new Vector3(.5f, .5f, 0);
        }

        private void Start()
        {
            worldInfo = transform.parent.GetComponent<AVAWelcomeManager>().worldInfo;
            // targetPosition is still zero here, so the first facing points toward the world
            // origin before a real target is chosen.
            transform.up = targetPosition - (Vector2)transform.position;
            NewRandomTarget();
        }

        // Update is called once per frame
        private void Update()
        {
            if (rotating)
            {
                rotating = !Rotate();
                return;
            }

            // MoveTowards returns the target exactly once it is within reach, so exact equality is
            // reached. The target's z of zero must match as well.
            if (transform.position.Equals(targetPosition))
            {
                NewRandomTarget();
                rotating = true;
                return;
            }

            transform.position =
                Vector2.MoveTowards(transform.position, targetPosition, Time.deltaTime * 1.8f);
        }

        private bool Rotate()
        {
            var dif = targetPosition - (Vector2)transform.position;
            var targetRot = Quaternion.AngleAxis(Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg - 90,
                Vector3.forward);
            transform.rotation = Quaternion.RotateTowards(
                transform.rotation,
                targetRot,
                Time.deltaTime * 100
            );

            // A dot product above 0.999999 means the AVA is within about 0.08 degrees of the
            // target direction.
            return Vector3.Dot(dif.normalized, transform.up) > .999999f;
        }
        
        private void NewRandomTarget()
        {
            targetPosition = worldInfo.GetRandomPositionOnMap();
        }
    }
}
