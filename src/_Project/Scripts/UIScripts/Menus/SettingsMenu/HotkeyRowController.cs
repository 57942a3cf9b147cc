/*
 * Shows one hotkey's key combo and lets the player rebind it, or, when IsReset is set, acts as the
 * row that resets all hotkeys. Clicking the key button starts listening through ToggleListen. That
 * call makes the menu lock the other rows, shows "...", and turns off EscapeClose and
 * HotkeyManager's hotkey handling. Update then scans every KeyCode each frame and handles the
 * first key pressed: it rejects it, aborts, clears the binding, or applies it with the current
 * Control and Shift toggles. The modifier toggles rebind at once after a HotkeyInUse check and are
 * switched back if the combo is taken.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Hotkeys;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Input = UnityEngine.Input;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public class HotkeyRowController : MonoBehaviour
    {
        /// <summary>
        /// Keys that can't be bound; pressing one shows a notice and listening continues.
        /// </summary>
        private static readonly List<KeyCode> DisabledKeyCodes = new()
        {
            // Left mouse button
            KeyCode.Mouse0,
            // Common hotkeys
            KeyCode.Tab, KeyCode.Return,
            // Modifier keys
            KeyCode.CapsLock, KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftShift, KeyCode.RightShift,
            KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftCommand, KeyCode.RightCommand, KeyCode.LeftWindows,
            KeyCode.RightWindows, KeyCode.RightApple, KeyCode.LeftApple, KeyCode.RightMeta, KeyCode.LeftMeta,
            // Lock and system keys
            KeyCode.Numlock, KeyCode.CapsLock, KeyCode.ScrollLock, KeyCode.Print, KeyCode.SysReq, KeyCode.Break,
            KeyCode.Help, KeyCode.AltGr, KeyCode.Menu, KeyCode.Clear, KeyCode.Pause, KeyCode.KeypadEnter
        };

        /// <summary>
        /// Every KeyCode value, scanned in order each frame while listening.
        /// </summary>
        private static readonly IEnumerable<KeyCode> AllKeyCodes = System.Enum.GetValues(typeof(KeyCode))
            .Cast<KeyCode>();

        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private Button hotkeyResetButton;

        [SerializeField]
        private Toggle controlToggle;

        [SerializeField]
        private Toggle shiftToggle;

        [SerializeField]
        private Button hotkeyButton;
        [SerializeField]
        private TextMeshProUGUI buttonText;

        public bool IsReset {get; set;}
        public HotkeyManager.Hotkey Hotkey { get; private set; }

        private HotkeyMenuController hotkeyMenuController;
        private EscapeClose escapeClose;
        private HotkeyManager hotkeyManager;

        /// <summary>
        /// True while waiting for a key; it gates Update and makes RefreshMeta show "...".
        /// </summary>
        private bool listen;

        private void Awake()
        {
            escapeClose = GetComponentInParent<EscapeClose>();
            hotkeyManager = FindObjectOfType<HotkeyManager>();
            hotkeyMenuController = FindObjectOfType<HotkeyMenuController>();
        }

        private void OnDisable()
        {
            // The reset row never gets a Hotkey through SetHotkey, and ToggleListen needs one, so
            // it returns here.
            if (IsReset)
                return;

            // Closing the menu while listening still unlocks the other rows and restores escape
            // and hotkey handling.
            ToggleListen(false);
        }


        private void OnDestroy()
        {
            // Restored on destroy whether or not this row was listening, so the menu never leaves
            // them off.
            escapeClose.enabled = true;

            hotkeyManager.HandleHotkeys = true;
        }

        private void Update()
        {
            if (!listen)
                return;

            foreach (KeyCode key in AllKeyCodes)
            {
                // Left clicks are skipped here outright, so they never raise the "can't use"
                // notice that DisabledKeyCodes would give.
                if (Input.GetKeyDown(key) && key != KeyCode.Mouse0)
                {
                    if (DisabledKeyCodes.Contains(key))
                    {
                        NotificationManager.PublishNotification(
                            "You can't use this key.",
                            3f
                        );
                        continue;
                    }

                    HotkeyManager.KeyCodeCombo activeKeys = Hotkey.GetActiveKeyCombo();
                    // Pressing the key that is already bound, or Escape, ends listening without
                    // changing the binding.
                    if (key == activeKeys.KeyCode || key == KeyCode.Escape)
                    {
                        NotificationManager.PublishNotification(
                            "Aborted key change.",
                            3f
                        );
                        ToggleListen(false);
                        return;
                    }

                    // Backspace clears the binding to None without modifiers; the notice is shown
                    // even if nothing was bound.
                    if (key == KeyCode.Backspace)
                    {
                        if (activeKeys.KeyCode != KeyCode.None)
                            Hotkey.SetKeyCode(KeyCode.None, false, false);

                        NotificationManager.PublishNotification(
                            "Hotkey removed.",
                            3f
                        );
                        ToggleListen(false);
                        return;
                    }

                    // A taken combo keeps listening (continue), so the player can simply press
                    // another key.
                    if (hotkeyManager.HotkeyInUse(key, controlToggle.isOn, shiftToggle.isOn))
                    {
                        NotificationManager.PublishNotification(
                            "Hotkey combo already in use! Try another...",
                            3f
                        );
                        continue;
                    }

                    NotificationManager.PublishNotification(
                        "Hotkey changed!",
                        3f
                    );
                    // The modifiers come from the toggles, which RefreshMeta set from the old
                    // combo: Ctrl+F rebound by pressing G becomes Ctrl+G.
                    Hotkey.SetKeyCode(key, controlToggle.isOn, shiftToggle.isOn);
                    ToggleListen(false);

                    return;
                }
            }
        }

        public void SetHotkey(HotkeyManager.Hotkey hotkey)
        {
            Hotkey = hotkey;

            RefreshMeta();
        }

        public void RefreshMeta()
        {
            title.text = Hotkey.Title;

            HotkeyManager.KeyCodeCombo activeKeys = Hotkey.GetActiveKeyCombo();
            string keyCode = activeKeys.KeyCode.ToString();
            string compactKeyCode = activeKeys.KeyCode.CompactToString();
            // The compact form is added in brackets only when it differs from the enum name.
            buttonText.text =
                listen ? "..." :
                keyCode == compactKeyCode ? keyCode : $"{keyCode} ({compactKeyCode})";

            // Refresh modifiers
            controlToggle.SetIsOnWithoutNotify(activeKeys.Control);
            shiftToggle.SetIsOnWithoutNotify(activeKeys.Shift);
            // Runs after the toggles are set, so their interactable state follows the key shown.
            SetTogglesInteractable();
            SetRowResetButton();
        }

        private void SetRowResetButton()
        {
            HotkeyManager.KeyCodeCombo activeKeys = Hotkey.GetActiveKeyCombo();
            // The defaults are built into a combo so the reset button is enabled only when
            // KeyCodeCombo's != reports a difference.
            HotkeyManager.KeyCodeCombo defaultKeys = new HotkeyManager.KeyCodeCombo
            {
                KeyCode = Hotkey.defaultKeyCode,
                Control = Hotkey.defaultControl,
                Shift = Hotkey.defaultShift
            };

            hotkeyResetButton.interactable = activeKeys != defaultKeys;
        }

        public void OnRowResetButton()
        {
            Hotkey.SetKeyCode(
                Hotkey.defaultKeyCode,
                Hotkey.defaultControl,
                Hotkey.defaultShift
            );

            RefreshMeta();
        }

        private void SetTogglesInteractable()
        {
            // Modifiers can't be toggled while no key is bound.
            bool state = Hotkey.GetActiveKeyCombo().KeyCode != KeyCode.None;
            controlToggle.interactable = state;
            shiftToggle.interactable = state;
        }

        public void OnHotkeyButtonClick()
        {
            if (IsReset)
            {
                ConfirmationDialog confirmationDialog = ConfirmationDialogCreator.CreateDialog(
                    "Are you sure?"
                );
                confirmationDialog.OnConfirm += () =>
                {
                    hotkeyManager.ResetHotkeys();
                    // This only redraws the existing rows; it does not rebuild them.
                    GetComponentInParent<HotkeyMenuController>().RefreshAll();

                    NotificationManager.PublishNotification(
                        "Hotkeys reset!",
                        3f
                    );
                };

                confirmationDialog.OnCancel += () =>
                {
                    NotificationManager.PublishNotification(
                        "Hotkey reset aborted.",
                        3f
                    );
                };

                return;
            }

            NotificationManager.PublishNotification(
                "Press a key to set the hotkey",
                3f
            );
            ToggleListen(true);
        }

        public void OnToggleControl(bool value)
        {
            HotkeyManager.KeyCodeCombo activeKeys = Hotkey.GetActiveKeyCombo();

            // The toggle has already flipped, so the check uses the new Control state with the
            // current Shift; if the combo is taken, the toggle is flipped back.
            if (hotkeyManager.HotkeyInUse(activeKeys.KeyCode, controlToggle.isOn, activeKeys.Shift))
            {
                NotificationManager.PublishNotification(
                    "Hotkey combo already in use! Try another...",
                    3f
                );
                // Set without notify so undoing the click doesn't call this handler again.
                controlToggle.SetIsOnWithoutNotify(!value);

                return;
            }

            NotificationManager.PublishNotification(
                "Hotkey changed!",
                3f
            );
            Hotkey.SetKeyCode(activeKeys.KeyCode, value, activeKeys.Shift);
            SetRowResetButton();
        }

        public void OnToggleShift(bool value)
        {
            HotkeyManager.KeyCodeCombo activeKeys = Hotkey.GetActiveKeyCombo();

            // Mirrors OnToggleControl, this time for the Shift modifier.
            if (hotkeyManager.HotkeyInUse(activeKeys.KeyCode, activeKeys.Control, shiftToggle.isOn))
            {
                NotificationManager.PublishNotification(
                    "Hotkey combo already in use! Try another...",
                    3f
                );
                shiftToggle.SetIsOnWithoutNotify(!value);

                return;
            }

            NotificationManager.PublishNotification(
                "Hotkey changed!",
                3f
            );
            Hotkey.SetKeyCode(activeKeys.KeyCode, activeKeys.Control, value);
            SetRowResetButton();
        }

        private void ToggleListen(bool enable)
        {
            // The other rows are locked or unlocked first, then the flag changes and RefreshMeta
            // shows "..." or the key.
            hotkeyMenuController.RowListening(Hotkey.ID, enable);
            listen = enable;
            RefreshMeta();

            escapeClose.enabled = !enable;
            // Hotkey handling is off while listening, so the pressed key doesn't also trigger its
            // action.
            hotkeyManager.HandleHotkeys = !enable;
        }

        /// <summary>
        /// When unlocking, the reset button and toggles are worked out again from the current combo
        /// rather than all set to true; the reset row only has its button.
        /// </summary>
        public void SetRowInteractable(bool value)
        {
            hotkeyButton.interactable = value;
            if (IsReset)
                return;

            if (!value)
            {
                controlToggle.interactable = false;
                shiftToggle.interactable = false;
                hotkeyResetButton.interactable = false;
            }
            else
            {
                SetRowResetButton();
                SetTogglesInteractable();
            }
        }
    }
}
