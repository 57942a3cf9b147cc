// The platformer's scenes as the Unity editor held them: for each scene name the game loads, the objects,
// components, inspector fields and button wiring that the game's code looks up or calls. Listeners are wired
// as persistent (inspector) calls. The level scenes are in LevelScene.cs.
using System;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PlatformerExample
{
    public static partial class PlatformerScenes
    {
        /// <summary>Registers a builder for every scene the game loads.</summary>
        public static void Register()
        {
            // Each name maps to its builder; Program starts the game at "Scenes/Main".
            Host.RegisterScene("Scenes/Main", BuildMain);
            Host.RegisterScene("Scenes/Settings", BuildSettings);
            Host.RegisterScene("Scenes/Credits", BuildCredits);
            Host.RegisterScene("Scenes/Stats", BuildStats);
            Host.RegisterScene("Scenes/ChooseWorld", BuildChooseWorld);
            Host.RegisterScene("Scenes/ChooseLevel", BuildChooseLevel);
            // Each world registers "Scenes/<directory>/<i>" for i from 0 to levelsCount - 1, and
            // all of them are built by the one BuildLevel. A world with levelsCount 3 gets /0, /1
            // and /2; one with 0 gets none.
            foreach (WorldsCollection.WorldSpec world in WorldsCollection.Worlds)
                for (int i = 0; i < world.levelsCount; i++)
                    Host.RegisterScene("Scenes/" + world.directory + "/" + i, BuildLevel);
        }

        // ---- screens ----

        static void BuildMain()
        {
            // Only the title scene adds the kept objects, and it adds them before its own screen
            // objects.
            AddKeptObjects();
            GameObject canvas = Canvas();
            TransitionManager transition = Transition(canvas);
            // Sprite loads from Resources, so a missing sprite leaves its field null rather than
            // failing here.
            var main = new GameObject("MainScreen").AddComponent<MainScreen>();
            main.transitionManager = transition;
            main.playerFallSprite = Sprite("player_fall");
            main.playerNoseSprite1 = Sprite("player_nose_1");
            main.playerNoseSprite2 = Sprite("player_nose_2");
            main.playerReleaseSprite1 = Sprite("player_release_1");
            main.playerReleaseSprite2 = Sprite("player_release_2");
            // Escape on the title screen calls the screen's own handler.
            OnEscape(transition, main.OnEscapeClicked);

            Ui("Title", canvas, typeof(Image), typeof(Bounce));
            Ui("Author", canvas, typeof(Image));
            // BirdEyes goes on the object after its Image, so the Image exists when the component
            // is added.
            var eyes = Ui("Bird Eyes", canvas, typeof(Image)).AddComponent<BirdEyes>();
            eyes.open1 = Sprite("bird_eyes_open_1");
            eyes.open2 = Sprite("bird_eyes_open_2");
            eyes.closed = Sprite("bird_eyes_closed");
            Ui("Wire", canvas, typeof(Image), typeof(UIWire));
            MenuButton("Settings Button", canvas, "SETTINGS", transition, transition.GoToSettings);
            MenuButton("Credits Button", canvas, "CREDITS", transition, transition.GoToCredits);
            MenuButton("Stats Button", canvas, "STATS", transition, transition.GoToStats);
            MenuButton("Play Button", canvas, "PLAY", transition, transition.GoToWorldChooser);
            Ui("Player", canvas, typeof(Image));

            // Transition made this dialog under the Shadow; Find returns null if the name changes,
            // and reading gameObject would then throw.
            GameObject quit = transition.transform.Find("Quit Game Dialog").gameObject;
            Label("Text", quit, "Quit the game?");
            // The dialog's buttons have no click sound.
            Button("Yes Button", quit, "YES", transition.QuitGame);
            Button("No Button", quit, "NO", transition.ToggleGameQuitDialog);
        }

        static void BuildSettings()
        {
            // Screens other than the title do not add the kept objects.
            GameObject canvas = Canvas();
            TransitionManager transition = Transition(canvas);
            OnEscape(transition, transition.GoBackFromSettings);

            var options = new GameObject("GameOptionsManager").AddComponent<GameOptionsManager>();
            // The three toggles are handed to the options manager by field, and each gets a child
            // label named "Label".
            options.soundOptionToggle = Toggle("Sound Toggle", canvas, "SOUND");
            options.musicOptionToggle = Toggle("Music Toggle", canvas, "MUSIC");
            options.joystickOptionToggle = Toggle("Joystick Toggle", canvas, "LEFT-HANDED CONTROLS");

            // A scene of its own holds a Purchaser (the kept one is in another scene); the game destroys the copy.
            var purchaser = new GameObject("Purchaser").AddComponent<Purchaser>();
            new GameObject("PurchaseListener").AddComponent<PurchaseListener>();
            // Both purchase buttons call this scene's Purchaser, not the kept one.
            MenuButton("RemoveAdsButton", canvas, "REMOVE ADS", transition, purchaser.BuyRemoveAds);
            MenuButton("Restore Purchases Button", canvas, "RESTORE PURCHASES", transition, purchaser.RestorePurchases);
            Ui("Debug Info", canvas, typeof(Text), typeof(DebugInfoText));
            // No listener is wired to this button here; its components are added in the order
            // given.
            Ui("Clear Prefs Button", canvas, typeof(Image), typeof(Button), typeof(DebugClearPrefsButton));
            MenuButton("Back Button", canvas, "BACK", transition, transition.GoBackFromSettings);
        }

        static void BuildCredits()
        {
            GameObject canvas = Canvas();
            TransitionManager transition = Transition(canvas);
            // Credits and Stats return to the title on escape.
            OnEscape(transition, transition.GoToMain);
            new GameObject("CreditsScreenManager").AddComponent<CreditsScreenManager>();

            MenuButton("Email Button", canvas, "EMAIL ME", transition, transition.EmailMe);
            var instagram = new GameObject("InstagramInitializer").AddComponent<InstagramInitializer>();
            // The initializer gets the label's and the button's GameObjects, not their components.
            instagram.Text = Label("Instagram Text", canvas, "Follow on Instagram").gameObject;
            instagram.Button = MenuButton("Instagram Button", canvas, "INSTAGRAM", transition, transition.OpenInstagram).gameObject;
            MenuButton("Back Button", canvas, "BACK", transition, transition.GoToMain);
        }

        static void BuildStats()
        {
            GameObject canvas = Canvas();
            TransitionManager transition = Transition(canvas);
            OnEscape(transition, transition.GoToMain);

            // The row template has a Text on the row and a "Value" child with its own Text; the
            // grid's field gets the template itself.
            GameObject row = Host.Prefab("Stats Row");
            row.AddComponent<Text>();
            Host.Prefab("Value", row.transform).AddComponent<Text>();
            Ui("Stats Grid", canvas).AddComponent<StatsGrid>().statsItem = row;
            MenuButton("Back Button", canvas, "BACK", transition, transition.GoToMain);
        }

        static void BuildChooseWorld()
        {
            GameObject canvas = Canvas();
            TransitionManager transition = Transition(canvas);
            OnEscape(transition, transition.GoToMain);
            new GameObject("WorldChooseManager").AddComponent<WorldChooser>();

            // In the world tile template, the tile holds a Button child with an Image, an Overlay
            // and a Lock, then a Name text. Overlay and Lock start hidden, and the Lock has its
            // own Overlay, so two objects named "Overlay" sit at different depths.
            GameObject tile = Host.Prefab("World Item");
            tile.AddComponent<RectTransform>();
            tile.AddComponent<WorldItem>();
            GameObject button = Host.Prefab("Button", tile.transform);
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            Host.Prefab("Image", button.transform).AddComponent<Image>();
            GameObject overlay = Host.Prefab("Overlay", button.transform);
            overlay.AddComponent<Image>();
            overlay.SetActive(false);
            GameObject paymentLock = Host.Prefab("Lock", button.transform);
            paymentLock.AddComponent<Image>();
            Host.Prefab("Overlay", paymentLock.transform).AddComponent<Image>();
            paymentLock.SetActive(false);
            Host.Prefab("Name", tile.transform).AddComponent<Text>();

            // A second template, with fixed text.
            GameObject soon = Host.Prefab("Under Construction");
            soon.AddComponent<Text>().text = "COMING SOON";

            // The grid's inspector points at this scene's own Purchaser (the kept one lives in another scene).
            var purchaser = new GameObject("Purchaser").AddComponent<Purchaser>();
            // The grid gets both templates, this scene's transition manager and its Purchaser.
            var grid = Ui("Worlds Grid", canvas).AddComponent<WorldsGrid>();
            grid.worldSelectItem = tile;
            grid.underConstructionItem = soon;
            grid.transitionManager = transition;
            grid.purchaser = purchaser;
            new GameObject("PurchaseListener").AddComponent<PurchaseListener>().worldsGrid = grid;

            // With no label and no calls, the button has no listener until ToggleHint is added
            // below, and its "Value" label starts empty.
            Button thunder = Button("Thunder Hint", canvas, null);
            var hint = thunder.gameObject.AddComponent<ThunderHint>();
            UnityEventTools.AddPersistentListener(thunder.onClick, hint.ToggleHint);
            Label("Value", thunder.gameObject, "");
            // The hint text sits inside a "Hint" image nested under the button.
            Label("Text", Ui("Hint", thunder.gameObject, typeof(Image)), "Thunder items collected in all levels");
            MenuButton("Back Button", canvas, "BACK", transition, transition.GoToMain);
        }

        static void BuildChooseLevel()
        {
            GameObject canvas = Canvas();
            TransitionManager transition = Transition(canvas);
            // Escape here goes back to the world chooser, not to the title.
            OnEscape(transition, transition.GoToWorldChooser);
            new GameObject("LevelChooseManager").AddComponent<LevelChooser>();

            // In the level tile template, Image, Button and LevelItem sit on the tile, with a
            // "Text" child for its label.
            GameObject item = Host.Prefab("Level Item");
            item.AddComponent<Image>();
            item.AddComponent<Button>();
            item.AddComponent<LevelItem>();
            Host.Prefab("Text", item.transform).AddComponent<Text>();

            var grid = Ui("Levels Grid", canvas).AddComponent<LevelsGrid>();
            grid.levelSelectItem = item;
            grid.transitionManager = transition;
            MenuButton("Back Button", canvas, "BACK", transition, transition.GoToWorldChooser);
        }

        /// <summary>
        /// The objects the game keeps across scenes (DontDestroyOnLoad), in the first scene; when the title
        /// screen loads again the game's own duplicate handling removes the new copies.
        /// </summary>
        static void AddKeptObjects()
        {
            // Six objects, each a scene root with a single component; all are made only in the
            // title scene.
            new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
            new GameObject("SoundManager").AddComponent<SoundManager>();
            new GameObject("Purchaser").AddComponent<Purchaser>();
            new GameObject("RemoteSettingsProvider").AddComponent<RemoteSettingsProvider>();
            new GameObject("AdsInitializer").AddComponent<AdsInitializer>();
            new GameObject("Ads Banner").AddComponent<AdsBanner>();
        }

        // ---- pieces every screen has ----

        /// <summary>The scene's canvas and its event system (the UI's input needs one per scene).</summary>
        static GameObject Canvas()
        {
            // Every screen except the levels gets its EventSystem here.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            // A null parent makes the canvas a root of the scene.
            GameObject canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
            return canvas;
        }

        /// <summary>The fading shadow over the screen, holding the quit dialogs (both hidden by the game at start).</summary>
        static TransitionManager Transition(GameObject canvas)
        {
            // The Shadow is the transition manager's object; both dialogs are its children, which
            // the screens later find by name.
            GameObject shadow = Ui("Shadow", canvas, typeof(Image));
            var transition = shadow.AddComponent<TransitionManager>();
            Ui("Quit Game Dialog", shadow, typeof(Image));
            Ui("Quit Level Dialog", shadow, typeof(Image));
            return transition;
        }

        static void OnEscape(TransitionManager transition, UnityAction call)
        {
            // A new event is assigned each time, so a second call drops the earlier listener; each
            // screen calls this once.
            transition.escapeClickEvent = new TransitionManager.OnEscapeClickEvent();
            UnityEventTools.AddPersistentListener(transition.escapeClickEvent, call);
        }

        // ---- UI elements ----

        static GameObject Ui(string name, GameObject parent, params Type[] components)
        {
            // The RectTransform is given at construction, so the object is a UI object from the
            // start; SetParent with false keeps its local values rather than its world position.
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            // Components are added in the order passed, so one that works with an earlier one must
            // come after it.
            foreach (Type type in components) go.AddComponent(type);
            return go;
        }

        static Text Label(string name, GameObject parent, string text)
        {
            // The label is a child object with the given name, not a component on the parent.
            Text label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        static Sprite Sprite(string name)
        {
            // Paths are under "Sprites/" in a Resources folder; Resources.Load returns null when
            // nothing is there.
            return Resources.Load<Sprite>("Sprites/" + name);
        }

        static Button Button(string name, GameObject parent, string label, params UnityAction[] calls)
        {
            // The Image comes before the Button on the same object.
            Button button = Ui(name, parent, typeof(Image)).AddComponent<Button>();
            // Listeners run in the order passed; with no calls the button does nothing when
            // clicked.
            foreach (UnityAction call in calls) UnityEventTools.AddPersistentListener(button.onClick, call);
            // A null label adds no child, as for the pause and thunder buttons.
            if (label != null) Label("Text", button.gameObject, label);
            return button;
        }

        /// <summary>A menu button: the click sound, then its action.</summary>
        static Button MenuButton(string name, GameObject parent, string label, TransitionManager transition, UnityAction call)
        {
            return Button(name, parent, label, transition.PlayMenuButtonClickSound, call);
        }

        static Toggle Toggle(string name, GameObject parent, string label)
        {
            // As in Button, the Image goes first, and the label is a child named "Label".
            Toggle toggle = Ui(name, parent, typeof(Image)).AddComponent<Toggle>();
            Label("Label", toggle.gameObject, label);
            return toggle;
        }

        /// <summary>Wires a pointer event of an object (an EventTrigger entry, as set in the inspector).</summary>
        static void OnPointer(GameObject go, EventTriggerType type, UnityAction call)
        {
            // An existing trigger is reused, so the down and up entries of a hold button share one
            // EventTrigger.
            EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = type };
            // The event's data is dropped, since the call takes no arguments.
            UnityEventTools.AddPersistentListener(entry.callback, data => call());
            trigger.triggers.Add(entry);
        }
    }
}
