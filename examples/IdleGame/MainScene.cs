// The "MainScene": the GameManager (world, stats, save, currencies, shops, dust, locations, time, statistics),
// the player with its vacuum, the dust on the GPU, the spawners and robots, the feature managers
// (vacuums, managers, chests, prestige, tutorial, achievements, hotkeys, shop bots, offline rewards, daily
// reward, supporter shop), sound, the console commands and the HUD with its menu buttons. Objects are made
// in the order their Awake needs (the currency manager before the statistics managers).
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts;
using _Project.Scripts.AVA;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Achievements;
using _Project.Scripts.Features.Achievements.Implementations;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.Features.Achievements.UI;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Features.DailyReward;
using _Project.Scripts.Features.Hotkeys;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.EffectManagers;
using _Project.Scripts.Features.OfflineRewards;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Features.ShopAutomation;
using _Project.Scripts.Features.Spawner;
using _Project.Scripts.Features.Spawner.Chests;
using _Project.Scripts.Features.Spawner.Lumps;
using _Project.Scripts.Features.Timelapse;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.ScriptableObjects;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.Sound;
using _Project.Scripts.SoundScripts;
using _Project.Scripts.SoundScripts.Effects;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.HUD.ExclamationController;
using _Project.Scripts.UIScripts.HUD.MenuAvailableCheckers;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.UIScripts.Menus.SettingsMenu;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.UIScripts.Sliders;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleGame.Example
{
    internal static class MainScene
    {
        /// <summary>
        /// Builds a sprite wrapper from a Resources path with a white tint. Unlike Kit.Load,
        /// Resources.Load returns null for a missing sprite, so a wrong path leaves the wrapper's
        /// sprite empty and throws nothing.
        /// </summary>
        static SpriteWrapper Wrapper(string path) => new() { sprite = Resources.Load<Sprite>(path), color = Color.white };

        /// <summary>One icon per id, at folder/id.</summary>
        static List<IdSpriteWrapper<T>> Icons<T>(string folder) where T : System.Enum =>
            System.Enum.GetValues(typeof(T)).Cast<T>()
                .Select(id => new IdSpriteWrapper<T> { id = id, sprites = new[] { Wrapper(folder + "/" + id) } }).ToList();

        /// <summary>
        /// Builds the whole main scene in one pass. Prefabs.Ensure comes first because later steps
        /// read Prefabs.DustLump, Chest, AVA, DustSlider and others. Links between objects that are
        /// made later are filled in at the end of this method, once every target exists.
        /// </summary>
        public static void Build()
        {
            Prefabs.Ensure();
            Common.Camera();
            Common.EventSystem();
            // Materialised once so DustManager and the dust achievements share the same asset
            // instances. Kit.Load throws InvalidOperationException if any dust asset is missing,
            // which aborts the build here, before the GameManager exists.
            var dusts = Data.Dusts().ToList();

            // ---- the GameManager ----
            var gameManager = new GameObject("GameManager");
            // Kit.Load throws if the world dimension asset is absent. worldInfo is kept because
            // the dust shader, both spawners and the AVA manager all point at this one instance.
            var worldInfo = gameManager.AddComponent<WorldInfo>().Set("worldDimension", Kit.Load<Dimension2D>(Data.WorldDimension));
            gameManager.AddComponent<GameInstanceManager>();
            // Overrides two settings' defaults to off: partial quantities and persistent
            // exclamation marks. Any other setting keeps whatever default the manager holds.
            var settings = gameManager.AddComponent<GameplaySettingsManager>().Set("overrideDefaultState", new List<IdObject<SettingId, bool>>
            {
                new(SettingId.PartialQuantities, false), new(SettingId.PersistentExclamationMarks, false)
            });
            gameManager.AddComponent<InGameConsoleManager>();
            var dustManager = gameManager.AddComponent<DustManager>();
            // Gets every dust type from Data.Dusts, including the ones beyond the in-game eight,
            // not only DustsInGame.
            dustManager.DustTypes = dusts;
            // The currency manager reads dust through this DustManager, so the dust types are
            // assigned on the line above before this component is made.
            var currencyManager = gameManager.AddComponent<CurrencyManager>().Set("dustManager", dustManager);
            gameManager.AddComponent<NumberNotationManager>();
            var locationManager = gameManager.AddComponent<LocationManager>();
            gameManager.AddComponent<GameTimeTracker>();
            var gameStats = gameManager.AddComponent<GameStats>();
            var shopManager = gameManager.AddComponent<ShopManager>();
            // The save manager is handed the gameplay settings manager created above, which is why
            // settings is kept in a variable.
            var saveManager = gameManager.AddComponent<SaveManager>().Set("gameplaySettingsManager", settings);
            // Marks the GameManager as saveable. Many objects in this scene get their own
            // SaveableEntity the same way.
            gameManager.AddComponent<SaveableEntity>();

            // ---- the player and its vacuum ----
            var player = new GameObject("Player");
            var mouseFollow = player.AddComponent<PlayerMouseFollow>();
            var playerCharacter = player.AddComponent<PlayerCharacter>();
            // Node defaults to ui true, so the pivot child gets a RectTransform even though the
            // player itself is a plain GameObject; the cast target of GetComponent depends on
            // that.
            var pivot = Kit.Node("VacuumPivot", player.transform).GetComponent<RectTransform>();
            // The vacuum needs the pivot, so the pivot child is created before this component.
            var playerVacuum = player.AddComponent<PlayerVacuum>().Set("vacuumPivot", pivot);
            player.AddComponent<SaveableEntity>();
            // Added by class name through Kit.Add, which searches the game assembly's types and
            // throws ArgumentException if no class has that name. The result is typed only as
            // Component.
            var characters = new GameObject("CharacterManager").Add("CharacterManager");
            // Icons yields one entry per CharacterId value; for example, a value X loads the
            // sprite at Characters/X.
            characters.Set("characterSprites", Icons<CharacterId>("Characters").ToArray());
            playerCharacter.Set("characterManager", characters);

            // ---- statistics (after the currency manager: their Awake reads its containers) ----
            var statistics = Kit.Node("StatisticsManager", gameManager.transform, false);
            var globalStatistics = statistics.AddComponent<GlobalStatisticsManager>();
            var prestigeStatistics = statistics.Add("PrestigeStatisticsManager");
            // The array is typed Component because the prestige manager comes back from Kit.Add as
            // a Component. Both managers receive the same three links.
            foreach (var manager in new Component[] { globalStatistics, prestigeStatistics })
                manager.Set("dustManager", dustManager).Set("playerMouseFollow", mouseFollow).Set("currencyManager", currencyManager);
            statistics.AddComponent<GameStatisticsManager>();
            statistics.AddComponent<SaveableEntity>();

            // ---- feature managers ----
            var vacuumObject = new GameObject("VacuumManager");
            var vacuumManager = vacuumObject.AddComponent<VacuumManager>().Set("playerVacuum", playerVacuum)
                .Set("Vacuums", Data.Vacuums().ToList());
            vacuumObject.AddComponent<SaveableEntity>();
            var managersObject = new GameObject("ManagersManager");
            var managersManager = managersObject.AddComponent<ManagersManager>().Set("shopManager", shopManager)
                .Set("AllManagers", Data.Managers());
            managersObject.AddComponent<SaveableEntity>();
            var chestObject = new GameObject("ChestManager");
            var chestManager = chestObject.AddComponent<ChestManager>();
            var chestRewards = chestObject.AddComponent<ChestRewards>();
            chestObject.AddComponent<SaveableEntity>();
            var timeLapseObject = new GameObject("TimeLapseManager");
            var timeLapseManager = timeLapseObject.AddComponent<TimeLapseManager>();
            timeLapseObject.AddComponent<SaveableEntity>();
            var offlineObject = new GameObject("OfflineRewardsManager");
            var offlineRewards = offlineObject.AddComponent<OfflineRewardsManager>();
            // The DustTimeCalculator sits on the offline rewards object. The AutoVacuum effect
            // manager and the offline rewards manager reach it through this variable.
            var dustTimeCalculator = offlineObject.AddComponent<DustTimeCalculator>();
            offlineObject.AddComponent<SaveableEntity>();
            var tutorialManager = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            var prestigeManager = new GameObject("PrestigeManager").AddComponent<PrestigeManager>();
            var automationObject = new GameObject("ShopAutomationManager");
            automationObject.AddComponent<ShopAutomationManager>().Set("shopManager", shopManager).Set("currencyManager", currencyManager)
                .Set("gameStats", gameStats).Set("locationManager", locationManager).Set("dustManager", dustManager);
            automationObject.AddComponent<SaveableEntity>();
            var dailyObject = new GameObject("DailyRewardManager");
            // Daily rewards are linked to the tutorial manager, which must therefore be created
            // first, on the line above.
            var dailyReward = dailyObject.AddComponent<DailyRewardManager>().Set("tutorialManager", tutorialManager);
            dailyObject.AddComponent<SaveableEntity>();
            var menuObject = new GameObject("MenuManager");
            var menuManager = menuObject.AddComponent<MenuManager>();
            var quantityManager = menuObject.AddComponent<QuantityManager>().Set("gameplaySettingsManager", settings);
            var hotkeyObject = new GameObject("HotkeyManager");
            var hotkeyManager = hotkeyObject.AddComponent<HotkeyManager>().Set("menuManager", menuManager).Set("dustManger", dustManager)
                .Set("globalStatisticsManager", globalStatistics);
            // Set after the component exists, because each hotkey's persistent listener is bound
            // to this hotkeyManager instance.
            hotkeyManager.Set("Hotkeys", InspectorHotkeys(hotkeyManager));
            hotkeyObject.AddComponent<HotkeyUILabelManager>();
            hotkeyObject.AddComponent<SaveableEntity>();
            var igpObject = new GameObject("IGPShopManager");
            var igpShopManager = igpObject.AddComponent<IGPShopManager>();
            var mtx = igpObject.AddComponent<MtxGlobalSaveManager>();
            igpObject.AddComponent<SaveableEntity>();
            // The IGP shop is wired after its MtxGlobalSaveManager and SaveableEntity are added to
            // the same object. Its client settings use $IDLE_API_URL when that variable is set.
            igpShopManager.Set("gameStats", gameStats).Set("currencyManager", currencyManager).Set("shopManager", shopManager)
                .Set("managersManager", managersManager).Set("saveManager", saveManager).Set("mtxGlobalSaveManager", mtx)
                .Set("ClientSettings", Data.Http("IGPClientSettings"));

            // ---- dust on the GPU, attraction, spawners, robots ----
            var dustShader = new GameObject("DustShaderManager").AddComponent<DustShaderManager>();
            // These four assets use plain Resources.Load, so a missing mesh, compute shader or
            // material leaves the field null instead of throwing.
            dustShader.mesh = Resources.Load<Mesh>("Dust/ParticleMesh");
            dustShader.worldInfo = worldInfo;
            dustShader.dustManager = dustManager;
            dustShader.dustCompute = Resources.Load<ComputeShader>("Dust/DustCompute");
            dustShader.instancedMaterial = Resources.Load<Material>("Dust/ParticleMaterial");
            // The attract point manager is not kept, because nothing later in the build refers to
            // it.
            new GameObject("AttractPointManager").AddComponent<AttractPointManager>().Set("playerVacuum", playerVacuum);
            // The particle spawner is kept because the buildup panel reads it later, along with
            // the lump and chest spawners.
            var particleSpawner = new GameObject("DustParticleSpawner").AddComponent<DustParticleSpawner>().Set("globalStatisticsManager", globalStatistics);
            particleSpawner.dustShaderManager = dustShader;
            particleSpawner.dustManager = dustManager;
            particleSpawner.gameStats = gameStats;
            // Uses the DustLump prefab registered by Prefabs.Ensure. vacuumManager was created
            // earlier, so it can be linked here directly.
            var lumpSpawner = new GameObject("LumpSpawner").AddComponent<LumpSpawner>().Set("spawnablePrefab", Prefabs.DustLump)
                .Set("worldInfo", worldInfo).Set("locationManager", locationManager).Set("dustManager", dustManager)
                .Set("gameStats", gameStats).Set("vacuumManager", vacuumManager);
            var chestSpawnerObject = new GameObject("ChestSpawner");
            var chestSpawner = chestSpawnerObject.AddComponent<ChestSpawner>().Set("spawnablePrefab", Prefabs.Chest)
                .Set("worldInfo", worldInfo).Set("locationManager", locationManager).Set("tutorialManager", tutorialManager)
                .Set("chestManager", chestManager).Set("gameStats", gameStats).Set("globalStatisticsManager", globalStatistics)
                .Set("chestSprites", new List<IdObject<ChestId, Sprite>>
                {
                    new(ChestId.Common, Resources.Load<Sprite>("Chests/Common")), new(ChestId.Golden, Resources.Load<Sprite>("Chests/Golden"))
                });
            chestSpawnerObject.AddComponent<SaveableEntity>();
            var avaManager = new GameObject("AVAManager").AddComponent<AVAManager>().Set("gameplaySettingsManager", settings);
            // Public fields are assigned directly. The gameplay settings link goes through Set on
            // the line above.
            avaManager.avaPrefab = Prefabs.AVA;
            avaManager.worldInfo = worldInfo;

            // ---- manager effects ----
            var effects = new GameObject("EffectManagers");
            effects.AddComponent<EffectManagerManager>().Set("gameStats", gameStats);
            // Each effect manager gets its own non-UI child under EffectManagers. They share
            // managersManager and differ in the other links they get.
            Kit.Node("AutoVacuum", effects.transform, false).AddComponent<AutoVacuumEffectManager>().Set("managersManager", managersManager)
                .Set("locationManager", locationManager).Set("dustTimeCalculator", dustTimeCalculator).Set("dustManager", dustManager);
            Kit.Node("MoneyMultiplier", effects.transform, false).AddComponent<MoneyMultiplierEffectManager>().Set("managersManager", managersManager)
                .Set("locationManager", locationManager).Set("gameStats", gameStats);
            Kit.Node("PrestigeToken", effects.transform, false).AddComponent<PrestigeTokenEffectManager>().Set("managersManager", managersManager)
                .Set("gameStats", gameStats);
            Kit.Node("SpawnRate", effects.transform, false).AddComponent<SpawnRateEffectManager>().Set("managersManager", managersManager)
                .Set("locationManager", locationManager).Set("gameStats", gameStats);

            // ---- achievements ----
            var achievementManager = Achievements(dusts, shopManager, managersManager, globalStatistics, chestManager,
                igpShopManager, menuManager, playerVacuum);
            new GameObject("SteamAchievementManager").AddComponent<SteamAchievementManager>().Set("achievementManager", achievementManager);

            // ---- sound ----
            var sound = new GameObject("Sound");
            var soundManager = sound.AddComponent<SoundManager>();
            // Each Kit.Audio call adds a further AudioSource to the same Sound object and loads
            // its clip from Audio/<name>. A missing clip leaves that source's clip null.
            sound.AddComponent<ThemePlayer>().Set("soundManager", soundManager).Set("audioSource", Kit.Audio(sound, "Theme"));
            sound.AddComponent<ButtonClickSoundEffectPlayer>().Set("soundManager", soundManager).Set("buttonClickSound", Kit.Audio(sound, "ButtonClick"));
            sound.AddComponent<CrackleSoundEffectPlayer>().Set("soundManager", soundManager)
                .Set("crackleStartSound", Kit.Audio(sound, "CrackleStart")).Set("crackleEndSound", Kit.Audio(sound, "CrackleEnd"))
                .Set("crackleLoopSound", Kit.Audio(sound, "CrackleLoop")).Set("crackleOffInterval", 0.5f).Set("particleThreshold", 1f);
            sound.AddComponent<SpawnablePickupSoundEffectPlayer>().Set("soundManager", soundManager).Set("lumpPickupSound", Kit.Audio(sound, "LumpPickup"));
            sound.AddComponent<TokenPickupSoundEffectPlayer>().Set("soundManager", soundManager).Set("tokenPickupSound", Kit.Audio(sound, "TokenPickup"));
            sound.AddComponent<VacuumSoundEffectPlayer>().Set("soundManager", soundManager).Set("vacuumOnSound", Kit.Audio(sound, "VacuumOn"))
                .Set("vacuumOffSound", Kit.Audio(sound, "VacuumOff")).Set("vacuumLoopSound", Kit.Audio(sound, "VacuumLoop"));

            // Fully qualified because the class shares its name with its namespace segment.
            new GameObject("ConsoleCommands").AddComponent<_Project.Scripts.ConsoleCommands.ConsoleCommands>();

            // ---- the HUD ----
            var canvas = Common.Canvas();
            // The HUD, its slider panel and the dust slider holder are UI nodes under the canvas;
            // HUDController gets the holder and the slider prefab.
            var hud = Kit.Node("HUD", canvas);
            var sliderPanel = Kit.Node("SliderPanel", hud);
            var sliderHolder = Kit.Node("DustSliderHolder", sliderPanel);
            hud.AddComponent<HUDController>().Set("dustManager", dustManager).Set("dustLumpSliderPrefab", Prefabs.DustSlider)
                .Set("DustSliderHolder", sliderHolder);
            foreach (var id in new[] { CurrencyId.Money, CurrencyId.VacuumTokens, CurrencyId.CompressedDustTokens })
            {
                // The node name comes from the enum value, for example CurrencyId.Money gives
                // MoneySlider. Prefabs.SliderParts is run on each of the three.
                var slider = Kit.Node(id + "Slider", sliderPanel);
                slider.AddComponent<CurrencySliderController>().currencyId = id;
                Prefabs.SliderParts(slider);
            }
            var menus = Kit.Node("Menus", canvas);
            // The Menus node is made before the menu buttons so the menu manager has its parent.
            // The dust menu asset is passed separately from the other menus.
            menuManager.Set("menuParent", menus.transform).Set("dustMenu", Data.Menu("DustMenu"))
                .Set("dustManager", dustManager).Set("quantityManager", quantityManager);
            MenuButtons(hud.transform, menuManager, shopManager, globalStatistics, currencyManager, chestManager, tutorialManager,
                achievementManager);
            // The daily reward button is made outside MenuButtons. It opens the DailyReward menu
            // asset through OpenMenuVoid, with the asset stored as a fixed persistent argument.
            var dailyButton = Kit.Button(hud, "DailyRewardButton", "Daily Reward");
            dailyButton.OnClick<MenuSO>(menuManager.OpenMenuVoid, Data.Menu("DailyReward"));
            // The button's GameObject is handed over, not the Button component.
            dailyReward.Set("dailyRewardMenuButton", dailyButton.gameObject);

            var buildup = Kit.Node("BuildupPanel", hud);
            // The LayoutElement and the three text children are created inside the Set chain, so
            // they exist only as these links.
            buildup.AddComponent<BuildUpPanelController>().Set("rectTransform", buildup.GetComponent<RectTransform>())
                .Set("layoutElement", buildup.AddComponent<LayoutElement>()).Set("chestManager", chestManager)
                .Set("globalStatisticsManager", globalStatistics).Set("gameStats", gameStats)
                .Set("dustParticleSpawner", particleSpawner).Set("lumpSpawner", lumpSpawner).Set("chestSpawner", chestSpawner)
                .Set("particlesText", Kit.Text(buildup, "Particles")).Set("lumpsText", Kit.Text(buildup, "Lumps"))
                .Set("chestText", Kit.Text(buildup, "Chests"));
            new GameObject("BuildupPanelManager").AddComponent<BuildupPanelManager>().Set("gameplaySettingsManager", settings).Set("buildupPanel", buildup);

            var disabled = Kit.Node("DisabledControls", hud);
            var movementText = Kit.Text(disabled, "MovementDisabled");
            var vacuumText = Kit.Text(disabled, "VacuumDisabled");
            // Both notices start hidden; the DisabledControlsNotifications component receives the
            // text objects.
            movementText.gameObject.SetActive(false);
            vacuumText.gameObject.SetActive(false);
            var disabledControls = disabled.AddComponent<DisabledControlsNotifications>().Set("hotkeyManager", hotkeyManager)
                .Set("movementDisabledText", movementText).Set("vacuumDisabledText", vacuumText);
            // Set here, not at the vacuum manager's creation, because the notifications object
            // exists only from this point on.
            vacuumManager.Set("disabledControlsNotifications", disabledControls);

            var notifications = Kit.Node("Notifications", canvas);
            notifications.AddComponent<ContentSizeFitter>();
            notifications.AddComponent<NotificationManager>().Set("notificationPf", Prefabs.Notification);
            var tutorialHolder = Kit.Node("TutorialHolder", canvas);
            var dropdownHolder = Kit.Node("AchievementDropdownHolder", canvas);
            new GameObject("AchievementDropdownManager").AddComponent<AchievementDropdownManager>()
                .Set("achievementDropdownPrefab", Prefabs.AchievementDropdown).Set("holder", dropdownHolder.transform);
            var gutter = Kit.Node("Gutter", canvas);
            gutter.AddComponent<GutterController>().Set("gameStats", gameStats).Set("gutterImage", gutter.GetComponent<Image>());
            // The issue prompt is added last on this canvas, after the HUD, menus, notifications
            // and holders.
            Common.EncounteredIssue(canvas);

            // ---- the remaining inspector links ----
            gameStats.Set("shopManager", shopManager).Set("dustManager", dustManager).Set("igpShopController", igpShopManager);
            shopManager.Set("dustManager", dustManager).Set("locationManager", locationManager).Set("gameStats", gameStats)
                .Set("globalStatisticsManager", globalStatistics).Set("managersManager", managersManager)
                .Set("timeLapseManager", timeLapseManager).Set("vacuumManager", vacuumManager).Set("chestManager", chestManager)
                .Set("tutorialManager", tutorialManager);
            // Each list holds one sprite per enum value, loaded from folder/value, for example
            // Shops/Dust/<id>. Missing files give null sprites without an error.
            shopManager.dustShopItemSprites = Icons<DustShopItemId>("Shops/Dust");
            shopManager.avaShopItemSprites = Icons<AVAShopItemId>("Shops/AVA");
            shopManager.prestigeShopSprites = Icons<PrestigeShopItemId>("Shops/Prestige");
            shopManager.premiumIcons = Icons<PremiumShopItemId>("Shops/Premium");
            shopManager.locationsShopSprites = Icons<LocationId>("Locations");
            shopManager.chestShopSprites = Icons<ChestShopItemId>("Shops/Chest");
            shopManager.shopAutomationShopSprites = Icons<ShopAutomationShopItemId>("Shops/ShopAutomation");
            shopManager.currencyIcons = Icons<CurrencyId>("Currencies");
            shopManager.gravityWellSprite = Wrapper("GravityWell/Well");
            shopManager.vacuumSprite = Wrapper("Vacuums/Canvas");
            shopManager.locationIconSprite = Wrapper("Locations/Icon");
            // The sprite stack goes through Kit.Load, so a missing DustLump stack throws, unlike
            // the icon sprites above.
            shopManager.spriteStackSO = Kit.Load<SpriteStackSO>(Data.DustLumpStack);
            globalStatistics.Set("timeLapseManager", timeLapseManager).Set("chestManager", chestManager);
            chestManager.Set("chestRewards", chestRewards).Set("shopManager", shopManager).Set("saveManager", saveManager);
            chestRewards.Set("timeLapseManager", timeLapseManager).Set("currencyManager", currencyManager).Set("gameStats", gameStats)
                .Set("prestigeManager", prestigeManager).Set("shopManager", shopManager)
                .Set("globalStatisticsManager", globalStatistics).Set("offlineRewardsManager", offlineRewards);
            timeLapseManager.Set("offlineRewardsManager", offlineRewards);
            // The offline rewards menu asset is a public field; the other links below go through
            // Set.
            offlineRewards.offlineRewardsMenuSO = Data.Menu("OfflineRewards");
            offlineRewards.Set("gameStats", gameStats).Set("dustManager", dustManager).Set("menuManager", menuManager)
                .Set("dustTimeCalculator", dustTimeCalculator).Set("managersManager", managersManager)
                .Set("locationManager", locationManager);
            // The tutorial holder node made under the canvas is passed as holder, with the popup
            // prefab from Prefabs.
            tutorialManager.Set("holder", tutorialHolder).Set("prefab", Prefabs.TutorialPopup)
                .Set("globalStatisticsManager", globalStatistics).Set("shopManager", shopManager).Set("dustManager", dustManager)
                .Set("currencyManager", currencyManager).Set("chestManager", chestManager);
        }

        /// <summary>HotkeyManager's own hotkeys (the menus' come from their data): ids the code names, keys chosen.</summary>
        static List<HotkeyManager.Hotkey> InspectorHotkeys(HotkeyManager manager)
        {
            // Wraps one call in a fresh UnityEvent as a persistent listener, so the hotkey is
            // stored like one wired in the inspector, with its id, title and default key.
            HotkeyManager.Hotkey Hotkey(string id, string title, KeyCode key, UnityAction call)
            {
                var action = new UnityEvent();
                UnityEventTools.AddPersistentListener(action, call);
                return new HotkeyManager.Hotkey { ID = id, Title = title, defaultKeyCode = key, action = action };
            }

            // Five hotkeys: Space toggles suction, F toggles movement, Q toggles labels, and X and
            // Z step the quantity forward and back.
            return new List<HotkeyManager.Hotkey>
            {
                Hotkey("ToggleVacuum", "Toggle Vacuum", KeyCode.Space, manager.ToggleVacuumSuction),
                Hotkey("ToggleMovement", "Toggle Movement", KeyCode.F, manager.TogglePlayerMovement),
                Hotkey("ToggleHotkeyLabels", "Toggle Hotkey Labels", KeyCode.Q, manager.ToggleHotkeyLabels),
                Hotkey("NextQuantity", "Next Quantity", KeyCode.X, manager.NextQuantity),
                Hotkey("PreviousQuantity", "Previous Quantity", KeyCode.Z, manager.PreviousQuantity),
            };
        }

        /// <summary>
        /// The bottom and top menu buttons: each opens its menu; the ones the game unlocks later carry their
        /// unlock checker, and the shop buttons their exclamation mark.
        /// </summary>
        static void MenuButtons(Transform hud, MenuManager menuManager, ShopManager shopManager, GlobalStatisticsManager globalStatistics,
            CurrencyManager currencyManager, ChestManager chestManager, TutorialManager tutorialManager, AchievementManager achievementManager)
        {
            // Every button made by the local Button helper is parented to this bar.
            var bar = Kit.Node("MenuButtons", hud);
            // The label is the menu asset's Title, and Data.Menu throws if the asset is missing.
            // DustMenu alone uses OpenDustMenu; the others pass their MenuSO to OpenMenuVoid.
            GameObject Button(string id)
            {
                var menu = Data.Menu(id);
                var button = Kit.Button(bar, id + "Button", menu.Title);
                if (id == "DustMenu") button.OnClick(menuManager.OpenDustMenu);
                else button.OnClick<MenuSO>(menuManager.OpenMenuVoid, menu);
                return button.gameObject;
            }

            // Adds a "!" text child and the given controller type. The controller gets that child
            // as exclamationGO and is returned so callers can add a shopId.
            T Exclamation<T>(GameObject button) where T : ExclamationController
            {
                var mark = Kit.Text(button, "ExclamationMark", "!").gameObject;
                return button.AddComponent<T>().Set("exclamationGO", mark);
            }

            // Unlocks the button at a tutorial step. Each use gets the same three managers and
            // differs only in the step.
            void Step(GameObject button, InitialTutorialStepUnlockedChecker.Step step) =>
                button.AddComponent<InitialTutorialStepUnlockedChecker>().Set("globalStatisticsManager", globalStatistics)
                    .Set("shopManager", shopManager).Set("currencyManager", currencyManager).Set("step", step);

            // navigatesTo is given the same id as the menu asset, for example "AVAShop".
            void ShopChecker(GameObject button, string id) => button.AddComponent<ShopUnlockedChecker>().Set("navigatesTo", id);

            // The dust menu button gets the BuyUpgrade step checker and the all-dust exclamation
            // controller.
            var dust = Button("DustMenu");
            Step(dust, InitialTutorialStepUnlockedChecker.Step.BuyUpgrade);
            Exclamation<ExclamationAllDustController>(dust);
            // The deposit shop gets only its SellDust step checker, with no exclamation mark.
            Step(Button("DustDepositShop"), InitialTutorialStepUnlockedChecker.Step.SellDust);
            var vacuums = Button("VacuumShop");
            Step(vacuums, InitialTutorialStepUnlockedChecker.Step.BuyVacuum);
            Exclamation<ExclamationShopController>(vacuums).Set("shopId", ShopId.VacuumShop);
            // These four shops each get a shop unlock checker and a shop exclamation mark keyed by
            // the matching ShopId.
            foreach (var (id, shopId) in new[] { ("AVAShop", ShopId.AVAShop), ("PrestigeShop", ShopId.PrestigeShop),
                         ("LocationShop", ShopId.LocationShop), ("ShopAutomationShop", ShopId.ShopAutomationShop) })
            {
                var button = Button(id);
                ShopChecker(button, id);
                Exclamation<ExclamationShopController>(button).Set("shopId", shopId);
            }
            // The manager shop has a shop unlock checker but no exclamation mark.
            ShopChecker(Button("ManagerShop"), "ManagerShop");
            Button("GravityWell").AddComponent<GravityWellUnlockedChecker>().Set("navigatesTo", "GravityWell");
            var chests = Button("ChestShop");
            // The chest button's checker and its exclamation controller both need the chest
            // manager.
            chests.AddComponent<ChestMenuUnlockedChecker>().Set("chestManager", chestManager).Set("globalStatisticsManager", globalStatistics);
            Exclamation<ExclamationChestShopController>(chests).Set("shopId", ShopId.ChestShop).Set("chestManager", chestManager);
            var premium = Button("PremiumShop");
            // The premium button's checker receives no links here.
            premium.AddComponent<PremiumUnlockedChecker>();
            Exclamation<ExclamationShopController>(premium).Set("shopId", ShopId.PremiumShop);
            // These four buttons open their menus with no unlock checker and no mark.
            foreach (var id in new[] { "IGPShop", "Settings", "Statistics", "Skins" }) Button(id);
            var achievements = Button("Achievements");
            // Added by class name through Kit.Add. The "!" child is made inline, not through
            // Exclamation, because that helper requires an ExclamationController type.
            achievements.Add("ExclamationAchievementController").Set("achievementManager", achievementManager)
                .Set("exclamationGO", Kit.Text(achievements, "ExclamationMark", "!").gameObject);
        }

        /// <summary>One child per achievement (each with its data asset and its own save section), as the code's classes are.</summary>
        static AchievementManager Achievements(List<DustSO> dusts, ShopManager shopManager, ManagersManager managersManager,
            GlobalStatisticsManager globalStatistics, ChestManager chestManager, IGPShopManager igpShopManager, MenuManager menuManager,
            PlayerVacuum playerVacuum)
        {
            var root = new GameObject("AchievementManager");
            var manager = root.AddComponent<AchievementManager>();

            // Each achievement is a non-UI child named id plus "Achievement" with its own
            // SaveableEntity. For example, "GameTime" loads Achievements/GameTime. An asset
            // argument replaces the id only in that path.
            T Achievement<T>(string id, string asset = null) where T : AbstractAchievement
            {
                var go = Kit.Node(id + "Achievement", root.transform, false);
                var achievement = go.AddComponent<T>();
                achievement.AchievementSO = Kit.Load<AchievementSO>("Achievements/" + (asset ?? id));
                go.AddComponent<SaveableEntity>();
                return achievement;
            }

            // Plain Resources.Load, so a missing icon gives null instead of an exception.
            Sprite Icon(string id) => Resources.Load<Sprite>("Achievements/" + id);

            Achievement<DustUnlockedAchievement>("UnlockDust");
            Achievement<UnlockFirstVacuumAchievement>("UnlockFirstVacuum");
            Achievement<UnlockFirstAVAAchievement>("UnlockFirstAVA").Set("shopManager", shopManager);
            Achievement<GameTimeAchievement>("GameTime").Set("icon", Icon("GameTime"));
            Achievement<UnlockFirstLocationAchievement>("UnlockFirstLocation");
            Achievement<PrestigesAchievement>("Prestiges").Set("icon", Icon("Prestiges")).Set("globalStatisticsManager", globalStatistics);
            Achievement<ClickDiscordAchievement>("ClickDiscord");
            Achievement<ClickRedditAchievement>("ClickReddit");
            Achievement<RobotCharacterAchievement>("RobotCharacter");
            Achievement<SupporterShopOpenAchievement>("SupporterShopOpen").Set("menuManager", menuManager);
            Achievement<RideAnAVAAchievement>("RideAnAVA").Set("playerVacuum", playerVacuum);
            Achievement<FirstPrestigeAchievement>("FirstPrestige");
            Achievement<UnlockManagersAchievement>("UnlockManagers").Set("shopManager", shopManager);
            Achievement<AcademyHireAchievement>("AcademyHire");
            Achievement<OwnManagersAchievement>("OwnManagers").Set("icon", Icon("OwnManagers")).Set("managersManager", managersManager);
            Achievement<MergeManagersAchievement>("MergeManagers");
            Achievement<SixStarManagerAchievement>("SixStarManager");
            Achievement<OwnEnthusiastAchievement>("OwnEnthusiast").Set("igpShopManager", igpShopManager);
            Achievement<OwnExpertAchievement>("OwnExpert").Set("igpShopManager", igpShopManager);
            Achievement<BuyTokensAchievement>("BuyTokens");
            Achievement<OwnTenAvasAchievement>("OwnTenAvas").Set("shopManager", shopManager);
            Achievement<MaxedAvasAchievement>("MaxedAvas").Set("shopManager", shopManager);
            Achievement<ManagerAllLocationsAchievement>("ManagerAllLocations").Set("shopManager", shopManager)
                .Set("managersManager", managersManager);
            Achievement<OpenCommonChestsAchievement>("OpenCommonChests").Set("icon", Icon("OpenCommonChests"))
                .Set("globalStatisticsManager", globalStatistics).Set("chestManager", chestManager);
            Achievement<OpenGoldenChestAchievement>("OpenGoldenChest").Set("chestManager", chestManager)
                .Set("globalStatisticsManager", globalStatistics);
            Achievement<ExceedChestStorageCapacityAchievement>("ExceedChestStorageCapacity").Set("chestManager", chestManager);
            // Only dust types in the in-game list get an achievement. For example, CommonDust
            // makes the child CommonDustAchievement with asset Achievements/Dust/CommonDust, and
            // its dustSO is set to that dust.
            foreach (var dust in dusts.Where(d => DustManager.AllDustTypesOrderedInGame.Contains(d.dustTypeId)))
                Achievement<DustCollectedAchievement>(dust.dustTypeId.ToString(), "Dust/" + dust.dustTypeId).dustSO = dust;
            return manager;
        }
    }
}
