using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using _Project.Scripts.AVA;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Spawner.Chests;
using _Project.Scripts.Features.Spawner.Lumps;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.Statistics;
using _Project.Scripts.Features.Achievements;
using IdleGame.Example;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Idle.Start
{
    /// <summary>
    /// The idle game's jobs, each played from the start's scenes (examples/IdleGame) through the game's own
    /// buttons, keys and mouse, as a player of the typed start would.
    /// </summary>
    public class StartTests
    {
        // ---- playing ----

        /// <summary>A fresh world with its data folder in a new temp folder, on the welcome screen.</summary>
        private static string Welcome(string folder = null)
        {
            Host.Reset();
            folder ??= Path.Combine(Path.GetTempPath(), "idlestart-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Host.PersistentDataPath = folder;
            IdleScenes.Register();
            SceneManager.LoadScene("WelcomeScene");
            Host.Run(0.2f);
            return folder;
        }

        /// <summary>The welcome screen, then the first save slot's game.</summary>
        private static string NewGame(string folder = null)
        {
            folder = Welcome(folder);
            Click("SaveMenuEntry(Clone)#1/PlayButton");
            Host.Run(1f);
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            return folder;
        }

        private static void Click(string target)
        {
            Assert.True(Host.Click(target), "click " + target);
            Host.Step();
        }

        private static void Key(KeyCode key)
        {
            Host.KeyDown(key);
            Host.Step();
            Host.KeyUp(key);
            Host.Step();
        }

        private static string Text(string path) => GameObject.Find(path).GetComponent<TMP_Text>().text;

        /// <summary>The n-th (1-based) row of an open menu's list.</summary>
        private static Transform Row(string list, int n) => GameObject.Find(list).transform.GetChild(n - 1);

        private static string RowTitle(string list, int n) =>
            Row(list, n).Find("InformationVGroup/Title").GetComponent<TMP_Text>().text;

        private static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        private static DustSO Dust(DustTypeId id) => Find<DustManager>().GetDustSOById(id);

        private static ICurrencyContainer Currency(CurrencyId id) => Find<CurrencyManager>().GetCurrencyContainer(id);

        /// <summary>The mouse over a point of the world (the camera shows the map).</summary>
        private static void MouseAt(Vector3 world) => Host.MousePosition = Camera.main.WorldToScreenPoint(world);

        private static void Console(string line) => Host.Console(line);

        /// <summary>The first vacuum bought (the basic stick): the initial tutorial is then complete.</summary>
        private static void BuyBasicVacuum()
        {
            Currency(CurrencyId.Money).CurrencyAmount += 10;
            Click("VacuumShopButton");
            Click("VacuumCard(Clone)#2/BuyVacuumButton");
            Key(KeyCode.Escape);
        }

        /// <summary>Common dust bought up to Dirt, Dirt's gravity well bought, and the prestige confirmed.</summary>
        private static void Prestige()
        {
            BuyBasicVacuum();
            Dust(DustTypeId.CommonDust).StoredLumps += 500;
            Click("DustMenuButton");
            Click("UpgradeRow(Clone)#1/BuyButton");
            Host.Step();
            Dust(DustTypeId.Dirt).StoredLumps += 100;
            Click("DustTab(Clone)#2");
            Click("UpgradeRow(Clone)#2/BuyButton");
            Key(KeyCode.Escape);
            Click("GravityWellButton");
            Click("PrestigeButton");
            Click("ConfirmButton");
            Host.Run(20f);
        }

        // ---- jobs ----

        [Fact]
        public void ChoosingASaveSlotStartsTheGameInThatSlot()
        {
            var folder = Welcome();
            Assert.Equal(new[] { "New Game", "New Game", "New Game", "New Game" },
                GameObject.Find("SaveMenu").transform.Cast<Transform>().Select(row => row.Find("Texts/Title").GetComponent<TMP_Text>().text));
            Click("SaveMenuEntry(Clone)#3/PlayButton");
            Host.Run(1f);

            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            Assert.True(SaveManager.IsLoaded);
            Assert.NotNull(GameObject.Find("DustSlider(Clone)"));
            Assert.True(Find<SaveManager>().Save(true));
            Assert.True(File.Exists(Path.Combine(folder, "SaveData", "Save3.dat")));
        }

        [Fact]
        public void TheVacuumFollowsTheMouseAndVacuumedDustRisesOnTheHud()
        {
            NewGame();
            var player = GameObject.Find("Player").transform;
            var dust = Dust(DustTypeId.CommonDust);
            for (var i = 0; i < 12; i++)
            {
                MouseAt(new Vector3(i % 2 == 0 ? 7.5f : -7.5f, (i - 5.5f) * 0.75f));
                Host.Run(1.7f);
            }

            Assert.True(Vector3.Distance(player.position, new Vector3(-7.5f, 4.125f)) < 0.5f);
            var collected = Find<GlobalStatisticsManager>().DustStatistics[DustTypeId.CommonDust];
            Assert.True(collected.ParticlesCollected > 0);
            Assert.Equal(dust.StoredLumps.ToString("0"), Text("DustSlider(Clone)/SliderStack/Text"));
        }

        [Fact]
        public void SpawnedLumpsAreVacuumedIntoFiveLumpsEach()
        {
            NewGame();
            var dust = Dust(DustTypeId.CommonDust);
            dust.StoredLumps += 20;
            Click("DustMenuButton");
            Click("UpgradeRow(Clone)#5/BuyButton");
            Key(KeyCode.Escape);
            Host.Run(12f);
            var lump = GameObject.Find("LumpSpawnerHolder").transform.GetChild(0);
            var before = dust.StoredLumps;

            MouseAt(lump.position);
            for (var frame = 0; frame < 150 && lump != null; frame++) Host.Step();

            Assert.True(lump == null);
            Assert.True(dust.StoredLumps - before >= 5);
            Assert.StartsWith("5<sprite", Text("FloatingLumpText(Clone)/Text"));
        }

        [Fact]
        public void ADustUpgradeIsBoughtWithLumps()
        {
            NewGame();
            Dust(DustTypeId.CommonDust).StoredLumps += 2;
            Click("DustMenuButton");
            Assert.Equal("Carpet  Lvl. 0/30", RowTitle("DustMenu(Clone)/Content", 2));

            Click("UpgradeRow(Clone)#2/BuyButton");

            Assert.Equal("Carpet  Lvl. 1/30", RowTitle("DustMenu(Clone)/Content", 2));
            Assert.Equal(0, Dust(DustTypeId.CommonDust).StoredLumps);
            Assert.Equal(32, Find<GameStats>().ComputedDustStats[DustTypeId.CommonDust].ParticleSpawnAmount);
        }

        [Fact]
        public void AVacuumIsBoughtWithMoneyEquippedAndSwapped()
        {
            NewGame();
            Currency(CurrencyId.Money).CurrencyAmount += 15;
            Click("VacuumShopButton");
            Click("VacuumCard(Clone)#2/BuyVacuumButton");

            var vacuums = Find<VacuumManager>();
            Assert.Equal(VacuumId.BasicStick, vacuums.EquippedVacuumId);
            Assert.Equal(5, Currency(CurrencyId.Money).CurrencyAmount);
            Assert.Equal(VacuumId.BasicStick, Find<PlayerVacuum>().CurrentVacuumInstance.VacuumSO.id);
            Assert.Equal("Equipped", Row("VacuumShop(Clone)/Content", 2).Find("EquipButton/Title").GetComponent<TMP_Text>().text);

            Click("VacuumCard(Clone)#1/EquipButton");
            Assert.Equal(VacuumId.BeginnerVacuum, vacuums.EquippedVacuumId);
        }

        [Fact]
        public void RobotVacuumsAreBoughtWithDustAndUpgradedWithMoney()
        {
            NewGame();
            Dust(DustTypeId.CommonDust).StoredLumps += 50;
            Currency(CurrencyId.Money).CurrencyAmount += 20;
            Click("DustMenuButton");
            Click("UpgradeRow(Clone)#6/BuyButton");
            Key(KeyCode.Escape);
            var ava = GameObject.Find("AVAManager/AVA(Clone)");
            Assert.NotNull(ava);
            Assert.Single(Find<AVAManager>().GetAVAAttractionPoints());

            Click("AVAShopButton");
            Click("UpgradeRow(Clone)#1/BuyButton");

            Assert.Equal(0.52f, Find<GameStats>().AVAStats.Scale, 3);
            Assert.Equal(0.52f, ava.transform.localScale.x, 3);
            Assert.Equal(0, Currency(CurrencyId.Money).CurrencyAmount);
        }

        [Fact]
        public void PrestigeGrantsTokensResetsProgressAndOpensThePrestigeShop()
        {
            NewGame();
            Prestige();

            Assert.Equal(24, Currency(CurrencyId.CompressedDustTokens).CurrencyAmount);
            Assert.Equal(1, Find<GlobalStatisticsManager>().Prestiges);
            Assert.Equal(0, Dust(DustTypeId.CommonDust).StoredLumps);
            Assert.False(Dust(DustTypeId.Dirt).unlocked);
            Assert.Equal("Your First Prestige!", Text("TutorialPopup(Clone)/Title"));

            Click("PrestigeShopButton");
            Click("UpgradeRow(Clone)#1/BuyButton");
            Assert.True(Find<ShopManager>().GetUpgradeItem(PrestigeShopItemId.Locations).IsMaxLevel);
            Assert.Equal(4, Currency(CurrencyId.CompressedDustTokens).CurrencyAmount);
        }

        [Fact]
        public void ALocationIsUnlockedWithTokensAndTeleportedTo()
        {
            NewGame();
            Prestige();
            Click("PrestigeShopButton");
            Click("UpgradeRow(Clone)#1/BuyButton");
            Key(KeyCode.Escape);
            Currency(CurrencyId.CompressedDustTokens).CurrencyAmount += 10;
            Click("LocationShopButton");
            Assert.Equal("Neighbour's House", RowTitle("LocationShop(Clone)/Content", 2));

            Click("LocationRow(Clone)#2/BuyButton");
            Assert.Equal("Teleport", Row("LocationShop(Clone)/Content", 2).Find("BuyButton/AmountText").GetComponent<TMP_Text>().text);
            Click("LocationRow(Clone)#2/BuyButton");

            var locations = Find<LocationManager>();
            Assert.Equal(LocationId.Neighbour, locations.ActiveLocation);
            Assert.Contains(LocationId.Neighbour, locations.GetUnlockedLocations());
        }

        [Fact]
        public void ManagersAreHiredAssignedMergedAndDeleted()
        {
            NewGame();
            Prestige();
            Click("PrestigeShopButton");
            Click("UpgradeRow(Clone)#2/BuyButton");
            Key(KeyCode.Escape);
            var managers = Find<ManagersManager>();
            Assert.Equal(3, managers.FreeManagers[ManagerType.School]);
            Currency(CurrencyId.VacuumTokens).CurrencyAmount += 45;

            Click("ManagerShopButton");
            Assert.Equal("Free(3)", Text("HireSchoolButton/Price"));
            for (var i = 0; i < 4; i++) Click("HireSchoolButton");
            Assert.Equal(4, managers.OwnedManagers.Count);
            Assert.Equal(20, Currency(CurrencyId.VacuumTokens).CurrencyAmount);

            Click("ManagerCard(Clone)#1");
            Assert.Equal(1, managers.GetNumberOfAssignedManagers());
            Assert.Equal("Slots: 1/5", Text("SlotsCount"));
            Click("BuySlotButton");
            Assert.Equal(6, managers.Slots);

            // one-star managers to merge (hires roll their stars): the first card is the primary, two more go
            var oneStar = managers.AllManagers.First(m => m.Stars == 1);
            foreach (var model in managers.OwnedManagers.Values) (model.Manager, model.ManagerId) = (oneStar, oneStar.ManagerId);
            Key(KeyCode.Escape);
            Click("ManagerShopButton");
            Click("MergeManagersButton");
            for (var card = 1; card <= 3; card++) Click("ManagerCard(Clone)#" + card);
            Click("MergeButton");
            Click("ConfirmButton");
            Assert.Equal(2, managers.OwnedManagers.Count);
            Assert.Contains(managers.OwnedManagers.Values, m => m.Manager.Stars == 2);

            Click("ManagerCard(Clone)#2/DeleteManagerButton");
            Click("ConfirmButton");
            Assert.Single(managers.OwnedManagers);
        }

        [Fact]
        public void AChestIsCollectedOpenedAndBought()
        {
            NewGame();
            BuyBasicVacuum();
            Find<ChestSpawner>().SpawnSpawnable(ChestId.Common);
            var chest = GameObject.Find("ChestSpawnerHolder").transform.GetChild(0);
            MouseAt(chest.position);
            Host.Run(3f);
            var chests = Find<ChestManager>();
            Assert.Equal(1, chests.GetStoredChestCount(ChestId.Common));

            Click("ChestShopButton");
            Assert.Equal("Stored 1 / 5", Text("CommonChest/StoredCount"));
            Click("CommonChest/OpenChestButton");
            Assert.Equal(0, chests.GetStoredChestCount(ChestId.Common));
            Assert.Equal(1, Find<GlobalStatisticsManager>().OpenedChests[ChestId.Common]);

            Currency(CurrencyId.VacuumTokens).CurrencyAmount += 10;
            Key(KeyCode.Escape);
            Click("ChestShopButton");
            Click("CommonChest/BuyChestButton");
            Assert.Equal(1, chests.GetStoredChestCount(ChestId.Common));
            Assert.Equal(0, Currency(CurrencyId.VacuumTokens).CurrencyAmount);
        }

        [Fact]
        public void ThePremiumShopSellsUpgradesAndATimeSkipCapsule()
        {
            NewGame();
            Currency(CurrencyId.VacuumTokens).CurrencyAmount += 40;
            Click("PremiumShopButton");
            Click("UpgradeRow(Clone)#3/BuyButton");
            Assert.Equal(19, Find<GameStats>().PlayerMovementSpeed);

            Click("UpgradeRow(Clone)#8/BuyButton");
            Assert.Equal("Infinity Capsule 30m  Qty. 1", RowTitle("PremiumShop(Clone)/Content", 8));
            Click("UpgradeRow(Clone)#8/ConsumeButton");

            Assert.Equal("You were away for 0h 30m <sprite name=\"ClockIcon\">", Text("TimeAway"));
            Assert.StartsWith("Common Dust: ", Text("Rewards"));
            Assert.True(Dust(DustTypeId.CommonDust).StoredLumps > 0);
            Assert.Equal(30, Find<_Project.Scripts.Features.Timelapse.TimeLapseManager>().TotalTimeLapsedMinutes);
        }

        [Fact]
        public void AShopBotBuysTheCheapestUpgradeOfItsShop()
        {
            NewGame();
            Prestige();
            Currency(CurrencyId.CompressedDustTokens).CurrencyAmount += 1000;
            Click("PrestigeShopButton");
            Click("UpgradeRow(Clone)#3/BuyButton");
            Key(KeyCode.Escape);
            Dust(DustTypeId.CommonDust).StoredLumps += 1002;
            Click("ShopAutomationShopButton");
            Assert.Equal("Common Dust Shop Bot  ", RowTitle("ShopAutomationShop(Clone)/Content", 3));
            Click("ShopBotRow(Clone)#3/BuyButton");
            Key(KeyCode.Escape);

            Host.Run(3.5f);

            var carpet = Find<ShopManager>().GetShop(DustTypeId.CommonDust).GetUpgradeItem(DustShopItemId.Carpet);
            Assert.True(carpet.Level >= 1);
            Assert.True(Dust(DustTypeId.CommonDust).StoredLumps < 2);
        }

        [Fact]
        public void OfflineTimeIsRewardedWhenTheSaveIsLoadedAgain()
        {
            var folder = NewGame();
            Assert.True(Find<SaveManager>().Save(true));
            var file = Path.Combine(folder, "SaveData", "Save1.dat");
            var save = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(file))));
            save["Instances"]["Main"]["Time"]["LastLogoutTime"] = DateTime.UtcNow.AddHours(-2);
            File.WriteAllText(file, save.ToString());

            NewGame(folder);

            Assert.Equal("You were away for 2h 0m <sprite name=\"ClockIcon\">", Text("TimeAway"));
            Assert.True(Dust(DustTypeId.CommonDust).StoredLumps > 0);
        }

        [Fact]
        public void AnAchievementIsReachedAndItsTokensClaimed()
        {
            NewGame();
            Click("SkinsButton");
            Click("CharacterRow(Clone)#3/UseButton");
            Host.Run(0.5f);
            var achievement = Find<AchievementManager>().Achievements["RobotCharacter"];
            Assert.True(achievement.HasUnclaimedRewards());
            Assert.NotNull(GameObject.Find("AchievementDropdown(Clone)"));

            Click("AchievementsButton");
            var entries = GameObject.Find("Achievements(Clone)/Content").GetComponentsInChildren<_Project.Scripts.Features.Achievements.UI.AchievementMenuEntryController>();
            var index = Array.FindIndex(Find<AchievementManager>().Achievements.Values.ToArray(), a => a == achievement);
            Click("AchievementEntry(Clone)#" + (index + 1));

            Assert.False(achievement.HasUnclaimedRewards());
            Assert.Equal(5, Currency(CurrencyId.VacuumTokens).CurrencyAmount);
            Assert.NotEmpty(entries);
        }

        [Fact]
        public void TheTutorialWelcomesThenFollowsTheFirstPurchases()
        {
            NewGame();
            Host.Run(1f);
            Assert.Equal("Welcome! <sprite name=\"HeartIcon\">", Text("TutorialPopup(Clone)/Title"));

            Dust(DustTypeId.CommonDust).StoredLumps += 2;
            Click("DustMenuButton");
            Click("UpgradeRow(Clone)#2/BuyButton");
            Host.Step();
            Assert.Equal("Keep Upgrading!", Text("TutorialPopup(Clone)/Title"));

            Click("TutorialPopup(Clone)/CloseTutorialButton");
            Assert.Null(GameObject.Find("TutorialPopup(Clone)"));
        }

        [Fact]
        public void SaveMainMenuDeleteWithThreeConfirmationsAndLoadAgain()
        {
            var folder = NewGame();
            Dust(DustTypeId.CommonDust).StoredLumps += 7;
            Click("SettingsButton");
            Click("SaveButton");
            Assert.Equal("Game successfully saved!", Text("Notification(Clone)/Text"));
            Click("MainMenuButton");
            Click("ConfirmButton");
            Host.Run(0.5f);
            Assert.Equal("WelcomeScene", SceneManager.GetActiveScene().name);
            Assert.Equal("Save 1", Text("SaveMenuEntry(Clone)/Texts/Title"));

            Click("SaveMenuEntry(Clone)#1/PlayButton");
            Host.Run(1f);
            Assert.Equal(7, Dust(DustTypeId.CommonDust).StoredLumps);
            Click("SettingsButton");
            Click("MainMenuButton");
            Click("ConfirmButton");
            Host.Run(0.5f);

            Click("SaveMenuEntry(Clone)#1/TrashButton");
            for (var i = 0; i < 3; i++) Click("ConfirmButton");
            Assert.False(File.Exists(Path.Combine(folder, "SaveData", "Save1.dat")));
            Assert.Equal("New Game", Text("SaveMenuEntry(Clone)/Texts/Title"));

            Click("SaveMenuEntry(Clone)#1/PlayButton");
            Host.Run(1f);
            Assert.Equal(0, Dust(DustTypeId.CommonDust).StoredLumps);
            Click("SettingsButton");
            Click("SaveAndExitButton");
            Click("ConfirmButton");
            Assert.True(Host.QuitRequested);
            Assert.True(File.Exists(Path.Combine(folder, "SaveData", "Save1.dat")));
        }

        [Fact]
        public void EachSettingsTabChangesItsSetting()
        {
            NewGame();
            Click("SettingsButton");
            Click("Graphics");
            Click("FullscreenToggle");
            Click("TargetFrameRateButton");
            Assert.Equal(0, PlayerPrefs.GetInt("FullScreen"));
            Assert.Equal(30, PlayerPrefs.GetInt("TargetFrameRate"));

            Click("Gameplay");
            Click("AVAsEnabledToggle");
            Assert.Equal(0, PlayerPrefs.GetInt("AVAsEnabled"));
            GameObject.Find("NumberNotationDropdown").GetComponent<TMP_Dropdown>().value = (int)NumberNotationId.Scientific;
            Assert.Equal(NumberNotationId.Scientific, Find<GameplaySettingsManager>().GetNumberNotationId());

            Click("Volume");
            GameObject.Find("MasterVolume/Slider").GetComponent<UnityEngine.UI.Slider>().value = 0.5f;
            Assert.Equal("Master Volume 50%", Text("MasterVolume/Title"));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MasterVolume"));

            Click("Sound Effects");
            Click("SoundEffectRow(Clone)#1/SoundEffectToggle");
            Assert.False(SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.VacuumOn));

            Click("Hotkeys");
            Click("HotkeyRow(Clone)#1/HotkeyButton");
            Key(KeyCode.J);
            Assert.Equal(KeyCode.J, Find<_Project.Scripts.Features.Hotkeys.HotkeyManager>().GetActiveKeyCombo("ToggleVacuum").KeyCode);

            Click("Console");
            Assert.Equal("Hotkey changed!", GameObject.Find("ConsoleSettings(Clone)/Content").transform.GetChild(0)
                .GetComponentInChildren<TMP_Text>().text.Split(' ', 3)[2]);
        }

        [Fact]
        public void HotkeysOpenMenusAndToggleTheVacuumDuringPlay()
        {
            NewGame();
            Key(KeyCode.Space);
            Assert.False(Find<PlayerVacuum>().VacuumEnabled);
            Assert.Equal("Vacuum disabled! Enable it by pressing Space!", Text("VacuumDisabled"));
            Key(KeyCode.Space);
            Assert.True(Find<PlayerVacuum>().VacuumEnabled);

            Key(KeyCode.F);
            Assert.False(Find<PlayerMouseFollow>().followMouse);
            Key(KeyCode.F);

            Key(KeyCode.Alpha1);
            Assert.NotNull(GameObject.Find("DustMenu(Clone)"));
            Key(KeyCode.X);
            Assert.Equal("x10", Find<_Project.Scripts.UIScripts.QuantityManager>().CurrentQuantity.name);
            Key(KeyCode.Escape);
            Assert.Null(GameObject.Find("DustMenu(Clone)"));
            Key(KeyCode.Escape);
            Assert.NotNull(GameObject.Find("Settings(Clone)"));
        }

        [Fact]
        public void EveryConsoleCommandRuns()
        {
            NewGame();
            Console("addDust Dirt 5");
            Console("addCurrency Money 7");
            Console("addAllDust 1");
            Console("addAllCurrency 1");
            Assert.Equal(6, Dust(DustTypeId.Dirt).StoredLumps);
            Assert.Equal(8, Currency(CurrencyId.Money).CurrencyAmount);
            Assert.Equal(1, Currency(CurrencyId.CompressedDustTokens).CurrencyAmount);

            Console("unlockAllDust");
            Assert.True(Dust(DustTypeId.CoalDust).unlocked);
            Console("freeManagers Academy 2");
            Assert.Equal(2, Find<ManagersManager>().FreeManagers[ManagerType.Academy]);
            Console("boost 3");
            Assert.Equal(3, Find<GameStats>().ComputedDustStats[DustTypeId.CommonDust].ParticlesVacuumedMultiplier);
            Console("spawn chest");
            Console("spawn goldenchest");
            Assert.Equal(2, Find<ChestSpawner>().GetSpawnedCount());
            Console("gameInfo");
            Console("currencies");
            Console("dusts");
            Host.Errors.Clear();
            Console("forceError");
            Assert.Contains(Host.Errors, e => e.Contains("Forced error"));
            Console("Prestige");
            Assert.Equal(1, Find<GlobalStatisticsManager>().Prestiges);
        }

        [Fact]
        public void TheStatisticsMenuShowsTheThreeProvidersEverySecond()
        {
            NewGame();
            Dust(DustTypeId.CommonDust).StoredLumps += 3;
            Click("StatisticsButton");
            Host.Run(1.1f);

            Assert.Equal("All Time Statistics", Text("All Time Statistics"));
            Assert.Equal("Prestige Statistics", Text("Prestige Statistics"));
            Assert.Equal("Game Statistics", Text("Game Statistics"));
            Assert.StartsWith("Common Dust: 3 ", Text("CommonDustGlobalStatisticsManager"));
            Assert.StartsWith("Session time: 0h 0m ", Text("SessionTime"));
        }

        [Fact]
        public void ACharacterSkinIsChosenAndKeptBySaveAndLoad()
        {
            var folder = NewGame();
            Click("SkinsButton");
            Click("CharacterRow(Clone)#2/UseButton");
            Assert.Equal(CharacterId.Female, Find<PlayerCharacter>().SelectedCharacterId);
            Assert.Equal("Female", GameObject.Find("Player").GetComponent<SpriteRenderer>().sprite.name);
            Assert.True(Find<SaveManager>().Save(true));

            NewGame(folder);
            Assert.Equal(CharacterId.Female, Find<PlayerCharacter>().SelectedCharacterId);
        }

        [Fact]
        public void PacksGoToSteamAndTheTokenServerAndEndNotOwnedAndNotPaid()
        {
            using var server = new Server();
            Environment.SetEnvironmentVariable("IDLE_API_URL", server.Url);
            try
            {
                NewGame();
                Click("IGPShopButton");
                Click("EnthusiastPack/BuyPackButton");
                Click("TokenPack1/BuyTokensButton");
                Assert.True(server.Received.Wait(TimeSpan.FromSeconds(10)));
                Host.Run(0.5f);
                Click("EnthusiastPack/CheckPackButton");
                Host.Run(0.5f);

                Assert.Equal("/InitPurchase", server.Path);
                Assert.Contains("tokenAmount=250", server.Body);
                Assert.False(Find<IGPShopManager>().HasEnthusiastPack);
                Assert.Equal("Buy", Text("EnthusiastPack/BuyPackButton/Text"));
                Assert.Equal(0, Currency(CurrencyId.VacuumTokens).CurrencyAmount);
            }
            finally
            {
                Environment.SetEnvironmentVariable("IDLE_API_URL", null);
            }
        }

        [Fact]
        public void AnErrorOpensTheReportPromptWhichUploadsThePlayerLog()
        {
            using var server = new Server();
            Environment.SetEnvironmentVariable("IDLE_API_URL", server.Url);
            try
            {
                NewGame();
                Assert.Null(GameObject.Find("EncounteredIssue"));
                Debug.LogError("Something broke");
                Assert.NotNull(GameObject.Find("EncounteredIssue"));

                Click("SendLogsButton");
                Assert.True(server.Received.Wait(TimeSpan.FromSeconds(10)));
                Host.Run(0.5f);

                Assert.Equal("/send-log", server.Path);
                Assert.Contains("Something broke", Encoding.UTF8.GetString(Convert.FromBase64String(WebUtility.UrlDecode(server.Body))));
                Assert.Null(GameObject.Find("EncounteredIssue"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("IDLE_API_URL", null);
            }
        }

        /// <summary>A local HTTP server standing for the game's web API: it answers every POST with success false.</summary>
        private sealed class Server : IDisposable
        {
            private readonly HttpListener listener = new();
            public readonly string Url;
            public readonly Task<bool> Task;
            public readonly System.Threading.ManualResetEventSlim Received = new();
            public string Path, Body;

            public Server()
            {
                var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                port.Start();
                var number = ((IPEndPoint)port.LocalEndpoint).Port;
                port.Stop();
                Url = $"http://localhost:{number}/";
                listener.Prefixes.Add(Url);
                listener.Start();
                Task = System.Threading.Tasks.Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync();
                    Path = context.Request.Url.AbsolutePath;
                    Body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var answer = Encoding.UTF8.GetBytes("{\"success\":false,\"error\":\"not paid\"}");
                    context.Response.OutputStream.Write(answer);
                    context.Response.Close();
                    Received.Set();
                    return true;
                });
            }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
