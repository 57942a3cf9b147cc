using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Platformer.PlatformerWorld;

namespace Tests.Platformer
{
    /// <summary>
    /// Playing a level (issue 4): the example's level builder with its gameplay objects (LevelGameplay.cs, x positions
    /// there), the game's own classes, and the player driven by pointer events on the HUD's walk, jump and fire buttons.
    /// Each test puts the player on the floor a little before the part of the level it plays.
    /// </summary>
    public class PlayTests
    {
        /// <summary>A fresh world and data folder, level `index` of the forest loaded directly, the player at x once the level has faded in.</summary>
        private static void StartLevel(float x, int index = 0)
        {
            Fresh();
            var game = new Game();
            game.RefreshWorldsInfo();
            LevelArguments.world = game.GetWorlds()[0];
            LevelArguments.levelIndex = index;
            LevelArguments.hasNext = index < LevelArguments.world.GetLevelsCount() - 1;
            SceneManager.LoadScene("Scenes/forest/" + index);
            Host.Step();
            PlayerObject.transform.position = new Vector3(x, 0f, 0f);
            Host.Run(3.5f);   // the player appears, then blinks (untouchable but by spikes) for 2.9 s
        }

        private static GameObject PlayerObject => GameObject.Find("Player");

        private static float PlayerX => PlayerObject.transform.position.x;

        private static bool Exists(string name) => GameObject.Find(name) != null;

        private static int Pref(string key) => PlayerPrefs.GetInt(key);

        private static int HealthIcons
        {
            get
            {
                int n = 0;
                for (int i = 1; i <= 3; i++) if (Exists("Health " + i)) n++;
                return n;
            }
        }

        private static void Hold(string button, float seconds)
        {
            Assert.True(Host.Down(button), button);
            Host.Run(seconds);
            Assert.True(Host.Up(button), button);
        }

        /// <summary>Holds the right walk button until the player is at x, then lets go (it slows down over about 1.3 units).</summary>
        private static void WalkTo(float x, bool release = true)
        {
            Assert.True(Host.Down("Right Button"));
            for (int frames = 0; PlayerX < x && frames < 1000; frames++) Host.Step();
            if (release)
            {
                Assert.True(Host.Up("Right Button"));
                Host.Run(0.5f);
            }
        }

        private static void Jump() => Assert.True(Host.Down("Jump Button"));

        private static void Fire(float seconds = 0.05f) => Hold("Fire Button", seconds);

        /// <summary>Jumps where the player stands and fires near the top of the jump.</summary>
        private static void JumpAndFire()
        {
            Jump();
            Host.Run(0.2f);
            Fire();
        }

        [Fact]
        public void WalkingThroughThunderItemsRaisesTheScoreAndAJumpTakesTheHighOne()
        {
            StartLevel(0f);
            WalkTo(7f);
            Assert.Equal("4", Text("Score Value"));
            Assert.Equal(4, Pref("stat_items"));

            WalkTo(12f, false);
            Jump();
            Host.Run(1.2f);
            Assert.Equal("5", Text("Score Value"));
            Assert.Equal(5, Pref("stat_items"));
        }

        [Fact]
        public void JumpingClearsTheSpikesAndThePool()
        {
            StartLevel(8f);
            WalkTo(12f, false);
            Jump();
            WalkTo(23f, false);
            Jump();
            WalkTo(32f);

            Assert.Equal(0, Pref("stat_deaths"));
            Assert.Equal(3, HealthIcons);
        }

        [Fact]
        public void WalkingIntoTheSpikesKillsAndTheLevelRestarts()
        {
            StartLevel(12f);
            Hold("Right Button", 0.6f);
            Assert.Equal(1, Pref("stat_deaths"));
            Assert.Equal(0, HealthIcons);

            Host.Run(2.5f);   // a second, then the fade and the reload
            Assert.Equal("Scenes/forest/0", SceneManager.GetActiveScene().path);
            Assert.Equal(3, HealthIcons);
            Assert.True(PlayerX < 1f);
        }

        [Fact]
        public void TheDeadHurtPoolKills()
        {
            StartLevel(24f);
            Hold("Right Button", 0.6f);
            Assert.Equal(1, Pref("stat_deaths"));
            Assert.Equal(0, HealthIcons);
        }

        [Fact]
        public void AKeyShowsOnTheHudAndOpensItsDoor()
        {
            StartLevel(32f);
            Image greenKey = GameObject.Find("Green Key").GetComponent<Image>();
            Assert.False(greenKey.enabled);

            WalkTo(35f);              // over the key, short of the door
            Assert.True(greenKey.enabled);

            Hold("Right Button", 0.5f); // into the door's panel: the key is used, the gates open
            Assert.False(greenKey.enabled);
            Assert.True(PlayerX < 39.5f);
            Host.Run(2.5f);
            WalkTo(43f);
            Assert.True(PlayerX > 41f, "through the green door: " + PlayerX);

            Hold("Right Button", 1f);  // the pink door without its key stays shut
            Assert.True(PlayerX < 47.5f, "stopped at the pink door: " + PlayerX);
        }

