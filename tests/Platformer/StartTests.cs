/*
 * Drives the platformer example from its title screen through the menus, world and level choice, a
 * level's HUD and controls, settings, credits, ads and statistics, checking each result against
 * scene paths, named game objects, PlayerPrefs and a captured log. StartGame has to run before the
 * other helpers, because it assigns the shared output writer and loads the Main scene they click
 * through. Click and the Host calls send input and then advance simulated time. Assertions read
 * the active scene, objects found by name, the first AudioSource on SoundManager, and tagged lines
 * written to output.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;
using static Tests.Platformer.PlatformerWorld;

namespace Tests.Platformer
{
    /// <summary>
    /// The platformer's start (examples/Platformer): each job a player reaches from the title screen,
    /// through the example's own scene builders and the game's classes, with clicks as the command loop sends them.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Writer returned by Fresh and replaced on every StartGame; tests search its text for
        /// lines tagged [analytics], [ad] or [open url], and clear its builder to see only what
        /// comes after a given step.
        /// </summary>
        private StringWriter output;

        /// <summary>A fresh world and data folder, the scenes registered, the title screen after its intro.</summary>
        private void StartGame(string dataFolder = null)
        {
            output = Fresh(dataFolder);
            MainScreenArguments.showInitialAnimation = true;   // the game's statics as a new program has them
            MainScreenArguments.showInitialShadow = false;
            SceneManager.LoadScene("Scenes/Main");
            Host.Run(3f);
        }

        /// <summary>
        /// Fails the test when Host.Click reports that nothing took the click, then runs the given
        /// seconds. Callers pass 0 where the effect is checked at once, as for dialogs and toggles,
        /// and 2 where a level scene must load.
        /// </summary>
        private static void Click(string name, float wait = 1f)
        {
            Assert.True(Host.Click(name), "no active object took a click: " + name);
            Host.Run(wait);
        }

        /// <summary>
        /// A full path such as "Scenes/Main", which is why every comparison spells out the folder.
        /// </summary>
        private static string ActiveScene => SceneManager.GetActiveScene().path;

        /// <summary>
        /// GameObject.Find returns only active objects and null when none matches, so Assert.Null
        /// here means a dialog or button has gone.
        /// </summary>
        private static GameObject Find(string name) => GameObject.Find(name);

        /// <summary>
        /// The music is the first source on SoundManager; the settings test treats every source
        /// after it as a sound-effect source.
        /// </summary>
        private static AudioSource Music => Find("SoundManager").GetComponents<AudioSource>()[0];

        /// <summary>From the title screen to the first forest level.</summary>
        private static void EnterFirstLevel()
        {
            Click("Play Button");
            Click("Button");          // the forest tile (the first world)
            Click("01", 2f);
        }

        [Fact]
        public void TitleScreen_PlaysItsIntroAndTheMenuMusic()
        {
            StartGame();

            Assert.Equal("Scenes/Main", ActiveScene);
            // The cast to Vector2 leaves z out of the check, so only x and y must have reached 1.
            Assert.Equal(Vector2.one, (Vector2)Find("Play Button").transform.localScale);   // popped in
            Assert.Equal(0f, Find("Title").transform.localPosition.x);   // slid in
            Assert.Equal("player_release_1", Find("Player").GetComponent<Image>().sprite.name);   // landed on Play
            Assert.True(Music.isPlaying);
            Assert.Equal("music_menu", Music.clip.name);
            Assert.Contains("[analytics] screen_visit {screen_name=Main}", output.ToString());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void Music_PlaysAgainAfterAStopAndAFadeOut()
        {
            StartGame();
            SoundManager.StopMusic();
            SoundManager.PlayMusic(Audio.MUSIC_MENU);   // the same track again
            Assert.True(Music.isPlaying);

            // A slow stop starts a fade, and PlayMusic half a second into it must still win: three
            // seconds later the level track plays at full volume.
            SoundManager.StopMusicSlowly();
            Host.Run(0.5f);
            SoundManager.PlayMusic(Audio.MUSIC_LEVEL);  // another track while the fade runs
            Host.Run(3f);
            Assert.Equal("music_level", Music.clip?.name);
            Assert.Equal(1f, Music.volume);

            // Here the fade is allowed to finish before PlayMusic, which must bring the volume
            // back from where the fade left it to 1.
            SoundManager.StopMusicSlowly();
            Host.Run(3f);                               // the fade has ended
            SoundManager.PlayMusic(Audio.MUSIC_MENU);
            Assert.True(Music.isPlaying);
            Assert.Equal(1f, Music.volume);
        }

        [Fact]
        public void Menus_OpenAndGoBack()
        {
            StartGame();

            // Each menu follows the same naming, a "<menu> Button" on the title screen and a
            // "Scenes/<menu>" scene with its own Back Button.
            foreach (string menu in new[] { "Settings", "Credits", "Stats" })
            {
                Click(menu + " Button");
                Assert.Equal("Scenes/" + menu, ActiveScene);
                Click("Back Button");
                Assert.Equal("Scenes/Main", ActiveScene);
            }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void QuitDialog_OpensOnEscape_NoClosesIt_YesQuits()
        {
            StartGame();

            // Down, step, up, step puts the key press and its release in separate frames, so the
            // game sees Escape go down once.
            Host.KeyDown(KeyCode.Escape); Host.Step(); Host.KeyUp(KeyCode.Escape); Host.Step();
            Assert.NotNull(Find("Quit Game Dialog"));
            Click("No Button", 0f);
            Assert.Null(Find("Quit Game Dialog"));

            Host.KeyDown(KeyCode.Escape); Host.Step(); Host.KeyUp(KeyCode.Escape); Host.Step();
            Click("Yes Button", 0f);
            // Yes does not end the test host; it only sets QuitRequested, which is what the test
            // can observe.
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void ChooseWorld_TheCityShowsItsPayLock_AnUnpaidPurchaseKeepsItLocked()
        {
            StartGame();
            Click("Play Button");
            Assert.Equal("Scenes/ChooseWorld", ActiveScene);
            Assert.NotNull(Find("Lock"));   // only the paid world's lock is shown

            // Clicking the lock starts a purchase that the log shows cancelled, so the scene, the
            // lock and the bought flag all stay as they were.
            Click("Lock");

            string log = output.ToString();
            Assert.Contains("[analytics] Purchaser Buy {ProductId=world_roofs_and_walls}", log);
            Assert.Contains("[analytics] Purchaser Buy Result {ProductId=world_roofs_and_walls,Value=UserCancelled}", log);
            Assert.Equal("Scenes/ChooseWorld", ActiveScene);
            Assert.NotNull(Find("Lock"));
            Assert.False(Purchaser.IsProductBought(Products.WorldRoofsAndWalls));
        }

        [Fact]
        public void ChooseLevel_OnlyAvailableLevelsCanBeClicked()
        {
            StartGame();
            Click("Play Button");
            Click("Button");
            Assert.Equal("Scenes/ChooseLevel", ActiveScene);

            // On fresh data level 02 is not open: the click is taken by an active object but the
            // scene stays on ChooseLevel.
            Click("02", 2f);
            Assert.Equal("Scenes/ChooseLevel", ActiveScene);

            Click("01", 2f);
            Assert.Equal("Scenes/forest/0", ActiveScene);
            // ChooseLevel passes its choice through the static LevelArguments, index 0 with
            // hasNext true, since the forest has further levels.
            Assert.Equal(0, LevelArguments.levelIndex);
            Assert.True(LevelArguments.hasNext);
        }

        [Fact]
        public void Level_ShowsItsHud_AndThePlayerWalksWhileTheButtonIsHeld()
        {
            StartGame();
            EnterFirstLevel();

            Assert.Equal("0", Text("Score Value"));
            foreach (string name in new[] { "Health 1", "Health 2", "Health 3", "Walk Buttons Panel", "Action Panel", "Pause Button" })
                Assert.NotNull(Find(name));
            Assert.Contains("[analytics] level_start {level_name=FOREST_0}", output.ToString());
            Assert.Equal("music_level", Music.clip.name);

            // Holds Right for half a second, releases, waits half a second and reads x, then waits
            // again: the first read must be over one unit ahead of the start, and the second,
            // rounded to two decimals, equal to the first.
            float x = Find("Player").transform.position.x;
            Assert.True(Host.Down("Right Button"));
            Host.Run(0.5f);
            Assert.True(Host.Up("Right Button"));
            Host.Run(0.5f);
            float walked = Find("Player").transform.position.x;
            Host.Run(0.5f);
            Assert.True(walked > x + 1f);
            Assert.Equal(walked, Find("Player").transform.position.x, 2);   // stopped on release
            Assert.Equal(0f, Find("Player").transform.position.y, 1);         // on the floor

            // The jump must take the player above 1.5 within 0.3 seconds and back to the floor, to
            // one decimal, within two more.
            Assert.True(Host.Down("Jump Button"));
            Host.Run(0.3f);
            Assert.True(Find("Player").transform.position.y > 1.5f);
            Host.Run(2f);
            Assert.Equal(0f, Find("Player").transform.position.y, 1);         // landed

            Assert.True(Host.Down("Fire Button"));
            Host.Run(0.1f);
            Assert.True(Host.Up("Fire Button"));
            // Unity names an instantiated copy with a "(Clone)" suffix, so this finds a beam fired
            // by the press.
            Assert.NotNull(Find("Laser Beam(Clone)"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void Level_PauseResume_QuitDialog_SettingsAndBack_Quit()
        {
            StartGame();
            EnterFirstLevel();

            Click("Pause Button");
            // Pause stops time with a zero timeScale, and Resume restores it to 1.
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(Find("Resume Button"));
            Click("Resume Button");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Find("Resume Button"));

            Click("Pause Button");
            Click("Quit Button", 0f);
            Assert.NotNull(Find("Quit Level Dialog"));
            Click("No Button", 0f);
            Assert.Null(Find("Quit Level Dialog"));

            // Settings opens on top of the paused level as a second loaded scene, and Back unloads
            // it, leaving the level active.
            Click("Settings Button");
            Assert.Equal(2, SceneManager.sceneCount);   // settings over the paused level
            Assert.Contains("[analytics] screen_visit {screen_name=Options,From=Level}", output.ToString());
            Click("Back Button");
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.Equal("Scenes/forest/0", ActiveScene);

            // The Quit Button is still found after Back, so the pause menu is still showing;
            // leaving through Yes must also reset timeScale to 1.
            Click("Quit Button", 0f);
            Click("Yes Button");
            Assert.Contains("[analytics] level_quit {level_name=FOREST_0}", output.ToString());
            Assert.Equal("Scenes/ChooseLevel", ActiveScene);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void Settings_SoundAndMusicToggles_MuteAndAreKeptAcrossARestart()
        {
            // A folder of its own, so the restart below reads only the options this test saved.
            string data = NewFolder();
            StartGame(data);
            Click("Settings Button");

            Click("Sound Toggle", 0f);
            Click("Music Toggle", 0f);

            // Music at 0 and every other source at 0 shows each toggle muting its own kind of
            // sound.
            Assert.Equal(0f, Music.volume);
            Assert.All(Find("SoundManager").GetComponents<AudioSource>().Skip(1), s => Assert.Equal(0f, s.volume));

            StartGame(data);   // the program starts again on the same data folder
            Assert.Equal(0f, Music.volume);
            Click("Settings Button");
            Assert.False(Find("Sound Toggle").GetComponent<Toggle>().isOn);
            Assert.False(Find("Music Toggle").GetComponent<Toggle>().isOn);
        }

        [Fact]
        public void Credits_EmailOpensAMailUrl()
        {
            StartGame();
            Click("Credits Button");

            Click("Email Button", 0f);

            // The log line carries a mailto link with a subject parameter, which is what the game
            // hands to the URL opener.
            Assert.Contains("[open url] mailto:developer@example.com?subject=", output.ToString());
            Assert.Contains("[analytics] Tap Email Me Button", output.ToString());
            Assert.Null(Find("Instagram Button"));   // no remote Instagram link
        }

        [Fact]
        public void Ads_TheBannerShowsOnMenusAndPause_TheVideoAfterALevel()
        {
            StartGame();
            Assert.Contains("[ad] menuBanner", output.ToString());
            EnterFirstLevel();
            // Clearing after the level starts means the banner line checked next comes from the
            // pause menu, not the title screen.
            output.GetStringBuilder().Clear();
            Click("Pause Button");
            Assert.Contains("[ad] menuBanner", output.ToString());
            Click("Resume Button");

            // After the summary the game rolls Random.value against the remote probability (0.5 by default): the
            // level is played again with one seed after another until one roll has shown the video and one has not.
            bool shown = false, missed = false;
            // At most eight seeds, stopping as soon as both outcomes have been seen.
            for (int seed = 1; seed <= 8 && !(shown && missed); seed++)
            {
                // Reloading the active scene restarts the same level; one step lets its objects
                // exist before Find.
                SceneManager.LoadScene(ActiveScene);
                Host.Step();
                output.GetStringBuilder().Clear();
                // Seeding just before the finish fixes the sequence Random.value returns for this
                // run's roll.
                Random.InitState(seed);
                Find("Player").transform.position = Find("Level Finish").transform.position;   // at the finish
                Host.Run(10f);
                if (output.ToString().Contains("[ad] video")) shown = true; else missed = true;
            }
            Assert.True(shown && missed);
        }

        // ---- issue 2: the screens' rules ----

        [Fact]
        public void ChoosingAWorld_WritesEachLevelsStatus_AnAvailableLevelStaysSo()
        {
            StartGame();
            // Set after the title screen but before Play, to see whether choosing a world
            // overwrites a level already open.
            PlayerPrefs.SetInt("forest_2", 1);

            Click("Play Button");

            // Only each world's first level and the forest_2 set above read 1; the other levels
            // checked read 2, so rewriting the statuses left the open level as it was.
            Assert.Equal(1, PlayerPrefs.GetInt("forest_0"));
            Assert.Equal(2, PlayerPrefs.GetInt("forest_1"));
            Assert.Equal(1, PlayerPrefs.GetInt("forest_2"));
            Assert.Equal(2, PlayerPrefs.GetInt("forest_4"));
            Assert.Equal(1, PlayerPrefs.GetInt("city_0"));
            Assert.Equal(2, PlayerPrefs.GetInt("city_3"));
            // Index 0 is the forest, the world behind the first tile; level 2 is the forest_2
            // entry set above.
            World forest = Find("WorldChooseManager").GetComponent<WorldChooser>().GetWorlds()[0];
            Assert.Equal(LevelStatus.AVAILABLE, forest.GetLevelStatus(2));
            Assert.Equal(LevelStatus.LOCKED, forest.GetLevelStatus(3));
        }

        [Fact]
        public void SettingsToggles_WriteTheirOptions()
        {
            StartGame();
            Click("Settings Button");

            Click("Sound Toggle", 0f);
            Click("Music Toggle", 0f);
            Click("Joystick Toggle", 0f);
            // One click on each toggle writes 0, 0 and 1, and a second click writes them back, so
            // each click flips its own option.
            Assert.Equal(0, PlayerPrefs.GetInt("option_sound_on"));
            Assert.Equal(0, PlayerPrefs.GetInt("option_music_on"));
            Assert.Equal(1, PlayerPrefs.GetInt("option_left_handed_joystick"));

            Click("Sound Toggle", 0f);
            Click("Music Toggle", 0f);
            Click("Joystick Toggle", 0f);
            Assert.Equal(1, PlayerPrefs.GetInt("option_sound_on"));
            Assert.Equal(1, PlayerPrefs.GetInt("option_music_on"));
            Assert.Equal(0, PlayerPrefs.GetInt("option_left_handed_joystick"));
        }

        [Fact]
        public void StatisticsScreen_ShowsTheSavedCounters()
        {
            StartGame();
            // Written after startup but before the Stats scene loads, which reads the counters
            // when it is shown.
            PlayerPrefs.SetInt("stat_items", 5);
            PlayerPrefs.SetInt("stat_enemies", 4);
            PlayerPrefs.SetInt("stat_boxes", 2);
            PlayerPrefs.SetInt("stat_deaths", 1);

            Click("Stats Button");

            // GetComponentsInChildren returns the Text components in hierarchy order, so labels
            // and values alternate as the expected array lists them.
            var rows = Find("Stats Grid").GetComponentsInChildren<Text>().Select(t => t.text);
            Assert.Equal(new[] { "Items collected:", "5", "Enemies killed:", "4", "Boxes exploded:", "2", "Player deaths:", "1" }, rows);
        }
    }
}
