/*
 * Plays the idle example from its welcome scene or a new game through clicks, keys and mouse
 * positions on the scenes' own objects, checking one job per test: save slots, lump physics and
 * vacuuming, dust and vacuum purchases, robot vacuums, prestige, locations, saving and deleting,
 * and the settings tabs. Small private helpers find list rows, aim the mouse at world points, and
 * chain the purchases several tests need first: the basic vacuum, a full prestige, a spawned lump.
 * Currencies and lumps are set directly so each test reaches its state without long play.
 */
using System.IO;
using System.Linq;
using _Project.Scripts.AVA;
using _Project.Scripts.Dust;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.Statistics;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Idle.IdlePlay;

namespace Tests.Idle.Start
{
    /// <summary>
    /// The idle game's jobs, each played from the start's scenes (examples/IdleGame) through the game's own
    /// buttons, keys and mouse, as a player of the typed start would.
    /// </summary>
    public class StartTests
    {
        // ---- playing ----

        /// <summary>The n-th (1-based) row of an open menu's list.</summary>
        private static Transform Row(string list, int n) => GameObject.Find(list).transform.GetChild(n - 1);

        /// <summary>
        /// Reads the title text of the n-th row, used to compare a row's name and level before and
        /// after a purchase.
        /// </summary>
        private static string RowTitle(string list, int n) =>
            Row(list, n).Find("InformationVGroup/Title").GetComponent<TMP_Text>().text;

        /// <summary>The mouse over a point of the world (the camera shows the map).</summary>
        private static void MouseAt(Vector3 world) => Host.MousePosition = Camera.main.WorldToScreenPoint(world);

        /// <summary>The first vacuum bought (the basic stick): the initial tutorial is then complete.</summary>
        private static void BuyBasicVacuum()
        {
            // Ten Money is exactly the basic stick's price: the vacuum test below starts with 15
            // and keeps 5.
            CurrencyContainer(CurrencyId.Money).CurrencyAmount += 10;
            Click("VacuumShopButton");
            Click("VacuumCard(Clone)#2/BuyVacuumButton");
            Key(KeyCode.Escape);
        }

        /// <summary>Common dust bought up to Dirt, Dirt's gravity well bought, and the prestige confirmed.</summary>
        private static void Prestige()
        {
            BuyBasicVacuum();
            // 500 common lumps pay for the first upgrade row; the Step lets the Dirt tab appear
            // before it is clicked, and 100 Dirt lumps pay for that tab's second row.
            Dust(DustTypeId.CommonDust).StoredLumps += 500;
            Click("DustMenuButton");
            Click("UpgradeRow(Clone)#1/BuyButton");
            Host.Step();
            Dust(DustTypeId.Dirt).StoredLumps += 100;
            Click("DustTab(Clone)#2");
            Click("UpgradeRow(Clone)#2/BuyButton");
            Key(KeyCode.Escape);
            // The prestige needs a confirmation, and the 20-second run lets it finish before the
            // caller's assertions.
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
            // A fresh data folder shows all four slots empty, each titled New Game.
            Assert.Equal(new[] { "New Game", "New Game", "New Game", "New Game" },
                GameObject.Find("SaveMenu").transform.Cast<Transform>().Select(row => row.Find("Texts/Title").GetComponent<TMP_Text>().text));
            Click("SaveMenuEntry(Clone)#3/PlayButton");
            Host.Run(1f);

            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            Assert.True(SaveManager.IsLoaded);
            Assert.NotNull(GameObject.Find("DustSlider(Clone)"));
            // Saving after entering slot 3 must write Save3.dat under SaveData, tying the slot
            // clicked to the file written.
            Assert.True(Find<SaveManager>().Save(true));
            Assert.True(File.Exists(Path.Combine(folder, "SaveData", "Save3.dat")));
        }