        [Fact]
        public void TheSingleHurtPlateTakesOneHealth()
        {
            StartLevel(58f);
            Hold("Right Button", 0.6f);
            Assert.Equal(2, HealthIcons);
            Assert.Equal(0, Pref("stat_deaths"));
        }

        [Fact]
        public void ThePowerButtonOpensTheElectricDoor()
        {
            StartLevel(63f);
            Hold("Right Button", 1f);
            Assert.True(PlayerX < 69.5f, "the electric door stops the player: " + PlayerX);
            Host.Run(2.5f);
            WalkTo(72f);
            Assert.True(PlayerX > 71f, "through the electric door: " + PlayerX);
        }

        [Fact]
        public void ShootingTheTntBreaksTheBoxBehindItAndTheBlastHurtsTheNearPlayer()
        {
            StartLevel(72f);
            Hold("Right Button", 0.5f);   // up against the TNT
            Fire();
            Host.Run(1f);

            Assert.False(Exists("TNT Box"));
            Assert.Equal(2, Pref("stat_boxes"));   // the TNT box and the wooden box
            Assert.Equal(2, HealthIcons);
        }

        [Fact]
        public void TntShotFromAfarLeavesThePlayerWhole()
        {
            StartLevel(71f);
            Fire();
            Host.Run(1f);
            Assert.Equal(2, Pref("stat_boxes"));
            Assert.Equal(3, HealthIcons);
        }

        [Fact]
        public void CuttingTheRopeDropsTheBoxOnThePlayer()
        {
            StartLevel(80f);
            WalkTo(84f);       // under the hanging box
            JumpAndFire();
            Host.Run(2f);

            Assert.False(GameObject.Find("Rope").GetComponent<BoxCollider2D>().enabled);
            Assert.Equal(1, Pref("stat_boxes"));
            Assert.Equal(2, HealthIcons);
        }

        [Fact]
        public void ThreeLaserHitsBreakTheWall()
        {
            StartLevel(90f);
            Fire(0.5f);   // three shots, 0.2 s apart
            Host.Run(0.5f);
            Assert.False(Exists("Breakable Wall"));
        }

        [Fact]
        public void TheLollySmallGetsFedUpAndTurnsIntoALollyBig()
        {
            StartLevel(96f);
            JumpAndFire();       // the shot turns it toward the player
            Host.Run(2f);
            WalkTo(102.5f);      // close below its shelf
            Host.Run(5f);

            Assert.False(Exists("Lolly Small"));
            Assert.True(Exists("Lolly Big(Clone)"));
        }

        [Fact]
        public void ShootingTheRoverDownCountsAnEnemy()
        {
            StartLevel(112f);
            WalkTo(115f);
            Host.Run(2f);      // it sees the player and comes on
            Fire(1.6f);
            Host.Run(2.5f);

            Assert.Equal(1, Pref("stat_enemies"));
            Assert.False(Exists("Rover"));
        }

        [Fact]
        public void TheTurretShotHurtsAndShootingTheTurretCountsAnEnemy()
        {
            StartLevel(136f);   // past the rover, which faces the other way
            WalkTo(138f);
            Host.Run(4.5f);     // it fires every 2 to 4 s while on screen
            Assert.Equal(2, HealthIcons);

            Fire(1.2f);
            Host.Run(1f);
            Assert.Equal(1, Pref("stat_enemies"));
            Assert.False(Exists("Turret"));
        }

        [Fact]
        public void ReachingTheFinishCompletesTheLevelAndNextLoadsTheNextOne()
        {
            StartLevel(235f);
            WalkTo(243f, false);
            Host.Run(4f);

            Assert.Equal("Total score: 0", Text("Score Text"));
            Assert.Equal("Enemies destroyed: 0", Text("Enemies Text"));
            Assert.StartsWith("Time spent: 0:0", Text("Time Text"));
            Assert.Equal(1, Pref("forest_1"));

            Assert.True(Host.Click("Next Button"));
            Host.Run(2f);
            Assert.Equal("Scenes/forest/1", SceneManager.GetActiveScene().path);
            Assert.Equal(1, LevelArguments.levelIndex);
        }

        [Fact]
        public void NextOnTheWorldsLastLevelGoesBackToTheLevelChooser()
        {
            StartLevel(235f, 4);
            WalkTo(243f, false);
            Host.Run(4f);

            Assert.True(Host.Click("Next Button"));
            Host.Run(2f);
            Assert.Equal("Scenes/ChooseLevel", SceneManager.GetActiveScene().path);
        }

        // ---- issue 12: the parts after the turret, the player's shot smoke, the screens' thunder hint and title images ----

