/*
 * Drives one AVA: it turns toward a random map point, moves straight to it, then picks another
 * point and turns again. Awake caches the transform and finds WorldInfo and GameStats on the
 * GameManager object. Start picks the first target, faces it at once and applies the stats.
 * UpdateProperties copies scale and speeds from the stats whenever it is called.
 */
using _Project.Scripts.Logic;
using UnityEngine;

namespace _Project.Scripts.AVA
{
    public class AVAScript : MonoBehaviour
    {
        private WorldInfo worldInfo;
        private GameStats gameStats;

        private Vector2 targetPosition;
        /// <summary>
        /// Hides the inherited transform and is set only in Awake, which is why OnDrawGizmos reads
        /// base.transform.
        /// </summary>
        private Transform transform;

        private bool rotating = true;
        private float movementSpeed = 1.8f;
        private float rotationSpeed = 100;

        private void Awake()
        {
            transform = base.transform;
            var gameManager = GameObject.Find("GameManager");
            worldInfo = gameManager.GetComponent<WorldInfo>();
            gameStats = gameManager.GetComponent<GameStats>();
        }

        private void Start()
        {
            NewRandomTarget();
            // Facing the target here lets the first Rotate in Update report alignment almost at
            // once.
            transform.up = targetPosition - (Vector2) transform.position;
            UpdateProperties();
        }

        private void Update()
        {
            if (rotating)
            {
                rotating = !Rotate();
                return;
            }

            if (transform.position.Equals(targetPosition))
            {
                NewRandomTarget();
                rotating = true;
                return;
            }

            // MoveTowards never overshoots, so the AVA lands exactly on the target and the
            // equality check above then picks a new one.
            transform.position = Vector2.MoveTowards(transform.position, targetPosition, movementSpeed * Time.deltaTime);
        }

        public void UpdateProperties()
        {
            transform.localScale = new Vector3(gameStats.AVAStats.Scale, gameStats.AVAStats.Scale, 0);
            movementSpeed = gameStats.AVAStats.Speed;
            rotationSpeed = gameStats.AVAStats.RotationSpeed;
        }

        private bool Rotate()
        {
            var direction = targetPosition - (Vector2) transform.position;
            // Subtracting 90 aligns transform.up with the direction. For a direction of (1,0),
            // Atan2 gives 0°, so the rotation is -90° about z, which turns up (0,1) into (1,0).
            var lookRotation = Quaternion.AngleAxis(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, Time.deltaTime * rotationSpeed);
            var dot = Vector3.Dot(direction.normalized, transform.up);
            // 0.999999 is the cosine of about 0.08 degrees, so turning stops once the AVA faces
            // the target within that angle.
            return dot > 0.999999f;
        }

        private void NewRandomTarget()
        {
            targetPosition = worldInfo.GetRandomPositionOnMap();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            var position = base.transform.position;
            var upVector = base.transform.up;
            Gizmos.DrawLine(position, position + upVector);
        }
    }
}