        [Fact]
        public void OnTheWelcomeScreenTheMousePushesALumpAway()
        {
            Welcome(wait: 1f);
            var lump = GameObject.Find("LumpHolder").transform.GetChild(0);
            var start = lump.position;
            var side = start.x > 0 ? 0.3f : -0.3f;   // the mouse on the lump's outer side pushes it toward the middle
            Host.MousePosition = (Vector2)Camera.main.WorldToScreenPoint(start + new Vector3(side, 0));   // as `mouse X Y`
            Host.Run(0.1f);

            // A move of more than one world unit along x in 0.1 s counts as a push; on failure the
            // message shows both positions.
            Assert.True(Mathf.Abs(lump.position.x - start.x) > 1f, $"{start} -> {lump.position}");
        }

        [Fact]
        public void OnTheWelcomeScreenALumpOnAnAVASamplePointIsVacuumed()
        {
            Welcome(wait: 1f);
            var lump = GameObject.Find("LumpHolder").transform.GetChild(0);
            var point = Find<_Project.Scripts.WelcomeScreenScripts.AVAWelcomeManager>().GetAVAAttractionPoints().First();
            lump.position = point.position - point.attractionAxis.normalized * 0.1f;   // the sample point on the axis' minus side

            // One frame is enough: the lump must be gone, and Unity's == null is true for a
            // destroyed object.
            Host.Step();

            Assert.True(lump == null);   // vacuumed at once; a pull divided by a zero distance flung it to NaN, off the map
        }

        [Fact]
        public void TheVacuumFollowsTheMouseAndVacuumedDustRisesOnTheHud()
        {
            NewGame();
            var player = GameObject.Find("Player").transform;
            var dust = Dust(DustTypeId.CommonDust);
            for (var i = 0; i < 12; i++)
            {
                // x alternates between 7.5 and -7.5 while y climbs by 0.75, from (0 - 5.5) * 0.75
                // = -4.125 to (11 - 5.5) * 0.75 = 4.125, with 1.7 s per point; the last point, i =
                // 11, is (-7.5, 4.125), and the player must end within 0.5 of it.
                MouseAt(new Vector3(i % 2 == 0 ? 7.5f : -7.5f, (i - 5.5f) * 0.75f));
                Host.Run(1.7f);
            }

            Assert.True(Vector3.Distance(player.position, new Vector3(-7.5f, 4.125f)) < 0.5f);
            // The statistics must show collected particles, and the HUD slider must print the
            // stored lumps with format "0", which rounds any fraction to a whole number.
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
            // Upgrade row 5 starts lump spawning; after 12 seconds the spawner holder has a child
            // to aim at.
            Click("UpgradeRow(Clone)#5/BuyButton");
            Key(KeyCode.Escape);
            Host.Run(12f);
            var lump = GameObject.Find("LumpSpawnerHolder").transform.GetChild(0);
            var before = dust.StoredLumps;

            // The mouse on the lump draws the vacuum to it; the loop steps up to 150 frames and
            // stops early once the lump is destroyed.
            MouseAt(lump.position);
            for (var frame = 0; frame < 150 && lump != null; frame++) Host.Step();

            Assert.True(lump == null);
            // This lump adds at least 5 to the stock, and the floating text starts with the 5 it
            // awarded.
            Assert.True(dust.StoredLumps - before >= 5);
            Assert.StartsWith("5<sprite", Text("FloatingLumpText(Clone)/Text"));
        }

        /// <summary>A new game whose fifth dust upgrade brought lumps, 12 s later: the first lump on the ground.</summary>
        private static Transform FirstLump(bool expertPack = false)
        {
            NewGame();
            Find<IGPShopManager>().Set("HasExpertPack", expertPack);   // the gutter comes with the expert pack
            Dust(DustTypeId.CommonDust).StoredLumps += 20;
            Click("DustMenuButton");
            Click("UpgradeRow(Clone)#5/BuyButton");
            Key(KeyCode.Escape);
            Host.Run(12f);
            return GameObject.Find("LumpSpawnerHolder").transform.GetChild(0);
        }

