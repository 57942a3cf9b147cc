/*
 * A single tutorial popup that shows a step's title and description, fills a countdown bar, and
 * destroys itself after destroyAfterSeconds, or earlier on the close button or any click on it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Tutorial
{
    public class TutorialNotificationController : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private int destroyAfterSeconds = 60;
        
        [SerializeField] private Image background;
        [SerializeField] private Sprite goldBackground;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private Slider timeToDestroySlider;

        private float startTime;

        /// <summary>
        /// The countdown starts at instantiation, which comes before SetContent is called on the
        /// new popup.
        /// </summary>
        private void Awake()
        {
            startTime = Time.time;
            
            StartCoroutine(DestroyAfterSeconds());
        }

        private IEnumerator DestroyAfterSeconds()
        {
            yield return new WaitForSeconds(destroyAfterSeconds);
            Destroy(gameObject);
        }

        public void SetContent(TutorialStep tutorialStep)
        {
            // An empty or null title falls back to a default greeting; the description is used as
            // given.
            title.text = string.IsNullOrEmpty(tutorialStep.Title) ? "Hi there!" : tutorialStep.Title;
            description.text = tutorialStep.Description;

            // Only gold steps change the sprite; all others keep the prefab's background.
            if (tutorialStep.Gold)
            {
                background.sprite = goldBackground;
            }
        }
     

        private void Update()
        {
            // Fills from 0 to 1 over the popup's lifetime. With 60 s, after 15 s the bar reads
            // 0.25; Clamp01 holds it at 1 if a frame lands past the end.
            float currentValue = Mathf.Clamp01((Time.time - startTime) / destroyAfterSeconds);
            timeToDestroySlider.value = currentValue;
        }

        public void OnCloseButtonClicked()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Any pointer click on the popup closes it, not only the close button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            Destroy(gameObject);
        }
    }
}
