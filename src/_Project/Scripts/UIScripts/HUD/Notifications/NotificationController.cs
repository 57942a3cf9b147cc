/*
 * Drives one notification: its text, a slider that fills from 0 to 1 over its lifetime,
 * click-to-dismiss, and alpha fades of the listed graphics. SetNotification must run first,
 * because Update divides the elapsed time by the stored duration. Fade is a coroutine that the
 * owner yields on. It sets every graphic to the starting alpha, steps them all each frame and
 * finally snaps them to the target alpha.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.HUD.Notifications
{
    public class NotificationController : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private TextMeshProUGUI notification;
        [SerializeField] private Slider timeToDestroySlider;
        [SerializeField] private List<Graphic> graphicsToFade;
        
        private float startTime;
        private float destroySeconds;
        
        public void SetNotification(string text, float idleTime)
        {
            startTime = Time.time;
            destroySeconds = idleTime;
            notification.text = text;
        }
        
        private void Update()
        {
            // Example: with destroySeconds 4 and 1 second elapsed the value is 0.25; after 4
            // seconds it stays at 1.
            float elapsedFraction = Mathf.Clamp01((Time.time - startTime) / destroySeconds);
            timeToDestroySlider.value = elapsedFraction;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // After a click dismisses it, Fade stops once its graphics are destroyed or the object
            // is null, and the manager skips destroying it again.
            Destroy(gameObject);
        }
        
        public IEnumerator Fade(bool fadeIn, GameObject notificationGO, float fadeSpeedMultiplier)
        {
            if (notificationGO == null || graphicsToFade.Count == 0)
            {
                yield break;
            }
            
            // If fading in, start with alpha 0, else start with alpha 1
            foreach (Graphic graphic in graphicsToFade)
            {
                Color color = graphic.color;
                color.a = fadeIn ? 0 : 1;
                graphic.color = color;
            }

            bool stillFading = true;
            while (stillFading)
            {
                // Check if any graphic was destroyed, if so, stop fading, because graphic needs Transform
                if (graphicsToFade.Any(graphic => graphic.IsDestroyed()))
                {
                    yield break;
                }
                
                foreach (Graphic graphic in graphicsToFade)
                {
                    // Adjust graphic alpha
                    Color color = graphic.color;
                    // Alpha changes by deltaTime times the multiplier each frame, so at multiplier
                    // 2 a full fade takes about half a second.
                    color.a += (fadeIn ? 1 : -1) * Time.deltaTime * fadeSpeedMultiplier;
                    graphic.color = color;
                    
                    // If fading in, stop when alpha is 1, else stop when alpha is 0
                    if (fadeIn ? color.a >= 1f : color.a <= 0f)
                    {
                        // The loop ends once any graphic reaches the target; the loop below then
                        // sets the exact final alpha on all of them.
                        stillFading = false;
                    }
                }

                yield return null;
            }
            
            // Ensure the final alpha value is exactly as specified
            foreach (Graphic graphic in graphicsToFade)
            {
                Color color = graphic.color;
                color.a = fadeIn ? 1 : 0;
                graphic.color = color;
            }
        }
    }
}