        [Fact]
        public void WithTheGutterALumpLeavingTheMapIsCollectedOnceAtALowFrameRate()
        {
            var lump = FirstLump(expertPack: true);
            var dust = Dust(DustTypeId.CommonDust);
            var before = dust.StoredLumps;

            // 1000 units along x is far outside the map, so the gutter must catch it.
            lump.position = new Vector3(1000, 0);
            Host.FrameTime = 0.1f;   // five physics steps in the frame
            try { Host.Step(); }
            finally { Host.FrameTime = 0.02f; }

            Assert.True(lump == null);
            // Exactly one multiplier's worth must be added; collecting in more than one of the
            // five physics steps would add a multiple of it.
            Assert.Equal(Find<GameStats>().ComputedDustStats[DustTypeId.CommonDust].LumpVacuumedMultiplier, dust.StoredLumps - before);
        }

        [Fact]
        public void ALumpRightOnASamplePointBesideTheNozzleCentreIsVacuumed()
        {
            var lump = FirstLump();
            var dust = Dust(DustTypeId.CommonDust);
            // Mouse and player both at the origin, then one Step, so the attraction points are
            // read where the nozzle stands.
            MouseAt(Vector3.zero);
            GameObject.Find("Player").transform.position = Vector3.zero;
            Host.Step();
            var point = Find<AttractPointManager>().GetEnabledAttractionPoints().First();
            // Taking point.position as the axis centre: granularity sample points lie segment
            // apart over the axis length. With an even count the centre falls between two points,
            // so the nearest is half a segment away; with an odd count the centre is itself a
            // point and its neighbour is a whole segment away. For length 2, granularity 5 gives
            // segment 0.5 and offset 0.5, granularity 4 gives segment 2/3 and offset 1/3.
            var segment = point.attractionAxisLength / (point.attractionAxisGranularity - 1);
            lump.position = point.position - point.attractionAxis.normalized *
                (point.attractionAxisGranularity % 2 == 0 ? segment / 2 : segment);   // the sample point on the axis' minus side
            var before = dust.StoredLumps;

            // Up to 50 frames; only a rise in the stock is asserted, not the lump's removal.
            for (var frame = 0; frame < 50 && lump != null; frame++) Host.Step();

            Assert.True(dust.StoredLumps > before);
        }

        [Fact]
        public void ADustUpgradeIsBoughtWithLumps()
        {
            NewGame();
            Dust(DustTypeId.CommonDust).StoredLumps += 2;
            Click("DustMenuButton");
            // Two lumps buy level 1 of Carpet: the title goes from 0/30 to 1/30, the stock drops
            // to 0, and the computed particle spawn amount becomes 32.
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
            CurrencyContainer(CurrencyId.Money).CurrencyAmount += 15;
            Click("VacuumShopButton");
            Click("VacuumCard(Clone)#2/BuyVacuumButton");

            var vacuums = Find<VacuumManager>();
            // Buying also equips: 15 - 10 leaves 5 Money, the player's vacuum instance uses the
            // stick, and its card's button reads Equipped.
            Assert.Equal(VacuumId.BasicStick, vacuums.EquippedVacuumId);
            Assert.Equal(5, Currency(CurrencyId.Money));
            Assert.Equal(VacuumId.BasicStick, Find<PlayerVacuum>().CurrentVacuumInstance.VacuumSO.id);
            Assert.Equal("Equipped", Row("VacuumShop(Clone)/Content", 2).Find("EquipButton/Title").GetComponent<TMP_Text>().text);

            // Card 1's equip button swaps back to the beginner vacuum.
            Click("VacuumCard(Clone)#1/EquipButton");
            Assert.Equal(VacuumId.BeginnerVacuum, vacuums.EquippedVacuumId);
        }

        [Fact]
        public void RobotVacuumsAreBoughtWithDustAndUpgradedWithMoney()
        {
            NewGame();
            Dust(DustTypeId.CommonDust).StoredLumps += 50;
            CurrencyContainer(CurrencyId.Money).CurrencyAmount += 20;
            Click("DustMenuButton");
            // Upgrade row 6 is paid in dust and spawns a robot vacuum with exactly one attraction
            // point.
            Click("UpgradeRow(Clone)#6/BuyButton");
            Key(KeyCode.Escape);
            var ava = GameObject.Find("AVAManager/AVA(Clone)");
            Assert.NotNull(ava);
            Assert.Single(Find<AVAManager>().GetAVAAttractionPoints());

            Click("AVAShopButton");
            // The first AVA shop upgrade costs all 20 Money and raises the computed scale to 0.52,
            // which the spawned robot's local scale follows; 3 is the decimal precision.
            Click("UpgradeRow(Clone)#1/BuyButton");

            Assert.Equal(0.52f, Find<GameStats>().AVAStats.Scale, 3);
            Assert.Equal(0.52f, ava.transform.localScale.x, 3);
            Assert.Equal(0, Currency(CurrencyId.Money));
        }

