/*
 * Shows the HUD exclamation mark while any achievement held by the assigned AchievementManager has
 * unclaimed rewards, and hides it when the menu with Id "Achievements" is opened. Level-ups,
 * reward claims and save loads each call the base UpdateExclamation, which builds the pending list
 * with GetAvailableItemsString and sets visibility from it.
 */
using System.Linq;
using _Project.Scripts.Features.Achievements;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.ExclamationController
{
    internal class ExclamationAchievementController : ExclamationController
    {
        [SerializeField] private AchievementManager achievementManager;

        /// <summary>
        /// The handlers go on static events, so OnDestroy must remove them or a destroyed
        /// controller would still be called.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            AbstractAchievement.OnAnyAchievementLevelUp += OnAnyAchievementLevelUp;
            AbstractAchievement.OnAnyAchievementRewardsClaimed += OnAnyAchievementRewardsClaimed;
            Persistence.SaveManager.OnLoadEvent += OnLoad;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AbstractAchievement.OnAnyAchievementLevelUp -= OnAnyAchievementLevelUp;
            AbstractAchievement.OnAnyAchievementRewardsClaimed -= OnAnyAchievementRewardsClaimed;
            Persistence.SaveManager.OnLoadEvent -= OnLoad;
        }

        protected override void OnMenuOpened(MenuSO menuSo)
        {
            if (menuSo == null || menuSo.Id != "Achievements") 
                return;
            SetExclamationVisibility(false);
        }

        private void OnLoad()
        {
            UpdateExclamation();
        }

        private void OnAnyAchievementRewardsClaimed(AbstractAchievement achievement)
        {
            UpdateExclamation();
        }

        private void OnAnyAchievementLevelUp(AbstractAchievement achievement, int level)
        {
            UpdateExclamation();
        }

        /// <summary>
        /// Each pending achievement becomes its id followed by its level, so id "A" at level 3
        /// gives "A3". An empty result means nothing is left to claim.
        /// </summary>
        protected override string GetAvailableItemsString()
        {
            var achievementsList = achievementManager.Achievements.Values
                .Where(achievement => achievement.HasUnclaimedRewards())
                .Select(achievement => achievement.AchievementSO.AchievementId + achievement.Level.ToString())
                .ToList();
            return string.Join(", ", achievementsList);
        }
    }
}
