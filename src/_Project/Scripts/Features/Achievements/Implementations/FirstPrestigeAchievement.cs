/*
 * Raises the achievement level by one when a prestige happens, unless it is already at max level.
 * OnLoad does nothing, because the prestige callback drives the whole achievement.
 */
using _Project.Scripts.Features.Prestige;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class FirstPrestigeAchievement : AbstractAchievement, IPrestigeable
    {
        public override void OnLoad()
        {
        }

        public void OnPrestige()
        {
            if (IsMaxLevel)
            {
                return;
            }

            Level++;
            AchievementUnlocked(-1);
        }
    }
}