        [Fact]
        public void PrestigeGrantsTokensResetsProgressAndOpensThePrestigeShop()
        {
            NewGame();
            Prestige();

            // The helper's prestige pays 24 compressed dust tokens, counts one prestige, empties
            // common dust, locks Dirt again and shows the first-prestige tutorial.
            Assert.Equal(24, Currency(CurrencyId.CompressedDustTokens));
            Assert.Equal(1, Find<GlobalStatisticsManager>().Prestiges);
            Assert.Equal(0, Dust(DustTypeId.CommonDust).StoredLumps);
            Assert.False(Dust(DustTypeId.Dirt).unlocked);
            Assert.Equal("Your First Prestige!", Text("TutorialPopup(Clone)/Title"));

            Click("PrestigeShopButton");
            Click("UpgradeRow(Clone)#1/BuyButton");
            // The Locations upgrade reaches max level in one purchase costing 20 tokens, leaving 4
            // of 24.
            Assert.True(Find<ShopManager>().GetUpgradeItem(PrestigeShopItemId.Locations).IsMaxLevel);
            Assert.Equal(4, Currency(CurrencyId.CompressedDustTokens));
        }

        [Fact]
        public void ALocationIsUnlockedWithTokensAndTeleportedTo()
        {
            NewGame();
            Prestige();
            Click("PrestigeShopButton");
            Click("UpgradeRow(Clone)#1/BuyButton");
            Key(KeyCode.Escape);
            // Ten more tokens pay for the Neighbour's House row.
            CurrencyContainer(CurrencyId.CompressedDustTokens).CurrencyAmount += 10;
            Click("LocationShopButton");
            Assert.Equal("Neighbour's House", RowTitle("LocationShop(Clone)/Content", 2));

            // The first click buys the location and relabels its button Teleport; the second click
            // teleports, making it the active location.
            Click("LocationRow(Clone)#2/BuyButton");
            Assert.Equal("Teleport", Row("LocationShop(Clone)/Content", 2).Find("BuyButton/AmountText").GetComponent<TMP_Text>().text);
            Click("LocationRow(Clone)#2/BuyButton");

            var locations = Find<LocationManager>();
            Assert.Equal(LocationId.Neighbour, locations.ActiveLocation);
            Assert.Contains(LocationId.Neighbour, locations.GetUnlockedLocations());
        }

