// The prefabs the scenes and the data name (Unity's prefab assets): built once per world, before the first
// scene needs them, and registered under their Resources paths where data files refer to them.
using System;
using System.Collections.Generic;
using _Project.Scripts;
using _Project.Scripts.AVA;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Achievements.UI;
using _Project.Scripts.Features.Spawner.Chests;
using _Project.Scripts.Features.Spawner.Lumps;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.ScriptableObjects;
using _Project.Scripts.UIScripts;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.HUD.ExclamationController;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.UIScripts.Sliders;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.WelcomeScreenScripts;
using _Project.Scripts.WelcomeScreenScripts.Lumps;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IdleGame.Example
{
    /// <summary>
    /// Holds one instance of each shared prefab. Ensure builds them, and the scene builders read
    /// them through the public fields below.
    /// </summary>
    internal static class Prefabs
    {
        static GameObject built;   // the first prefab: gone after Host.Reset, then everything is built again

        /// <summary>
        /// Each of these fields stays null until Ensure has run. VacuumGame and VacuumCanvas are
        /// built too but kept in no field.
        /// </summary>
        public static GameObject ConfirmationDialog, SaveMenuEntry, WelcomeLump, WelcomeAVA;
        public static GameObject DustLump, FloatingText, Chest, AVA;
        public static GameObject DustSlider, Notification, TutorialPopup, AchievementDropdown;
        public static GameObject HoverPanel, SingleLineHoverPanel, UpgradeRow, SpriteStackItem;

        /// <summary>
        /// Builds every prefab in a fixed order, and later builders read fields set earlier.
        /// SingleLineHoverPanel comes before UpgradeRow because the buy button's overlay takes it
        /// as panelPrefab. FloatingText comes before DustLump because the lump stores it.
        /// </summary>
        public static void Ensure()
        {
            // Unity's overloaded equality treats a destroyed object as null. Once the first prefab
            // is destroyed, this check fails and the whole set is rebuilt.
            if (built != null) return;
            // The confirmation dialog doubles as the marker, so only this one object decides
            // whether a rebuild happens.
            built = ConfirmationDialog = BuildConfirmationDialog();
            SaveMenuEntry = BuildSaveMenuEntry();
            WelcomeLump = BuildWelcomeLump();
            WelcomeAVA = BuildAVA("WelcomeAVA", welcome: true);
            HoverPanel = BuildHoverPanel("HoverPanel");
            SingleLineHoverPanel = BuildHoverPanel("SingleLineHoverPanel");
            SpriteStackItem = BuildSpriteStackItem();
            FloatingText = BuildFloatingText();
            DustLump = BuildDustLump();
            Chest = BuildChest();
            AVA = BuildAVA("AVA", welcome: false);
            BuildVacuumGame();
            // VacuumCanvas is made inline as a prefab at Vacuums/VacuumCanvas, with one Image
            // child showing the Vacuums/Canvas sprite.
            Kit.Image(Kit.Prefab("VacuumCanvas", "Vacuums/VacuumCanvas").transform, "Image", "Vacuums/Canvas");
            Notification = BuildNotification();
            TutorialPopup = BuildTutorialPopup();
            UpgradeRow = BuildUpgradeRow("UpgradeRow", typeof(UpgradeRow));
            DustSlider = BuildDustSlider();
            Menus.Build();
            AchievementDropdown = BuildAchievementDropdown();
        }

        /// <summary>
        /// The Yes and No buttons are bound by method name through Kit.Call, and only the
        /// description text is stored on the dialog.
        /// </summary>
        static GameObject BuildConfirmationDialog()
        {
            var root = Kit.Prefab("ConfirmationDialog");
            var dialog = root.AddComponent<ConfirmationDialog>();
            dialog.Set("descriptionText", Kit.Text(root, "Description"));
            Kit.Button(root, "ConfirmButton", "Yes", Kit.Call(dialog, "OnConfirmPressed"));
            Kit.Button(root, "CancelButton", "No", Kit.Call(dialog, "OnCancelPressed"));
            return root;
        }

        static GameObject BuildSaveMenuEntry()
        {
            var root = Kit.Prefab("SaveMenuEntry");
            root.AddComponent<Image>();
            // The entry component is attached through root.Add by name, and its Play and Delete
            // handlers are bound by name as well.
            var entry = root.Add("SaveMenuEntry");
            Kit.Button(root, "PlayButton", "Play", Kit.Call(entry, "OnClick"));
            var texts = Kit.Node("Texts", root);
            var layout = texts.AddComponent<HorizontalLayoutGroup>();
            // Title and date sit side by side under Texts, whose HorizontalLayoutGroup is the one
            // stored as textLayoutGroup.
            entry.Set("textLayoutGroup", layout)
                .Set("titleText", Kit.Text(texts, "Title"))
                .Set("dateText", Kit.Text(texts, "Date"))
                .Set("trashButton", Kit.Button(root, "TrashButton", "Delete", Kit.Call(entry, "OnTrashClick")));
            return root;
        }

        /// <summary>
        /// Gives go a 2D rigidbody and a circle collider of the given radius. gravityScale 0 keeps
        /// the body from falling under physics gravity. The body is returned so the caller can
        /// store it.
        /// </summary>
        static Rigidbody2D Body(GameObject go, float radius)
        {
            var body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            go.AddComponent<CircleCollider2D>().radius = radius;
            return body;
        }

        static GameObject BuildWelcomeLump()
        {
            // The collider radius is 0.5, and no sprite is set on the SpriteRenderer here.
            var root = Kit.Prefab("WelcomeLump", ui: false);
            root.AddComponent<SpriteRenderer>();
            Body(root, 0.5f);
            root.AddComponent<WelcomeDustLumpComponent>();
            return root;
        }

        /// <summary>A robot vacuum; its suction collider is tagged for the lumps (welcome: the welcome scene's robot).</summary>
        static GameObject BuildAVA(string name, bool welcome)
        {
            var root = Kit.Prefab(name, ui: false);
            root.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("AVA/AVA");
            // Exactly one of the two scripts is added, chosen by welcome.
            if (welcome) root.AddComponent<AVAWelcomeScript>();
            else root.AddComponent<AVAScript>();
            var collider = Kit.Node("VacuumCollider", root.transform, false);
            // Unity throws when a tag not defined in the project is assigned, so AVAVacuumCollider
            // must be a defined tag. The same holds for PlayerVacuumCollider further down.
            collider.tag = "AVAVacuumCollider";
            // The suction collider (radius 0.3) lives on a child; the root itself gets no collider
            // here.
            collider.AddComponent<CircleCollider2D>().radius = 0.3f;
            return root;
        }

        static GameObject BuildFloatingText()
        {
            var root = Kit.Prefab("FloatingLumpText", ui: false);
            // The text is a world-space TextMeshPro on a child, not a UI text. The Animator is
            // added with no controller assigned.
            var text = Kit.Node("Text", root.transform, false).AddComponent<TextMeshPro>();
            root.AddComponent<FloatingLumpTextComponent>().Set("text", text).Set("animator", root.AddComponent<Animator>());
            return root;
        }

        static GameObject BuildDustLump()
        {
            var root = Kit.Prefab("DustLump", ui: false);
            var sprite = root.AddComponent<SpriteRenderer>();
            // The lump stores FloatingText, so it has to be built after that field is set. Its
            // body has radius 0.5.
            root.AddComponent<DustLumpComponent>().Set("spriteRenderer", sprite).Set("lumpRigidbody", Body(root, 0.5f))
                .Set("floatingTextPrefab", FloatingText);
            return root;
        }

        static GameObject BuildChest()
        {
            var root = Kit.Prefab("Chest", ui: false);
            var sprite = root.AddComponent<SpriteRenderer>();
            // The chest has the same shape as the dust lump, but with radius 0.3,
            // velocityMultiplier 0.5 and no floating text prefab.
            root.AddComponent<ChestSpawnable>().Set("spriteRenderer", sprite).Set("lumpRigidbody", Body(root, 0.3f))
                .Set("velocityMultiplier", 0.5f);
            return root;
        }

        /// <summary>
        /// The player's vacuum head: one attract point half a unit in front (along the player's right, which faces
        /// the mouse), the suction collider on it, both switched off with the vacuum.
        /// </summary>
        static GameObject BuildVacuumGame()
        {
            var root = Kit.Prefab("VacuumGame", "Vacuums/VacuumGame", ui: false);
            root.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Vacuums/Game");
            var controller = root.AddComponent<AttractPointController>();
            // AttractPointInfo and Direction are non-public nested types, so they are looked up by
            // reflection. GetNestedType returns null for a missing name, and CreateInstance then
            // throws.
            var infoType = typeof(AttractPointController).GetNestedType("AttractPointInfo", System.Reflection.BindingFlags.NonPublic);
            var directionType = typeof(AttractPointController).GetNestedType("Direction", System.Reflection.BindingFlags.NonPublic);
            object point = Activator.CreateInstance(infoType);
            // The chain's result is stored back into point, so the list gets the object Set
            // returned, with offsetX 0, offsetY 0.5 and forwardDirection Up.
            point = point.Set("offsetX", 0f).Set("offsetY", 0.5f).Set("forwardDirection", Enum.Parse(directionType, "Up"));
            // Kit.ListOf builds a list whose element type is infoType, not a List<object>.
            controller.Set("attractPoints", Kit.ListOf(infoType, new[] { point }));
            var head = Kit.Node("VacuumCollider", root.transform, false);
            head.tag = "PlayerVacuumCollider";
            // The head sits at local x 0.5, on the root's local right.
            head.transform.localPosition = new Vector3(0.5f, 0f, 0f);
            var collider = head.AddComponent<CircleCollider2D>();
            collider.radius = 0.2f;
            // The head's collider is the only behaviour in this list.
            root.AddComponent<VacuumComponentController>().behaviours = new List<Behaviour> { collider };
            return root;
        }

        /// <summary>
        /// Both hover panels come from this builder and differ only in name. Each carries its own
        /// Canvas, an Image and a Text child.
        /// </summary>
        static GameObject BuildHoverPanel(string name)
        {
            var root = Kit.Prefab(name);
            root.AddComponent<Canvas>();
            root.AddComponent<Image>();
            Kit.Text(root, "Text");
            return root;
        }

        /// <summary>One entry of a location's dust list (LocationsRowController adds its hover and layout).</summary>
        static GameObject BuildSpriteStackItem()
        {
            // The root is named DustHighlight and carries only a SpriteStack.
            var root = Kit.Prefab("DustHighlight");
            root.AddComponent<SpriteStack>();
            return root;
        }

        static GameObject BuildNotification()
        {
            var root = Kit.Prefab("Notification");
            var background = root.AddComponent<Image>();
            var text = Kit.Text(root, "Text");
            // Both the background Image and the text go into graphicsToFade, and the slider is
            // stored as timeToDestroySlider.
            root.AddComponent<NotificationController>().Set("notification", text)
                .Set("timeToDestroySlider", Kit.Slider(root.transform, "TimeSlider"))
                .Set("graphicsToFade", new List<Graphic> { background, text });
            return root;
        }

        static GameObject BuildTutorialPopup()
        {
            var root = Kit.Prefab("TutorialPopup");
            var popup = root.AddComponent<TutorialNotificationController>();
            // The popup's background is the root's own Image, while goldBackground is a separate
            // sprite loaded from UI/GoldBackground.
            popup.Set("background", root.AddComponent<Image>()).Set("goldBackground", Resources.Load<Sprite>("UI/GoldBackground"))
                .Set("title", Kit.Text(root, "Title")).Set("description", Kit.Text(root, "Description"))
                .Set("timeToDestroySlider", Kit.Slider(root.transform, "TimeSlider"));
            Kit.Button(root, "CloseTutorialButton", "X", popup.OnCloseButtonClicked);
            return root;
        }

        static GameObject BuildAchievementDropdown()
        {
            var root = Kit.Prefab("AchievementDropdown");
            root.AddComponent<Animator>();
            var dropdown = root.AddComponent<AchievementDropdownController>();
            // The title starts as "Achievement unlocked!". The icon, description and slider are
            // stored next to the Achievements menu data.
            dropdown.Set("icon", Kit.Image(root.transform, "Icon")).Set("title", Kit.Text(root, "Title", "Achievement unlocked!"))
                .Set("description", Kit.Text(root, "Description"))
                .Set("timeToDestroySlider", Kit.Slider(root.transform, "TimeSlider"))
                .Set("achievementMenuSo", Data.Menu("Achievements"));
            Kit.Button(root, "AchievementButton", "Open", dropdown.OnAchievementButtonClicked);
            return root;
        }

        /// <summary>A hoverable overlay that covers a buy button while its item's requirement is missing.</summary>
        static void RequiredOverlay(Transform button, BuyButton buyButton)
        {
            // The overlay is a child of the buy button, with a SpriteStack and a hover that shows
            // the SingleLineHoverPanel prefab, so that field must already be set.
            var overlay = Kit.Node("RequiredOverlay", button);
            var stack = Kit.Node("SpriteStack", overlay).AddComponent<SpriteStack>();
            var hover = overlay.AddComponent<SingleLineHoverPanelInstantiator>();
            hover.panelPrefab = SingleLineHoverPanel;
            buyButton.Set("requiredOverlay", overlay).Set("requiredOverlaySpriteStack", stack).Set("requiredOverlayHover", hover);
            // The overlay starts hidden; its three references were stored on BuyButton just above.
            overlay.SetActive(false);
        }

        /// <summary>
        /// A shop row (UpgradeRow or a subclass): icon, title and description, a buy button with amount, price and
        /// currency icon, a consume button for capsules.
        /// </summary>
        public static GameObject BuildUpgradeRow(string name, Type rowType)
        {
            // The children are built first and the row component last. It is attached through
            // root.Add with rowType.Name, so only the simple type name is passed, not the
            // namespace.
            var root = Kit.Prefab(name);
            Kit.Node("SpriteStack", Kit.Node("ImageContainer", root)).AddComponent<SpriteStack>();
            var info = Kit.Node("InformationVGroup", root);
            Kit.Text(info, "Title");
            Kit.Text(info, "Description");
            BuyButton(root, "BuyButton");
            // The consume button gets no click handler here.
            Kit.Button(root, "ConsumeButton", "Use");
            root.Add(rowType.Name);
            return root;
        }

        /// <summary>
        /// A shop item's buy button (multi-click, with the requirement overlay): Content/AmountText and
        /// Content/HGroup with the price text and currency icon.
        /// </summary>
        public static GameObject BuyButton(GameObject parent, string name)
        {
            // The buy object carries an Image, a Button, a MultiClickButton and a BuyButton.
            // BuyButton is added inline so RequiredOverlay can store the overlay on it.
            var buy = Kit.Node(name, parent);
            buy.AddComponent<Image>();
            buy.AddComponent<Button>();
            buy.AddComponent<MultiClickButton>();
            RequiredOverlay(buy.transform, buy.AddComponent<BuyButton>());
            // RequiredOverlay runs before Content is created, so the overlay is the button's first
            // child and Content comes after it.
            var content = Kit.Node("Content", buy);
            Kit.Text(content, "AmountText");
            var group = Kit.Node("HGroup", content);
            Kit.Text(group, "PriceText");
            Kit.Node("SpriteStack", group).AddComponent<SpriteStack>();
            return buy;
        }

        /// <summary>The HUD's lump counter of one dust type (a click opens its shop).</summary>
        static GameObject BuildDustSlider()
        {
            var root = Kit.Prefab("DustSlider");
            var slider = root.AddComponent<DustSliderController>();
            SliderParts(root);
            var exclamation = Kit.Node("Exclamation", root);
            var mark = Kit.Text(exclamation, "ExclamationMark", "!").gameObject;
            // The exclamation controller stores the "!" text object, and the dust slider stores
            // that controller.
            var controller = exclamation.AddComponent<ExclamationDustSliderController>().Set("exclamationGO", mark);
            slider.Set("exclamationController", controller);
            // The label is added with no hotkey id, so its HotkeyId stays unset.
            HotkeyLabel(root.transform);
            root.AddComponent<Button>().OnClick(slider.OnClick);
            return root;
        }

        /// <summary>What SliderController looks up: SpriteStack, SliderStack/Text, SliderStack/SliderCanvas/Slider (Fill Area/Fill, Particle System).</summary>
        public static void SliderParts(GameObject root)
        {
            Kit.Node("SpriteStack", root).AddComponent<SpriteStack>();
            var stack = Kit.Node("SliderStack", root);
            // The counter text starts at "0", and the Slider and ProgressBarScript share one
            // object.
            Kit.Text(stack, "Text", "0");
            var slider = Kit.Node("Slider", Kit.Node("SliderCanvas", stack));
            slider.AddComponent<Slider>();
            slider.AddComponent<ProgressBarScript>();
            var fill = Kit.Node("Fill Area", slider);
            Kit.Image(fill.transform, "Fill");
            // The particle system sits under Fill Area, next to Fill.
            Kit.Node("Particle System", fill).AddComponent<ParticleSystem>();
        }

        /// <summary>The small key label shown next to a button (HotkeyUILabel with its label object).</summary>
        public static HotkeyUILabel HotkeyLabel(Transform parent, string hotkeyId = null)
        {
            var go = Kit.Node("HotkeyLabel", parent);
            var label = Kit.Node("Label", go);
            // Both the label object and its KeyText child are stored on the HotkeyUILabel.
            var ui = go.AddComponent<HotkeyUILabel>().Set("label", label).Set("labelText", Kit.Text(label, "KeyText"));
            // HotkeyId is assigned only when an id is given; with the default null it stays unset.
            if (hotkeyId != null) ui.HotkeyId = hotkeyId;
            return ui;
        }
    }
}
