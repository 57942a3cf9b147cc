/*
 * Unlocks once igpShopManager reports HasExpertPack. OnLoad checks the flag now. Otherwise it
 * rechecks on every game stat compute event and stops listening after the unlock.
 */
using _Project.Scripts.Logic;
using _Project.Scripts.Shops.Manager.IGP;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class OwnExpertAchievement : AbstractAchievement
    {
        [SerializeField] private IGPShopManager igpShopManager;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            if (igpShopManager.HasExpertPack)
            {
                Level++;
                AchievementUnlocked(-1);
            }
            else
            {
                // No purchase event is used. The flag is read again each time GameStats raises its
                // compute event.
                GameStats.OnGameStatComputeEvent += OnGameStatCompute;
            }
        }

        private void OnDestroy()
        {
            GameStats.OnGameStatComputeEvent -= OnGameStatCompute;
        }

        private void OnGameStatCompute()
        {
            if (!igpShopManager.HasExpertPack)
            {
                return;
            }

            Level++;
            AchievementUnlocked(-1);
            GameStats.OnGameStatComputeEvent -= OnGameStatCompute;
        }
    }
}
