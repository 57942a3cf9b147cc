/*
 * Tests location changes and unlocks, the in-game minute timer and the number notations, most of
 * them across a save and a later load. Each save test builds the save pieces with SaveScene and
 * steps one frame so the save manager loads. It then acts, saves, resets the world and builds the
 * same pieces again to see what was kept. SavedGame reads the written slot back by decoding its
 * Base64 text into JSON. FreshWorld from IdlePlay runs first, so each test has its own data folder
 * and uses save slot 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Locations;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.UIScripts.Menus.SettingsMenu;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Tests.Idle.IdlePlay;

namespace Tests.Idle
{
    public class IdleCoreTests
    {
        /// <summary>
        /// The save pieces as the main scene joins them: one object with the instance manager,
        /// the save manager, the saveables and their SaveableEntity. The save manager loads in its
        /// Start, on the first frame.
        /// </summary>
        private static GameObject SaveScene(params Type[] saveables)
        {
            var gameManager = new GameObject("GameManager");
            gameManager.AddComponent<GameInstanceManager>();
            // The override turns the autosave notification setting off by default for these
            // scenes.
            var settings = gameManager.AddComponent<GameplaySettingsManager>()
                .Set("overrideDefaultState", new List<IdObject<SettingId, bool>>
                {
                    new(SettingId.AutosaveNotifications, false)
                });
            gameManager.AddComponent<InGameConsoleManager>();
            // The save manager gets these settings through its field directly.
            gameManager.AddComponent<SaveManager>().Set("gameplaySettingsManager", settings);
            foreach (var saveable in saveables) gameManager.AddComponent(saveable);
            gameManager.AddComponent<SaveableEntity>();
            return gameManager;
        }

        /// <summary>
        /// Reads slot 1's file under the folder's SaveData directory. The file holds Base64 text of
        /// UTF-8 JSON, so it is decoded before parsing, and reading throws if the slot was never
        /// written.
        /// </summary>
        private static JObject SavedGame(string folder)
        {
            var text = File.ReadAllText(Path.Combine(folder, "SaveData", "Save1.dat"));
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(text)));
        }

        [Fact]
        public void TeleportChangesTheActiveLocationAndItsDustAndIsKeptBySaveAndLoad()
        {
            FreshWorld();
            var locations = SaveScene(typeof(LocationManager)).GetComponent<LocationManager>();
            Host.Step();
            Assert.Equal(LocationId.Home, locations.ActiveLocation);
            Assert.Equal(new[] { DustTypeId.CommonDust, DustTypeId.Dirt }, locations.ActiveLocationDustTypeIds);

            var changes = new List<(LocationId, LocationId)>();
            locations.OnLocationChangedEvent += (from, to) => changes.Add((from, to));
            // Teleport raises OnLocationChangedEvent once with the old and new location, before
            // the asserts below read the new state.
            locations.Teleport(LocationId.Neighbour);

            Assert.Equal(new[] { (LocationId.Home, LocationId.Neighbour) }, changes);
            Assert.Equal(LocationId.Neighbour, locations.ActiveLocation);
            Assert.Equal(new[] { DustTypeId.Dirt, DustTypeId.SandDust }, locations.ActiveLocationDustTypeIds);
            // Save(true) returns whether the write succeeded. The save manager is looked up in the
            // scene because SaveScene returns only the game object.
            Assert.True(UnityEngine.Object.FindObjectOfType<SaveManager>().Save(true));

            // A new session on the same save.
            Host.Reset();
            // The rebuilt pieces load on their first frame, so the step below must run before the
            // location is read back.
            var loaded = SaveScene(typeof(LocationManager)).GetComponent<LocationManager>();
            Host.Step();
            Assert.Equal(LocationId.Neighbour, loaded.ActiveLocation);
            Assert.Equal(new[] { DustTypeId.Dirt, DustTypeId.SandDust }, loaded.ActiveLocationDustTypeIds);
        }

        [Fact]
        public void UnlockedLocationsSurviveSaveAndLoad()
        {
            FreshWorld();
            var locations = SaveScene(typeof(LocationManager)).GetComponent<LocationManager>();
            Host.Step();
            // A fresh save has only Home unlocked, and sand dust is not available until Neighbour
            // is.
            Assert.Equal(new[] { LocationId.Home }, locations.GetUnlockedLocations());
            Assert.DoesNotContain(DustTypeId.SandDust, locations.AvailableDusts);

            // Buying a location shop item, as the location shop does: its purchase action records
            // the location, the purchase event unlocks it.
            new UpgradeItem(LocationId.Neighbour)
            {
                // A cap of one level allows the single Purchase call below.
                MaxLevel = 1,
                PurchaseAction = () => locations.HasBeenUnlockedLocations.Add(LocationId.Neighbour)
            }.Purchase();
            Assert.Equal(new[] { LocationId.Home, LocationId.Neighbour }, locations.GetUnlockedLocations());
            Assert.Contains(DustTypeId.SandDust, locations.AvailableDusts);
            UnityEngine.Object.FindObjectOfType<SaveManager>().Save(true);

            Host.Reset();
            var loaded = SaveScene(typeof(LocationManager)).GetComponent<LocationManager>();
            Host.Step();
            Assert.Equal(new[] { LocationId.Home, LocationId.Neighbour }, loaded.GetUnlockedLocations());
            Assert.Contains(LocationId.Neighbour, loaded.HasBeenUnlockedLocations);
            Assert.Contains(DustTypeId.SandDust, loaded.AvailableDusts);
            // Unlocking does not move the player: the active location after the load is still
            // Home.
            Assert.Equal(LocationId.Home, loaded.ActiveLocation);
        }

        [Fact]
        public void OnMinuteFiresOncePerGameMinuteAndAutosaves()
        {
            var folder = FreshWorld();
            SaveScene(typeof(GameTimeTracker));
            var minutes = 0;
            Action countMinute = () => minutes++;
            GameTimeTracker.OnMinute += countMinute;
            try
            {
                // At 59.5 seconds no minute has passed and no save file exists, so nothing is
                // written before the first minute.
                Host.Run(59.5f);
                Assert.Equal(0, minutes);
                Assert.False(File.Exists(Path.Combine(folder, "SaveData", "Save1.dat")));

                // One more second crosses the 60-second mark, giving one OnMinute and an autosave
                // with InGameTime 60 under Instances/Main/Time.
                Host.Run(1f);
                Assert.Equal(1, minutes);
                Assert.Equal(60, (long)SavedGame(folder)["Instances"]["Main"]["Time"]["InGameTime"]);

                // Another 60 seconds, 120.5 in all, gives the second minute and an autosave with
                // 120.
                Host.Run(60f);
                Assert.Equal(2, minutes);
                Assert.Equal(2, GameTimeTracker.InGameTimeMinutes);
                Assert.Equal(120, (long)SavedGame(folder)["Instances"]["Main"]["Time"]["InGameTime"]);
            }
            finally
            {
                // OnMinute is static, so the handler is removed to keep it from counting in later
                // tests.
                GameTimeTracker.OnMinute -= countMinute;
            }
        }

        [Fact]
        public void EachNumberNotationFormatsSmallThousandsAndHugeNumbers()
        {
            FreshWorld();
            // The invariant culture makes '.' the decimal separator, so the expected strings hold
            // on any machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var gameManager = new GameObject("GameManager");
            var settings = gameManager.AddComponent<GameplaySettingsManager>();
            gameManager.AddComponent<NumberNotationManager>();

            var expected = new Dictionary<NumberNotationId, string[]>
            {
                { NumberNotationId.Scientific, new[] { "12", "1.5e3", "2.5e30" } },
                { NumberNotationId.Letters, new[] { "12", "1.5a", "2.5j" } },
                { NumberNotationId.ShortScale, new[] { "12", "1.5K", "2.5No" } },
            };
            foreach (var (id, texts) in expected)
            {
                // Switching the notation in the settings changes what
                // NumberNotationManager.Instance formats, as the per-notation expectations show.
                settings.SetNumberNotationId(id);
                // With N0, 12.4 shows as 12 under every notation; 1500 and 2.5e30 show each
                // notation's own scale.
                var actual = new[]
                {
                    NumberNotationManager.Instance.FormatNumber(12.4, "N0"),
                    NumberNotationManager.Instance.FormatNumber(1500, "N0"),
                    NumberNotationManager.Instance.FormatNumber(2.5e30, "N0")
                };
                Assert.Equal(texts, actual);
            }
        }
    }
}
