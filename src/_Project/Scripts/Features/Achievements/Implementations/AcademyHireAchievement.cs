/*
 * A one-step achievement. After a load it listens for manager hires unless it is already at max
 * level. The first Academy hire raises Level by one, reports the unlock and stops listening.
 */
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Features.Managers.UI;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class AcademyHireAchievement : AbstractAchievement
    {
        public override void OnLoad()
        {
            if (IsMaxLevel) return;
            
            ManagerMenuController.OnHireManagerEvent += OnHireManager;
        }

        private void OnDestroy()
        {
            ManagerMenuController.OnHireManagerEvent -= OnHireManager;
        }

        private void OnHireManager(ManagerType managerType, ManagerModel managerModel)
        {
            if (managerType is not ManagerType.Academy) return;
            
            Level++;
            AchievementUnlocked();
            // Unsubscribing here keeps later Academy hires from raising Level again.
            ManagerMenuController.OnHireManagerEvent -= OnHireManager;
        }
    }
}
