using System.Collections;
using System.Collections.Generic;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.UI
{
    /// <summary>
    /// Shows one achievement pop-up at a time and queues the rest in arrival order.
    /// </summary>
    public class AchievementDropdownManager : MonoBehaviour
    {
        [SerializeField] private float idleTime = 5f;
        [SerializeField] private GameObject achievementDropdownPrefab;
        [SerializeField] private Transform holder;
        
        private readonly Queue<(AbstractAchievement, int achievementLevel)> queue = new();
        
        private void Awake()
        {
            AbstractAchievement.OnAnyAchievementLevelUp += OnAnyAchievementLevelUp;
        }

        private void OnDestroy()
        {
            AbstractAchievement.OnAnyAchievementLevelUp -= OnAnyAchievementLevelUp;
        }

        private void OnAnyAchievementLevelUp(AbstractAchievement achievement, int level)
        {
            ShowDropdown((achievement, level));
        }

        private void ShowDropdown((AbstractAchievement Achievement, int achievementLevel) achievement)
        {
            // Any child in the holder means a pop-up is already showing, so this one waits in the
            // queue.
            if (holder.childCount > 0)
            {
                queue.Enqueue(achievement);
                return;
            }
            var dropdown = Instantiate(achievementDropdownPrefab, holder);
            var controller = dropdown.GetComponent<AchievementDropdownController>();
            var animator = dropdown.GetComponent<Animator>();
            // The bar lasts as long as the intro animation's state plus idleTime.
            controller.SetAchievement(achievement.Achievement, achievement.achievementLevel, animator.GetCurrentAnimatorStateInfo(0).length + idleTime);
            StartCoroutine(ShowDropdownCoroutine(animator));
        }

        private IEnumerator ShowDropdownCoroutine(Animator animator)
        {
            // A pop-up destroyed by a click leaves the animator null, which ends the wait early.
            // Otherwise normalizedTime, counted in loops, times the state's length gives seconds,
            // so it closes as the bar ends, after the state's length plus idleTime.
            yield return new WaitUntil(() => animator == null || animator.GetCurrentAnimatorStateInfo(0).normalizedTime * animator.GetCurrentAnimatorStateInfo(0).length >= animator.GetCurrentAnimatorStateInfo(0).length + idleTime);
            // Clears the holder so its childCount drops to zero for the next pop-up.
            holder.DestroyAllChildren();
            
            // Little cheat to make sure we wait for the destroy to actually happen.
            yield return new WaitForEndOfFrame();
            
            if (queue.Count > 0)
            {
                ShowDropdown(queue.Dequeue());
            }
        }
    }
}
