/*
 * Unlocks when a manager merge produces a six-star manager. Unless already at max level, it
 * subscribes to the static ManagersManager.OnManagersMerged on load. It unsubscribes after the
 * first match or when destroyed.
 */
using System.Collections.Generic;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.Models;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class SixStarManagerAchievement : AbstractAchievement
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

        private void OnManagersMerged(ManagerModel primaryManager, List<ManagerModel> discardedManagers, ManagerModel createdManager)
        {
            // Only the created manager's stars are checked; the primary and discarded managers are
            // ignored.
            if (createdManager.Manager.Stars != 6)
            {
                return;
            }

            Level++;
            AchievementUnlocked();
            ManagersManager.OnManagersMerged -= OnManagersMerged;
        }
    }
}
