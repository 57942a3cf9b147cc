// The level scenes (Scenes/forest/0..4, Scenes/city/0..3): their layouts were scene data that is not here,
// so every level gets this one plain layout: the HUD on the "GameManager" canvas, the pause and complete-level
// panels, the camera with its bounds, the player, the floor (two pieces around the bridge's gap) and the finish; the
// gameplay objects are in LevelGameplay.cs.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PlatformerExample
{
    public static partial class PlatformerScenes
    {
        /// <summary>
        /// Every level scene is built the same way: the HUD first, then the world, then the player.
        /// Wiring the player's controls finds the walk and action buttons by name, so those panels
        /// must already exist.
        /// </summary>
        static void BuildLevel()
        {
            // Levels do not call Canvas(), so they make their own EventSystem here; without one,
            // no HUD button or EventTrigger entry gets pointer input.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // ---- the HUD: GameManager carries the canvas ----
            GameObject hud = Ui("GameManager", null);
            // The GameManager object is itself the canvas, so Transition(hud) puts the Shadow and
            // both quit dialogs under the HUD root.
            hud.AddComponent<Canvas>();
            var game = hud.AddComponent<GameManager>();
            TransitionManager transition = Transition(hud);
            game.transitionManager = transition;
            game.adsNonRewarded = new GameObject("Ads Non Rewarded").AddComponent<AdsNonRewarded>();
            // OnEscape gives the transition a fresh escape event whose only listener is the game's
            // handler.
            OnEscape(transition, game.OnEscapeClicked);

            GameObject walk = Ui("Walk Buttons Panel", hud);
            Ui("Left Button", walk, typeof(Image));
            Ui("Right Button", walk, typeof(Image));
            GameObject action = Ui("Action Panel", hud);
            Ui("Jump Button", action, typeof(Image));
            Ui("Fire Button", action, typeof(Image));

            GameObject keys = Ui("Keys Panel", hud);
            foreach (string key in new[] { "Green Key", "Pink Key", "Yellow Key" })
                Ui(key, keys).AddComponent<Image>().enabled = false;   // shown while the key is held
            GameObject status = Ui("Status Panel", hud);
            for (int i = 1; i <= 3; i++) Ui("Health " + i, status, typeof(Image));
            GameObject score = Ui("Score Panel", status, typeof(Image));
            Label("Score Value", score, "0");

            // With no label there is no Text child; the two listeners run in the order given,
            // OnPauseTapped before PauseGame.
            Button pause = Button("Pause Button", status, null, game.OnPauseTapped, game.PauseGame);   // in the top bar
            GameObject pausePanel = Ui("Pause Panel", hud, typeof(Image));
            pausePanel.SetActive(false);
            // Quit, Resume and Settings are children of the HUD, not of the pause panel, so hiding
            // the panel does not hide them; they are hidden separately below and handed to the
            // game manager.
            Button quit = Button("Quit Button", hud, "QUIT", transition.PlayMenuButtonClickSound, game.ShowQuiltLevelDialog);
            Button resume = Button("Resume Button", hud, "RESUME", transition.PlayMenuButtonClickSound, game.ResumeGame);
            // Three listeners run in this order: the click sound, then the escape key is set to be
            // ignored, then the settings scene opens.
            Button settings = Button("Settings Button", hud, "SETTINGS", transition.PlayMenuButtonClickSound,
                () => transition.SetEscKeyIgnored(true), transition.GoToSettingsFromLevel);
            foreach (Button b in new[] { quit, resume, settings }) b.gameObject.SetActive(false);

            // The score, enemies and time labels start empty; the panel is hidden only after its
            // children are made, and an inactive parent hides them all.
            GameObject complete = Ui("Complete Level Panel", hud, typeof(Image));
            Button("Back Button", complete, "LEVELS", transition.PlayMenuButtonClickSound, transition.GoToLevelChooser);
            Button("Next Button", complete, "NEXT", transition.PlayMenuButtonClickSound, game.OnNextLevelTap);
            Label("Message Text", complete, "LEVEL COMPLETE!");
            Label("Score Text", complete, "");
            Label("Enemies Text", complete, "");
            Label("Time Text", complete, "");
            complete.SetActive(false);

            // Find returns null if the dialog's name changes, and reading gameObject from it would
            // then throw.
            GameObject quitLevel = transition.transform.Find("Quit Level Dialog").gameObject;
            Label("Text", quitLevel, "Quit the level?");
            // OnLevelQuit runs before the level chooser opens; the No button gets no click sound.
            Button("Yes Button", quitLevel, "YES", game.OnLevelQuit, transition.GoToLevelChooser);
            Button("No Button", quitLevel, "NO", game.HideQuitLevelDialog);

            game.uiElements = new[] { walk, action, pause.gameObject };
            game.backButton = quit.gameObject;
            game.resumeButton = resume.gameObject;
            game.settingsButton = settings.gameObject;
            game.pauseStatePanel = pausePanel;
            game.completeLevelPanel = complete;
            game.keysPanel = keys;
            game.statusPanel = status;

            // ---- the world ----
            var camera = new GameObject("MainCamera") { tag = "MainCamera" };
            // A z of -10 puts the camera in front of the objects at z 0, and it starts 4 units
            // above the player's start.
            camera.transform.position = new Vector3(0f, 4f, -10f);
            camera.AddComponent<Camera>().orthographicSize = Objects.MainCamera.MinZoom;
            camera.AddComponent<CameraFollow>();
            // The side markers sit at x -12 and 258, at the camera's starting height of 4; the
            // bottom and top markers sit at y -3 and 30, at x 80. The floor spans x -16 to 262, so
            // each side marker is 4 units inside its end.
            Bound("Camera Bound Left", -12f, 4f);
            Bound("Camera Bound Right", 258f, 4f);
            Bound("Camera Bound Bottom", 80f, -3f);
            Bound("Camera Bound Top", 80f, 30f);
            var background = new GameObject("Background").AddComponent<Parallaxing>();
            background.sprite = Sprite("background");
            background.speedFactor = 0.5f;

            // A center of 75 and a width of 182 give 75 - 91 = -16 to 75 + 91 = 166; the second
            // piece starts at 178, so the gap is 12 units wide.
            Static("Floor", new Vector2(75f, -5f), new Vector2(182f, 10f));   // top at y = 0, x -16..166
            Static("Floor", new Vector2(220f, -5f), new Vector2(84f, 10f));   // x 178..262, past the bridge's gap
            // The gameplay objects come after the floor and before the finish and the player.
            BuildGameplay();
            // A center y of 1.5 and a height of 3 put the bottom at y 0, on the second floor
            // piece; as a trigger it reports the player passing in without blocking it.
            GameObject finish = Static("Level Finish", new Vector2(245f, 1.5f), new Vector2(1f, 3f));
            finish.tag = "Level Finish";
            finish.GetComponent<BoxCollider2D>().isTrigger = true;

            // Renaming any of the four buttons above makes its Find return null, and the wiring
            // then throws.
            GameObject player = AddPlayer();
            var playerScript = player.GetComponent<Player>();
            Wire(walk.transform.Find("Left Button").gameObject, playerScript.WalkLeft, playerScript.Stop);
            Wire(walk.transform.Find("Right Button").gameObject, playerScript.WalkRight, playerScript.Stop);
            Wire(action.transform.Find("Jump Button").gameObject, playerScript.Jump, null);
            Wire(action.transform.Find("Fire Button").gameObject, playerScript.StartFire, playerScript.StopFire);
        }

        /// <summary>The player standing on the floor: body, sprite, animator, its collider and its laser.</summary>
        static GameObject AddPlayer()
        {
            // NameToLayer returns -1 when the project has no "Player" layer, so that layer must
            // exist.
            var player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
            player.transform.position = new Vector3(0f, 0f, 0f);
            // Inspector values not known: chosen so that a jump (a force of 1700 for one step) rises about 3 units.
            var body = player.AddComponent<Rigidbody2D>();
            body.mass = 2.5f;
            body.gravityScale = 3f;
            Sprite(player, "player_idle");
            player.AddComponent<Animator>();
            var script = player.AddComponent<Player>();
            script.hurtStateSprite = Sprite("player_hurt");
            script.whiteFlash = Host.Prefab("White Flash");
            Sprite(script.whiteFlash, "white_flash");
            script.whiteFlash.AddComponent<WhiteFlash>();

            Collider(Part("Collider", player, new Vector2(0f, 1f), 1f), new Vector2(1f, 2f), false);

            var laser = new GameObject("LaserSource").AddComponent<LaserSource>();
            // SetParent with false keeps local values, so the next line's position is relative to
            // the player.
            laser.transform.SetParent(player.transform, false);
            laser.transform.localPosition = Objects.Laser.PlayerSource.ForIdleState;
            laser.laser = Host.Prefab("Laser Beam");
            Sprite(laser.laser, "laser_beam");
            // A gravity scale of 0 keeps the beam from falling. The beam, its bang and the bang's
            // smoke are each made as a prefab and linked below: beam to bang, bang to smoke.
            laser.laser.AddComponent<Rigidbody2D>().gravityScale = 0f;
            laser.laser.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.15f);
            laser.laser.tag = "Player Laser";
            GameObject bang = Host.Prefab("Laser Bang");
            Sprite(bang, "laser_bang");
            GameObject smoke = Host.Prefab("Laser Shot Smoke");
            Sprite(smoke, "laser_smoke");
            bang.AddComponent<LaserBang>().smokeCloud = smoke.AddComponent<LaserShotSmoke>();
            laser.laser.AddComponent<LaserBeam>().laserBang = bang;
            return player;
        }

        /// <summary>A hold button: pointer down starts the action, pointer up ends it.</summary>
        static void Wire(GameObject button, UnityEngine.Events.UnityAction down, UnityEngine.Events.UnityAction up)
        {
            OnPointer(button, EventTriggerType.PointerDown, down);
            // Without an up action the button gets only a pointer-down entry.
            if (up != null) OnPointer(button, EventTriggerType.PointerUp, up);
        }

        /// <summary>A camera bound marker (its sprite's extents count in the camera's limits).</summary>
        static void Bound(string name, float x, float y)
        {
            Sprite(Object(name, null, new Vector2(x, y), Vector2.one), "camera_bound");
        }

        /// <summary>A static box on the "Colliders" layer (no body: it never moves).</summary>
        static GameObject Static(string name, Vector2 center, Vector2 size)
        {
            var go = new GameObject(name) { layer = LayerMask.NameToLayer("Colliders") };
            go.transform.position = center;
            // With no Rigidbody2D the box collider is static; the object is returned so callers
            // can tag it or make it a trigger, as the finish does.
            go.AddComponent<BoxCollider2D>().size = size;
            return go;
        }
    }
}
