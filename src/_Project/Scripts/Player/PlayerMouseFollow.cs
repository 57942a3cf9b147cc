/*
 * Turns and moves the player object toward the mouse cursor on each physics step, and keeps a
 * saved running total of the distance travelled. Nothing happens while followMouse is off or the
 * cursor is outside the camera view. Otherwise the rotation eases toward the cursor angle and the
 * position steps toward the cursor's world point. Start must run first, since FixedUpdate reads
 * the camera, transform, start position and GameStats that it caches.
 */
using System;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Player
{
    public class PlayerMouseFollow : MonoBehaviour, ISaveable
    {
        
        public bool followMouse = true;
        public float rotationOffset;
        public float mouseMoveThreshold = 5;
        
        
        private GameStats gameStats;
        /// <summary>
        /// Hides the inherited transform property; Start fills it from base.transform, so later
        /// reads use this cached reference.
        /// </summary>
        private Transform transform;

        public delegate void PlayerMove(double changedBy, double total);

        public event PlayerMove OnPlayerMove;
        
        private bool inWindow;
        private Camera camera;
        public double DistanceMoved { get; private set; }
        
        private Vector3 lastMousePosition;
        private float objectTargetAngle;
        private Vector3 lastPosition;

        private void Start()
        {
            camera = Camera.main;
            lastMousePosition = Input.mousePosition;
            transform = base.transform;
            lastPosition = transform.position;
            gameStats = FindObjectOfType<GameStats>();
        }

        private void FixedUpdate()
        {
            if (!followMouse) return;
            var mousePosition = Input.mousePosition;
            var inWindowPosition = camera.ScreenToViewportPoint(mousePosition);

            inWindow = inWindowPosition is { x: >= 0f and <= 1f, y: >= 0f and <= 1f };

            if (!inWindow) return;
            // lastMousePosition only changes when this passes, so small cursor movements add up
            // until together they exceed mouseMoveThreshold pixels.
            if (Vector3.Distance(lastMousePosition, mousePosition) > mouseMoveThreshold)
            {
                var camPosition = camera.WorldToScreenPoint(transform.position);
                objectTargetAngle = Mathf.Atan2(mousePosition.y - camPosition.y, mousePosition.x - camPosition.x) *
                                    Mathf.Rad2Deg;
                lastMousePosition = mousePosition;
            }

            
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so each step lerps by
            // that step times PlayerRotationSpeed toward the cursor angle plus rotationOffset.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0, 0, objectTargetAngle + rotationOffset)),
                Time.deltaTime * gameStats.PlayerRotationSpeed);
            var destination = camera.ScreenToWorldPoint(mousePosition);
            destination.z = 0;
            
            var position = transform.position;
            var distance = Vector3.Distance(position, destination);
            // Speed is 50 times the remaining distance, capped at PlayerMovementSpeed, so the
            // object slows as it nears the cursor. Example: at 0.1 units away with a 0.02 s step
            // and a higher cap, the speed is 5 and the step is 0.1, so it arrives in one step.
            var movementSpeed = Time.deltaTime * Math.Min(distance * 50f, gameStats.PlayerMovementSpeed);
            transform.position = Vector3.MoveTowards(position, destination, movementSpeed);

            UpdateDistanceMoved();
        }

        private void UpdateDistanceMoved()
        {
            var thisPosition = transform.position;
            var distanceSinceLastFrame = Vector3.Distance(thisPosition, lastPosition);
            DistanceMoved += distanceSinceLastFrame;
            lastPosition = thisPosition;
            // Passes this step's distance and the new total; RestoreState sets the total without
            // raising this event.
            OnPlayerMove?.Invoke(distanceSinceLastFrame, DistanceMoved);
        }

        public string GetSaveSectionId()
        {
            return PlayerDataSectionId.DistanceMoved.ToString();
        }

        public JToken CaptureState()
        {
            var data = new PlayerModel
            {
                DistanceMoved = DistanceMoved
            };

            return JToken.FromObject(data);
        }

        public void RestoreState(JToken state)
        {
            var data = state.ToObject<PlayerModel>();
            DistanceMoved = data.DistanceMoved;
        }
        
        public struct PlayerModel
        {
            public double DistanceMoved { get; set; }
        }
    }
}
