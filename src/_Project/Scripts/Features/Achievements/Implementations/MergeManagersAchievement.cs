/*
 * Unlocks the first time any managers are merged. OnLoad subscribes only while the achievement is
 * below max level. The handler ignores the merge details, raises the level and unsubscribes, so
 * later merges have no effect.
 */
using System.Collections.Generic;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.Models;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class MergeManagersAchievement : AbstractAchievement
    {
        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            ManagersManager.OnManagersMerged += OnManagersMerged;
        }

        private void OnDestroy()
        {
            ManagersManager.OnManagersMerged -= OnManagersMerged;
        }

        private void OnManagersMerged(ManagerModel primaryManager, List<ManagerModel> discardedManagers,
            ManagerModel createdManager)
        {
            Level++;
            AchievementUnlocked(-1);
            ManagersManager.OnManagersMerged -= OnManagersMerged;
        }
    }
}
