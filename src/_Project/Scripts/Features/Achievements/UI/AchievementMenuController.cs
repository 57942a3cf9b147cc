/*
 * Builds the achievement grid each time the menu is enabled and destroys it on disable, so every
 * opening shows current levels. Secret achievements stay hidden until their level is above 0.
 */
using System.Linq;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.UI
{
    public class AchievementMenuController : MonoBehaviour
    {
        [SerializeField] public Transform content;
        [SerializeField] public GameObject rowPrefab;
        [SerializeField] public GameObject entryPrefab;

        private AchievementManager achievementManager;

        private void Awake()
        {
            achievementManager = FindObjectOfType<AchievementManager>();
        }

        private void OnEnable()
        {
            var row = Instantiate(rowPrefab, content);
            foreach (var achievement in achievementManager.Achievements.Values.Where(achievement => !achievement.AchievementSO.secret || achievement.Level != 0))
            {
                // A new row starts once the current row holds 11 children, so the 12th entry opens
                // a second row. The count includes any children the row prefab already has.
                if (row.transform.childCount >= 11)
                {
                    row = Instantiate(rowPrefab, content);
                }
                var entry = Instantiate(entryPrefab, row.transform);
                var entryController = entry.GetComponent<AchievementMenuEntryController>();
                entryController.SetAchievement(achievement);
            }
        }

        private void OnDisable()
        {
            content.DestroyAllChildren();
        }
    }
}
