/*
 * Flies a UI image from a start point toward a target, spinning it, speeding it up as it closes in
 * and fading it once it is near. The spawner calls SetPositions, SetImage and optionally
 * SetSoundEffect right after instantiating it, and Update then moves it every frame. On arrival it
 * fires EntityDestroyedAction, destroys its GameObject and plays the sound if one was set.
 */
using System;
using _Project.Scripts.SoundScripts;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.PrestigeMenu
{
    public class AnimatedWellEntity : MonoBehaviour
    {
        [FormerlySerializedAs("dustImage")] [SerializeField] private Image image;

        [SerializeField] private float fadeDistance = 2;
        [SerializeField] private float destroyDistance = 0.5f;
        [SerializeField] private float fadeSpeed = 2.0f;
        [SerializeField] private float speed = 2.0f;
        [SerializeField] private float rotationSpeed = 100;
        [SerializeField] private float acceleration = 1; 

        private Vector3 endPosition;
        private AbstractSoundEffectPlayer soundEffect;
        
        public Action EntityDestroyedAction;
        
        private void Update()
        {
            var currentTransform = transform;
            var distance = Vector3.Distance(currentTransform.position, endPosition);
            var color = image.color;

            // Destroy is deferred to the end of the frame, so the callback and the sound still run
            // after it.
            if (distance <= destroyDistance)
            {
                EntityDestroyedAction?.Invoke();
                Destroy(gameObject);
                if (soundEffect != null)
                    soundEffect.Play();
                return;
            }
            
            if (distance < fadeDistance)
            {
                color.a -= Time.deltaTime * fadeSpeed;
                image.color = color;
            }

            currentTransform.Rotate(0, 0, Time.deltaTime * rotationSpeed);
            var currentPosition = currentTransform.position;
            // The step grows as the distance shrinks: with speed 2 and acceleration 1, at distance
            // 3 it moves 0.5 units per second, and at distance 0 it moves 2.
            var currentSpeed = Time.deltaTime * speed * (acceleration / (distance + 1));
            currentPosition = Vector2.MoveTowards(currentPosition, endPosition, currentSpeed);
            currentTransform.position = currentPosition;
        }

        public void SetSoundEffect(AbstractSoundEffectPlayer soundEffect)
        {
            this.soundEffect = soundEffect;
        }

        public void SetImage(Sprite sprite)
        {
            image.sprite = sprite;
        }

        public void SetPositions(Vector3 startPosition, Vector3 endPosition)
        {
            transform.position = startPosition;
            this.endPosition = endPosition;
        }
    }
}
