/*
 * Drives one achievement pop-up. SetAchievement fills in the icon and text and records the start
 * time and lifetime. Update moves a slider from 0 to 1 over that lifetime, and a click on the
 * pop-up destroys it.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Achievements.UI
{
    public class AchievementDropdownController : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private Slider timeToDestroySlider;
        [SerializeField] private ScriptableObjects.Resources.Menus.MenuSO achievementMenuSo;

        private float startTime;
        private float destroySeconds;
    
        public void SetAchievement(AbstractAchievement achievement, int achievementLevel, float idleTime)
        {
            startTime = Time.time;
            destroySeconds = idleTime;
            // Level 1 shows the icon from entry 0, and GetIcon also maps level 0 to entry 0.
            icon.sprite = achievement.AchievementSO.GetIcon(achievementLevel - 1);
            var hasMultipleLevels = achievement.MaxLevel > 1;
            // Multi-level achievements read like "Title (2/5)". The title is written into the
            // description text.
            description.text = hasMultipleLevels
                ? $"{achievement.AchievementSO.GetTitle(achievementLevel)} ({achievementLevel}/{achievement.MaxLevel})"
                : achievement.AchievementSO.GetTitle(achievementLevel);
        }

        private void Update()
        {
            // With a 5-second lifetime, 2.5 seconds gone gives 0.5. Clamp01 holds the slider at 1
            // once the lifetime has passed.
            var progress = Mathf.Clamp01((Time.time - startTime) / destroySeconds);
            timeToDestroySlider.value = progress;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Destroy(gameObject);
        }

        public void OnAchievementButtonClicked()
        {
            var menuManager = FindObjectOfType<UIScripts.Menus.MenuManager>();
            // Opens the achievement menu through the first MenuManager found in the scene.
            menuManager.OpenMenu(achievementMenuSo, true);
        }
    }
}