        [Fact]
        public void ThePoweredMagneticFieldLiftsTheLollyBigAndThePlayerWalksUnderIt()
        {
            StartLevel(148f);
            WalkTo(153f);   // over the power button
            Host.Run(1.5f);
            Assert.True(GameObject.Find("Lolly Big").transform.position.y > 4.5f);
            WalkTo(163f);
            Assert.True(PlayerX > 162f);
            Assert.Equal(3, HealthIcons);
        }

        [Fact]
        public void TheLollyBigsArmHurtsThePlayerAndItSmokes()
        {
            StartLevel(155f);
            Hold("Right Button", 0.5f);
            Assert.Equal(2, HealthIcons);
            Assert.True(Exists("Lolly Smoke Cloud(Clone)"));
        }

        [Fact]
        public void TheLiftedLollyBigsArmConnectsThePowerToTheBridgeOverTheGap()
        {
            StartLevel(148f);
            Transform platform = GameObject.Find("Platform").transform;
            Assert.True(platform.position.x < 160f);   // drawn back while unpowered
            WalkTo(153f);
            Host.Run(5.5f);   // the Lolly rises, its arm enters the connector, the bridge slides out
            Assert.Equal(172f, platform.position.x, 2);
            WalkTo(181f);
            Assert.True(PlayerX > 180f);
            Assert.Equal(0, Pref("stat_deaths"));
        }

        [Fact]
        public void TheSpringButtonDropsAWoodenBoxAndATntBoxIntoTheTrashArea()
        {
            StartLevel(183f);
            GameObject wooden = GameObject.Find("Wooden Box(Clone)"), tnt = GameObject.Find("TNT Box(Clone)");
            Assert.True(wooden.transform.position.y > 6f);
            WalkTo(189f);   // over the spring button
            Host.Run(1.5f);
            Assert.True(wooden.transform.position.y < 1f);
            Assert.True(tnt == null);
            // the trash area (scaled 2.5 x 2) covers its sprite, not that size scaled again
            Assert.Equal(new Vector2(2.5f, 2f), (Vector2)GameObject.Find("TNT Box Trash Area").GetComponent<BoxCollider2D>().bounds.size);
        }

        [Fact]
        public void TheRoverGateSpawnsANewRoverAfterThePlayerDestroysIts()
        {
            StartLevel(195f);
            GameObject first = GameObject.Find("Rover(Clone)");
            Assert.True(first != null);
            Fire(1.6f);
            Host.Run(2.5f);
            Assert.True(first == null);
            Host.Run(4.5f);
            Assert.True(Exists("Rover(Clone)"));
        }

        [Fact]
        public void WalkingUnderTheSignFreesItsBoard()
        {
            StartLevel(218f);
            WalkTo(226f);
            Host.Run(1f);
            Assert.True(GameObject.Find("Board Front").transform.position.y < 1f);   // hung at y 4, down on the floor
        }

        [Fact]
        public void TheZoomAreaZoomsTheCameraOut()
        {
            StartLevel(226f);
            WalkTo(227.5f);   // short of the area (x 230..234, sized by its scale): no zoom yet
            Assert.Equal(Objects.MainCamera.MinZoom, Camera.main.orthographicSize);
            WalkTo(233f);
            Host.Run(1.5f);
            Assert.True(Camera.main.orthographicSize > 9.5f);
        }

        [Fact]
        public void APlayerShotLeavesASmokePuff()
        {
            StartLevel(90f);
            Fire();
            Host.Run(0.5f);
            Assert.True(Exists("Laser Shot Smoke(Clone)"));
        }

        [Fact]
        public void TheWorldChooserShowsTheThunderCountAndItsHintOnceByItselfThenOnClick()
        {
            Fresh();
            PlayerPrefs.SetInt("stat_items", 7);
            SceneManager.LoadScene("Scenes/ChooseWorld");
            Host.Run(0.1f);
            Assert.Equal("7", Text("Value"));
            Assert.False(Exists("Hint"));
            Host.Run(3.5f);
            Assert.True(Exists("Hint"));
            Assert.True(Host.Click("Thunder Hint"));
            Host.Run(0.5f);
            Assert.False(Exists("Hint"));
            Assert.True(Host.Click("Thunder Hint"));
            Host.Run(0.5f);
            Assert.True(Exists("Hint"));
        }

        [Fact]
        public void TheTitleScreensBirdLooksItsTitleBouncesAndItsWireFlickers()
        {
            Fresh();
            SceneManager.LoadScene("Scenes/Main");
            Host.Run(0.5f);
            Sprite eyes = GameObject.Find("Bird Eyes").GetComponent<Image>().sprite;
            Assert.Contains(eyes, new[] { "open_1", "open_2", "closed" }.Select(n => Resources.Load<Sprite>("Sprites/bird_eyes_" + n)));
            Assert.NotEqual(1f, GameObject.Find("Title").transform.localScale.x);
            Assert.Equal(0.75f, GameObject.Find("Wire").GetComponent<Image>().color.a);
        }
    }
}
