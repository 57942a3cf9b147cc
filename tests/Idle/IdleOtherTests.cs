using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Achievements;
using _Project.Scripts.Features.Achievements.Implementations;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.Features.DailyReward;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.OfflineRewards;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.UIScripts.Numbers;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Idle
{
    public class IdleOtherTests
    {
        /// <summary>
        /// A fresh world with its save folder in a new temp folder.
        /// </summary>
        private static void NewWorld()
        {
            Host.Reset();
            var folder = Path.Combine(Path.GetTempPath(), "idleother-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Host.PersistentDataPath = folder;
            SaveFileIO.SaveId = 1;
        }

        /// <summary>
        /// Builds the scene as Unity does: fields are wired before any Awake runs.
        /// </summary>
        private static void LoadScene(Action build)
        {
            Host.RegisterScene("MainScene", build);
            SceneManager.LoadScene("MainScene");
        }

        [Fact]
        public void OfflineRewardScreenShowsTheDustEarnedWhileAway()
        {
            NewWorld();
            var dust = ScriptableObject.CreateInstance<DustSO>();
            dust.dustTypeId = DustTypeId.CommonDust;
            dust.unlocked = true;
            var menuPrefab = Host.Prefab("OfflineRewardsMenu");
            var timeAwayText = Host.Prefab("TimeAway", menuPrefab.transform).AddComponent<TextMeshProUGUI>();
            var rewardsText = Host.Prefab("Rewards", menuPrefab.transform).AddComponent<TextMeshProUGUI>();
            menuPrefab.AddComponent<OfflineRewardsMenuController>()
                .Set("timeAwayText", timeAwayText)
                .Set("rewardsText", rewardsText);
            var menuSO = ScriptableObject.CreateInstance<MenuSO>().Set("Id", "OfflineRewards").Set("Prefab", menuPrefab);

            OfflineRewardsManager offlineRewards = null;
            GameStats gameStats = null;
            LoadScene(() =>
            {
                var gameManager = new GameObject("GameManager");
                gameManager.AddComponent<GameplaySettingsManager>();
                gameManager.AddComponent<NumberNotationManager>();
                var quantityManager = gameManager.AddComponent<QuantityManager>();
                var dustManager = gameManager.AddComponent<DustManager>();
                dustManager.DustTypes = new List<DustSO> { dust };
                gameStats = gameManager.AddComponent<GameStats>().Set("MaxOfflineTimeMinutes", 90);
                var menuManager = gameManager.AddComponent<MenuManager>()
                    .Set("menuParent", new GameObject("Canvas").transform)
                    .Set("quantityManager", quantityManager);
                offlineRewards = gameManager.AddComponent<OfflineRewardsManager>()
                    .Set("gameStats", gameStats)
                    .Set("dustManager", dustManager)
                    .Set("menuManager", menuManager)
                    .Set("dustTimeCalculator", gameManager.AddComponent<DustTimeCalculator>())
                    .Set("managersManager", gameManager.AddComponent<ManagersManager>())
                    .Set("locationManager", gameManager.AddComponent<LocationManager>());
                offlineRewards.offlineRewardsMenuSO = menuSO;
            });
            Host.Step();

            // Common dust at 60 particle lumps and 60/7 lumps a minute, no helpers: offline pays 3%
            // of that, about 2.057 lumps a minute.
            gameStats.ComputedDustStats[DustTypeId.CommonDust] = new DustStats
            {
                ParticleSpawnAmount = 10, ParticlesPerLump = 5, ParticleSpawnRate = 2, ParticlesVacuumedMultiplier = 1,
                LumpSpawning = true, LumpSpawnRate = 7, LumpVacuumedMultiplier = 1
            };
            // The save says the last session was saved 2 hours ago, of which the game pays at most
            // 90 minutes; then the stats are computed, as after every load (computing them for
            // real needs every shop).
            offlineRewards.RestoreState(JToken.FromObject(new { LastLogoutTime = DateTime.UtcNow.AddHours(-2) }));
            ((Delegate)typeof(GameStats).GetField(nameof(GameStats.OnGameStatComputeEvent), BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null)).DynamicInvoke();

            var menu = UnityEngine.Object.FindObjectOfType<OfflineRewardsMenuController>();
            Assert.NotNull(menu);
            Assert.Contains("1h 30m", menu.transform.Find("TimeAway").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal($"{dust.Name}: 185.14 <sprite name=\"CommonDustFontIcon\">",
                menu.transform.Find("Rewards").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(185.143, dust.StoredLumps, 3);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void DiscordButtonClickCompletesTheDiscordAchievementOnly()
        {
            NewWorld();
            ClickDiscordAchievement discord = null;
            ClickRedditAchievement reddit = null;
            LoadScene(() =>
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                var gameManager = new GameObject("GameManager");
                gameManager.AddComponent<CurrencyManager>();
                gameManager.AddComponent<SaveManager>();
                var achievements = new GameObject("Achievements");
                achievements.transform.SetParent(gameManager.transform);
                achievements.AddComponent<AchievementManager>();
                discord = Achievement<ClickDiscordAchievement>(achievements, AchievementId.ClickDiscord);
                reddit = Achievement<ClickRedditAchievement>(achievements, AchievementId.ClickReddit);

                var socials = new GameObject("Socials").AddComponent<SocialsButtonManager>();
                new GameObject("DiscordButton").AddComponent<Button>().onClick.AddListener(socials.OnDiscordButtonClicked);
            });
            // The save manager loads on the first frame; the achievements start listening at its
            // end.
            Host.Step(2);

            var output = new StringWriter();
            Host.Out = output;
            try
            {
                Assert.True(Host.Click("DiscordButton"));
            }
            finally
            {
                Host.Out = Console.Out;
            }

            Assert.True(discord.IsMaxLevel);
            Assert.True(discord.HasUnclaimedRewards());
            Assert.Equal(0, reddit.Level);
            Assert.Contains("[open url] https://example.com/discord", output.ToString());
            Assert.Empty(Host.Errors);
        }

        private static T Achievement<T>(GameObject parent, AchievementId id) where T : AbstractAchievement
        {
            var go = new GameObject(id.ToString());
            go.transform.SetParent(parent.transform);
            var achievement = go.AddComponent<T>();
            achievement.AchievementSO = ScriptableObject.CreateInstance<AchievementSO>();
            achievement.AchievementSO.AchievementId = id.ToString();
            achievement.AchievementSO.AchievementLevelInfos = new List<AchievementSO.AchievementLevelInfo> { new() { tokenReward = 5 } };
            return achievement;
        }

        [Fact]
        public void DailyRewardDateSurvivesSaveAndLoad()
        {
            NewWorld();
            var claimed = DateTime.UtcNow;
            var daily = DailyRewardScene();
            // Nothing in the game claims the reward yet; the claim date is set as a claim would.
            daily.Set("LastRewardDate", claimed);
            Host.Step();
            Assert.True(UnityEngine.Object.FindObjectOfType<SaveManager>().Save(true));

            // A new session on the same save: the reward stays claimed until the next midnight.
            Host.Reset();
            var loaded = DailyRewardScene();
            Host.Step();
            Assert.False(loaded.CanClaimReward);
            Assert.InRange(loaded.MinutesUntilNextReward, 0, (int)(claimed.Date.AddDays(1) - claimed).TotalMinutes);
            Assert.Null(GameObject.Find("DailyRewardButton"));
            Assert.Empty(Host.Errors);
        }

        private static DailyRewardManager DailyRewardScene()
        {
            var button = new GameObject("DailyRewardButton");
            var gameManager = new GameObject("GameManager");
            gameManager.AddComponent<GameInstanceManager>();
            gameManager.AddComponent<SaveManager>();
            var daily = gameManager.AddComponent<DailyRewardManager>().Set("dailyRewardMenuButton", button);
            gameManager.AddComponent<SaveableEntity>();
            return daily;
        }
    }
}
