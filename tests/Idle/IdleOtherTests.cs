/*
 * Tests two scene-level behaviours: clicking the Discord button completes only the Discord
 * achievement and opens its link, and a screen capture is written to disk before the camera draws
 * to the screen again. Both tests build their objects inside LoadScene, so fields are wired before
 * Awake, then advance frames through Host before acting. Achievement gives each achievement a
 * one-level data object with a token reward, under a shared parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _Project.Scripts.Features.Achievements;
using _Project.Scripts.Features.Achievements.Implementations;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Idle.IdlePlay;

namespace Tests.Idle
{
    public class IdleOtherTests
    {
        /// <summary>
        /// Builds the scene as Unity does: fields are wired before any Awake runs.
        /// </summary>
        private static void LoadScene(Action build)
        {
            // The build action is registered under the scene name, so loading that name runs it.
            Host.RegisterScene("MainScene", build);
            SceneManager.LoadScene("MainScene");
        }

        [Fact]
        public void DiscordButtonClickCompletesTheDiscordAchievementOnly()
        {
            FreshWorld();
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

            // Host.Out is swapped for a writer so the opened link can be read. It is restored in
            // finally even if the click assert fails.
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

            // The single level is finished by one click, so Discord is at max level with its
            // reward unclaimed, while Reddit stays at level 0.
            Assert.True(discord.IsMaxLevel);
            Assert.True(discord.HasUnclaimedRewards());
            Assert.Equal(0, reddit.Level);
            Assert.Contains("[open url] https://example.com/discord", output.ToString());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AScreenCaptureIsWrittenAndTheCameraDrawsToTheScreenAgain()
        {
            FreshWorld();
            Camera camera = null;
            ScreenCaptureScript capture = null;
            // A random file name keeps this capture apart from any earlier file.
            var name = "capture-" + Guid.NewGuid().ToString("N") + ".png";
            LoadScene(() =>
            {
                camera = new GameObject("Main Camera").AddComponent<Camera>();
                capture = new GameObject("Capture").AddComponent<ScreenCaptureScript>().Set("camera", camera).Set("fileName", name);
            });
            // The capture is looked for in _Project/Textures under the data path. CreateDirectory
            // makes sure that folder exists and returns it.
            var file = Path.Combine(Directory.CreateDirectory(Path.Combine(Application.dataPath, "_Project", "Textures")).FullName, name);

            capture.Capture();
            // 3.5 seconds of frames give the capture time to be written before the file is
            // checked.
            Host.Run(3.5f);

            Assert.True(File.Exists(file));
            File.Delete(file);
            // After capturing, the camera's target texture is cleared so it renders to the screen
            // again.
            Assert.Null(camera.targetTexture);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// One level with a token reward of 5 lets a single completion reach max level and leave an
        /// unclaimed reward.
        /// </summary>
        private static T Achievement<T>(GameObject parent, AchievementId id) where T : AbstractAchievement
        {
            var go = new GameObject(id.ToString());
            go.transform.SetParent(parent.transform);
            var achievement = go.AddComponent<T>();
            achievement.AchievementSO = ScriptableObject.CreateInstance<AchievementSO>();
            // The data object's id is the enum name as text.
            achievement.AchievementSO.AchievementId = id.ToString();
            achievement.AchievementSO.AchievementLevelInfos = new List<AchievementSO.AchievementLevelInfo> { new() { tokenReward = 5 } };
            return achievement;
        }
    }
}
