// The settings menu prefab: tab buttons made by SettingsMenuController, and one content prefab per tab
// (general: save / save and exit / main menu and the social links; graphics; gameplay and number notation;
// volumes; sound effects; hotkey rebinding; the console log).
using System.Collections.Generic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.UIScripts.Menus.SettingsMenu;
using _Project.Scripts.UIScripts.Sliders;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IdleGame.Example
{
    internal static partial class Menus
    {
        /// <summary>
        /// Lays out the settings menu on root and hands SettingsMenuController its tab button
        /// template, its font and seven tab entries, given in this list order. Each Tab(...) call
        /// builds its content prefab first, so every tab's content exists once this method returns.
        /// </summary>
        static void Settings(GameObject root)
        {
            // The header row sits two levels down, at root/HeaderContainer/HeaderRow, and the
            // Description text is created with no text of its own.
            var header = Kit.Node("HeaderRow", Kit.Node("HeaderContainer", root));
            Kit.Text(header, "Title", "Settings");
            Kit.Text(header, "Description");
            Kit.Node("HTabContainer", root);
            Kit.Node("ContentContainer", root);
            // The tab button is a prefab of its own with only an Image and a Button. It goes to
            // the controller as brownButton and is not placed under root.
            var tabButton = Kit.Prefab("TabButton");
            tabButton.AddComponent<Image>();
            tabButton.AddComponent<Button>();
            var menu = root.AddComponent<SettingsMenuController>();
            menu.brownButton = tabButton;
            // Resources.Load returns null when no font asset sits at Fonts/Default, and the
            // controller then receives that null.
            menu.fontAsset = Resources.Load<TMP_FontAsset>("Fonts/Default");
            menu.tabList = new List<SettingsMenuController.HTabElement>
            {
                Tab("General", "Save your game, or leave it.", GeneralTab()),
                Tab("Graphics", "Screen and rendering options.", GraphicsTab()),
                Tab("Gameplay", "Game options and number notation.", GameplayTab()),
                Tab("Volume", "Master, music and sound effect volumes.", VolumeTab()),
                Tab("Sound Effects", "Switch single sound effects on or off.", SoundEffectsTab()),
                Tab("Hotkeys", "Click a key to change it.", HotkeysTab()),
                Tab("Console", "Recent messages.", ConsoleTab()),
            };
        }

        /// <summary>
        /// Packs one tab's title, header description and content prefab into an HTabElement.
        /// </summary>
        static SettingsMenuController.HTabElement Tab(string title, string description, GameObject content) =>
            new() { title = title, description = description, tabContent = content };

        /// <summary>
        /// The chained Set calls store the save, save-and-exit and main-menu buttons on
        /// GeneralSettings. The Discord and Reddit buttons are only wired to SocialsButtonManager
        /// and are kept in no field.
        /// </summary>
        static GameObject GeneralTab()
        {
            var tab = Kit.Prefab("GeneralSettings");
            tab.AddComponent<GeneralSettings>().Set("saveButton", Kit.Button(tab, "SaveButton", "Save"))
                .Set("saveAndExitButton", Kit.Button(tab, "SaveAndExitButton", "Save & Exit"))
                .Set("mainMenuButton", Kit.Button(tab, "MainMenuButton", "Main Menu"));
            // The SocialsButtonManager must exist before the two buttons below, because their
            // handlers are bound on this instance.
            var socials = tab.AddComponent<SocialsButtonManager>();
            Kit.Button(tab, "DiscordButton", "Discord", socials.OnDiscordButtonClicked);
            Kit.Button(tab, "RedditButton", "Reddit", socials.OnRedditButtonClicked);
            return tab;
        }

        /// <summary>
        /// Builds a bare dropdown: a node with an Image, a TMP_Dropdown and a "Label" child text as
        /// its caption. It adds no options, so callers fill them in or leave the list empty, as the
        /// number notation dropdown does.
        /// </summary>
        static TMP_Dropdown Dropdown(Transform parent, string name)
        {
            var go = Kit.Node(name, parent);
            go.AddComponent<Image>();
            var dropdown = go.AddComponent<TMP_Dropdown>();
            dropdown.captionText = Kit.Text(go, "Label");
            return dropdown;
        }

        static GameObject GraphicsTab()
        {
            var tab = Kit.Prefab("GraphicsSettings");
            var controller = tab.AddComponent<GraphicsSettingsMenuController>();
            // The option order fixes the indices: Off is 0 and Every Fourth V Blank is 4.
            var vsync = Dropdown(tab.transform, "VSyncDropdown");
            vsync.options = new List<TMP_Dropdown.OptionData>
            {
                new("Off"), new("Every V Blank"), new("Every Second V Blank"), new("Every Third V Blank"), new("Every Fourth V Blank")
            };
            // A Button on the dropdown's own object also sends clicks to the controller.
            vsync.gameObject.AddComponent<Button>().OnClick(controller.OnDropdownClicked);
            // One object serves as both the frame rate value Button and its MultiClickButton. The
            // MultiClickButton is added on the next line so the GetComponent call in the chain
            // below finds it.
            var frameRate = Kit.Button(tab, "TargetFrameRateButton", "Unlimited");
            frameRate.gameObject.AddComponent<MultiClickButton>();
            // Fullscreen is built with true, and the FPS and particle outline toggles with false.
            // The Off button is a separate object from the value button.
            controller.Set("fullscreenToggle", Kit.Toggle(tab.transform, "FullscreenToggle", true))
                .Set("fpsToggle", Kit.Toggle(tab.transform, "FpsToggle", false))
                .Set("vsyncDropDown", vsync)
                .Set("particleOutlineToggle", Kit.Toggle(tab.transform, "ParticleOutlineToggle", false))
                .Set("targetFramerateDisableButton", Kit.Button(tab, "TargetFrameRateOffButton", "Off"))
                .Set("targetFramerateValueButton", frameRate)
                .Set("targetFramerateValueMultiClickButton", frameRate.GetComponent<MultiClickButton>());
            return tab;
        }

        static GameObject GameplayTab()
        {
            var tab = Kit.Prefab("GameplaySettings");
            // Each id gives one toggle named after its enum member, so SettingId.PartialQuantities
            // yields "PartialQuantitiesToggle". All six toggles are built with true.
            var ids = new[]
            {
                SettingId.ExclamationMarks, SettingId.PersistentExclamationMarks, SettingId.AutosaveNotifications,
                SettingId.DustBuildupPanel, SettingId.PartialQuantities, SettingId.AVAsEnabled
            };
            // Pairs each toggle with its SettingId, in the same order as ids.
            var toggles = new List<IdObject<SettingId, Toggle>>();
            foreach (var id in ids) toggles.Add(new IdObject<SettingId, Toggle>(id, Kit.Toggle(tab.transform, id + "Toggle", true)));
            tab.AddComponent<GameplaySettingsMenuController>().Set("toggles", toggles)
                .Set("numberNotationDropdown", Dropdown(tab.transform, "NumberNotationDropdown"));
            return tab;
        }

        static GameObject VolumeTab()
        {
            var tab = Kit.Prefab("VolumeSettings");
            // Makes three rows, one per volume id, each named by the id's enum name and headed by
            // its title.
            foreach (var (id, title) in new[] { (SettingId.MasterVolume, "Master Volume"), (SettingId.MusicVolume, "Music Volume"), (SettingId.SoundEffectsVolume, "Sound Effects Volume") })
            {
                var go = Kit.Node(id.ToString(), tab);
                // settingId is set before the slider is made, and the slider's changes go to this
                // same controller's OnValueChanged.
                var setting = go.AddComponent<SettingSliderTitleController>();
                setting.settingId = id;
                Kit.Text(go, "Title", title);
                Kit.Slider(go.transform, "Slider", setting.OnValueChanged);
            }
            return tab;
        }

        static GameObject SoundEffectsTab()
        {
            // The row is a template, built before the tab and handed to SoundEffectsMenuController
            // as rowPf along with the Content node.
            var row = Kit.Prefab("SoundEffectRow");
            // The controller is attached by its type name through row.Add, so its members are
            // reached by name rather than through a compile-time type.
            var controller = row.Add("SoundEffectRowController");
            controller.Set("soundEffectNameText", Kit.Text(row, "Name"))
                .Set("toggle", Kit.Toggle(row.transform, "SoundEffectToggle", true,
                    (UnityEngine.Events.UnityAction<bool>)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<bool>), controller, "OnToggleValueChanged")))
                .Set("resetButton", Kit.Button(row, "SoundEffectResetButton", "Reset", Kit.Call(controller, "OnResetPressed")));
            var tab = Kit.Prefab("SoundEffectsSettings");
            tab.AddComponent<SoundEffectsMenuController>().Set("content", Kit.Node("Content", tab)).Set("rowPf", row);
            return tab;
        }

        /// <summary>
        /// Builds both hotkey row templates. With reset true, the key button is named
        /// ResetAllHotkeysButton, the title reads "Reset all hotkeys" and the key text reads
        /// "Reset". Otherwise the button is HotkeyButton and both texts are empty.
        /// </summary>
        static GameObject HotkeyRow(string name, bool reset)
        {
            var row = Kit.Prefab(name);
            var controller = row.AddComponent<HotkeyRowController>();
            // The key button gets null as its text. Its label is the KeyText child added in the
            // chain below and stored as buttonText.
            var key = Kit.Button(row, reset ? "ResetAllHotkeysButton" : "HotkeyButton", null, controller.OnHotkeyButtonClick);
            controller.Set("title", Kit.Text(row, "Title", reset ? "Reset all hotkeys" : ""))
                .Set("hotkeyResetButton", Kit.Button(row, "HotkeyResetButton", "Reset", controller.OnRowResetButton))
                .Set("controlToggle", Kit.Toggle(row.transform, "CtrlToggle", false, controller.OnToggleControl))
                .Set("shiftToggle", Kit.Toggle(row.transform, "ShiftToggle", false, controller.OnToggleShift))
                .Set("hotkeyButton", key).Set("buttonText", Kit.Text(key.transform, "KeyText", reset ? "Reset" : ""));
            return row;
        }

        static GameObject HotkeysTab()
        {
            var tab = Kit.Prefab("HotkeySettings");
            // The controller receives two templates, the ordinary row and the reset-all row, plus
            // the Content node.
            tab.AddComponent<HotkeyMenuController>().Set("content", Kit.Node("Content", tab))
                .Set("rowPf", HotkeyRow("HotkeyRow", false)).Set("rowResetPf", HotkeyRow("HotkeyResetRow", true));
            return tab;
        }

        static GameObject ConsoleTab()
        {
            var entry = Kit.Prefab("ConsoleEntry");
            Kit.Text(entry, "Text");
            var tab = Kit.Prefab("ConsoleSettings");
            // Content is passed here as the node's Transform, where the other tabs pass the
            // GameObject.
            tab.AddComponent<ConsoleSettingsMenuController>().Set("consoleEntryPf", entry).Set("content", Kit.Node("Content", tab).transform);
            return tab;
        }
    }
}
