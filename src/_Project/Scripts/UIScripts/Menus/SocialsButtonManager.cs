using System;
using JetBrains.Annotations;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus
{
    /// <summary>
    /// Behind the social buttons: a click opens the platform's link and tells the listeners (the
    /// click achievements) which platform it was.
    /// </summary>
    public class SocialsButtonManager : MonoBehaviour
    {
        public enum SocialPlatform
        {
            Discord,
            Reddit
        }

        public static event Action<SocialPlatform> OnSocialButtonClicked;

        [SerializeField] private string discordUrl = "https://example.com/discord";
        [SerializeField] private string redditUrl = "https://example.com/reddit";

        [UsedImplicitly]
        public void OnDiscordButtonClicked() => OpenSocial(SocialPlatform.Discord, discordUrl);

        [UsedImplicitly]
        public void OnRedditButtonClicked() => OpenSocial(SocialPlatform.Reddit, redditUrl);

        private static void OpenSocial(SocialPlatform platform, string url)
        {
            Application.OpenURL(url);
            OnSocialButtonClicked?.Invoke(platform);
        }
    }
}
