/*
 * Subscribes to social-button clicks on each load and raises Level by one on a Discord click. It
 * stays subscribed after reaching max level, but the handler's check then ignores every click.
 */
using _Project.Scripts.UIScripts.Menus;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class ClickDiscordAchievement : AbstractAchievement
    {
        public override void OnLoad()
        {
            SocialsButtonManager.OnSocialButtonClicked += OnSocialButtonClicked;
        }

        private void OnDestroy()
        {
            SocialsButtonManager.OnSocialButtonClicked -= OnSocialButtonClicked;
        }

        private void OnSocialButtonClicked(SocialsButtonManager.SocialPlatform platform)
        {
            if (IsMaxLevel || platform != SocialsButtonManager.SocialPlatform.Discord) return;
            Level++;
            AchievementUnlocked();
        }
    }
}