        [Fact]
        public void SaveMainMenuDeleteWithThreeConfirmationsAndLoadAgain()
        {
            var folder = NewGame();
            Dust(DustTypeId.CommonDust).StoredLumps += 7;
            Click("SettingsButton");
            Click("SaveButton");
            // Saving from settings shows a notification; the main menu needs a confirm and 0.5 s
            // for WelcomeScene to load, where slot 1 now reads Save 1.
            Assert.Equal("Game successfully saved!", Text("Notification(Clone)/Text"));
            Click("MainMenuButton");
            Click("ConfirmButton");
            Host.Run(0.5f);
            Assert.Equal("WelcomeScene", SceneManager.GetActiveScene().name);
            Assert.Equal("Save 1", Text("SaveMenuEntry(Clone)/Texts/Title"));

            Click("SaveMenuEntry(Clone)#1/PlayButton");
            Host.Run(1f);
            // Loading slot 1 restores the 7 lumps that were saved.
            Assert.Equal(7, Dust(DustTypeId.CommonDust).StoredLumps);
            Click("SettingsButton");
            Click("MainMenuButton");
            Click("ConfirmButton");
            Host.Run(0.5f);

            Click("SaveMenuEntry(Clone)#1/TrashButton");
            // Deleting asks for three confirmations; after them Save1.dat is gone and the slot
            // reads New Game again.
            for (var i = 0; i < 3; i++) Click("ConfirmButton");
            Assert.False(File.Exists(Path.Combine(folder, "SaveData", "Save1.dat")));
            Assert.Equal("New Game", Text("SaveMenuEntry(Clone)/Texts/Title"));

            Click("SaveMenuEntry(Clone)#1/PlayButton");
            Host.Run(1f);
            // A new game in the emptied slot starts with no lumps; Save and Exit then requests a
            // quit and writes Save1.dat anew.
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
            // Toggling fullscreen stores 0, and the frame-rate button stores a cap of 30.
            Click("FullscreenToggle");
            Click("TargetFrameRateButton");
            Assert.Equal(0, PlayerPrefs.GetInt("FullScreen"));
            Assert.Equal(30, PlayerPrefs.GetInt("TargetFrameRate"));
            Click("VSyncDropdown");
            Click("Every Second V Blank");   // a vsync choice clears the cap and is what the dropdown shows
            // Both prefs are compared as one tuple: vsync count 2 and frame-rate cap -1.
            Assert.Equal((2, -1), (PlayerPrefs.GetInt("VSyncCount"), PlayerPrefs.GetInt("TargetFrameRate")));
            Assert.Equal("Every Second V Blank", Text("VSyncDropdown/Label"));

            Click("Gameplay");
            // Turning robot vacuums off stores 0; the Scientific choice must reach both the
            // gameplay settings manager and the dropdown label.
            Click("AVAsEnabledToggle");
            Assert.Equal(0, PlayerPrefs.GetInt("AVAsEnabled"));
            Click("NumberNotationDropdown");
            Click("Scientific");
            Assert.Equal(NumberNotationId.Scientific, Find<GameplaySettingsManager>().GetNumberNotationId());
            Assert.Equal("Scientific", Text("NumberNotationDropdown/Label"));

            Click("Volume");
            // The pointer held down on the slider gives it focus, so five left-arrow presses move
            // it to 50%, seen in the title, the stored pref and the sound manager.
            Assert.True(Host.Down("MasterVolume/Slider"));
            for (var i = 0; i < 5; i++) Key(KeyCode.LeftArrow);
            Assert.Equal("Master Volume 50%", Text("MasterVolume/Title"));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MasterVolume"), 3);
            Assert.Equal(0.5f, Find<_Project.Scripts.SoundScripts.SoundManager>().MasterVolume, 3);

            Click("Sound Effects");
            // Row 1's toggle turns off the VacuumOn effect.
            Click("SoundEffectRow(Clone)#1/SoundEffectToggle");
            Assert.False(SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.VacuumOn));
            var sound = GameObject.Find("Sound");   // hidden and shown again, it still follows the click sound's toggle
            sound.SetActive(false);
            sound.SetActive(true);
            Host.Run(1.5f);
            // Row 7's toggle turns the click sound off; playing it afterwards must leave no
            // ButtonClick source playing on the re-enabled Sound object.
            Click("SoundEffectRow(Clone)#7/SoundEffectToggle");
            Find<_Project.Scripts.SoundScripts.Effects.ButtonClickSoundEffectPlayer>().Play();
            Assert.DoesNotContain(sound.GetComponents<AudioSource>(), source => source.clip.name.EndsWith("ButtonClick") && source.isPlaying);

            Click("Hotkeys");
            Click("HotkeyRow(Clone)#1/HotkeyButton");
            // Clicking row 1's hotkey button makes the next key press, J, the new combo for
            // ToggleVacuum.
            Key(KeyCode.J);
            Assert.Equal(KeyCode.J, Find<_Project.Scripts.Features.Hotkeys.HotkeyManager>().GetActiveKeyCombo("ToggleVacuum").KeyCode);

            Click("Console");
            // The console's first entry holds the hotkey message; Split with a limit of 3 keeps
            // the message, spaces included, as the third part after the first two words.
            Assert.Equal("Hotkey changed!", GameObject.Find("ConsoleSettings(Clone)/Content").transform.GetChild(0)
                .GetComponentInChildren<TMP_Text>().text.Split(' ', 3)[2]);
        }
    }
}
