/*
 * Builds the game's hotkey list and turns key presses into actions. Awake appends one toggle
 * hotkey per menu asset and one shop hotkey per dust type to the inspector list; on save load the
 * list is checked for bad IDs and colliding combos. Each Hotkey keeps a default key and modifiers
 * plus nullable user overrides, and its active combo mixes the two. Update fires every hotkey
 * whose active combo was pressed this frame. Only overrides are saved, keyed by ID, and restored
 * onto hotkeys with the same ID. Handling is off from pre-prestige until prestige completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Player;
using _Project.Scripts.Utils;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.Menus;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace _Project.Scripts.Features.Hotkeys
{
    public class HotkeyManager : MonoBehaviour, ISaveable, IPrestigeable
    {
        private struct HotkeysModel
        {
            public Dictionary<string, Hotkey> ConfiguredHotkeys { get; set; }
        }

        [SerializeField]
        private MenuManager menuManager;
        
        [SerializeField]
        private DustManager dustManger;
        
        [SerializeField]
        private GlobalStatisticsManager globalStatisticsManager;
        
        [UsedImplicitly]
        public static List<string> hotkeyNames = MenuManager.MenuNames;

        [field: SerializeField]
        public List<Hotkey> Hotkeys { get; private set; }

        /// <summary>
        /// Raised by SetKeyCode after any override change, including the clearing done in
        /// CheckDuplicates.
        /// </summary>
        public static event Action<Hotkey> OnHotkeyChanged;

        private void Awake()
        {
            AddMenuHotkeys();
            SaveManager.OnLoadEvent += Load;
        }

        private void OnDisable()
        {
            SaveManager.OnLoadEvent -= Load;
        }

        private void Load()
        {
            CheckDuplicates();
        }

        /// <summary>
        /// Wraps a code-built delegate in a UnityEvent so generated hotkeys use the same action
        /// field as ones set up in the inspector.
        /// </summary>
        internal static UnityEvent ToEvent(UnityAction action)
        {
            var unityEvent = new UnityEvent();
            unityEvent.AddListener(action);
            return unityEvent;
        }

        private void AddMenuHotkeys()
        {
            // Loads every MenuSO under a Resources folder named Menus; menus flagged ExcludeHotkey
            // get no hotkey.
            var menus = Resources.LoadAll<MenuSO>("Menus");

            Hotkeys.AddRange(
                menus
                .Where(so => !so.ExcludeHotkey)
                .Select(so => new Hotkey
                {
                    ID = so.Id,
                    Title = so.Title,
                    defaultKeyCode = so.Hotkey,
                    defaultControl = so.Ctrl,
                    defaultShift = so.Shift,
                    action = so.Id != "DustMenu" ? ToEvent(() => {
                        // Toggle: closes the menu if its cached instance is showing, otherwise
                        // opens it. The dust menu variant below differs only in opening through
                        // OpenDustMenu.
                        if (menuManager.TryGetCachedMenu(so, out var menu) && menu.gameObject.activeSelf)
                        {
                            menu.gameObject.SetActive(false);
                        }
                        else
                        {
                            menuManager.OpenMenuVoid(so);
                        }
                    }) : ToEvent(() => {
                        if (menuManager.TryGetCachedMenu(so, out var menu) && menu.gameObject.activeSelf)
                        {
                            menu.gameObject.SetActive(false);
                        }
                        else
                        {
                            menuManager.OpenDustMenu();
                        }
                    }),
                }));

            // First throws if no menu asset has Id DustMenu, so that asset is required; every dust
            // shop hotkey opens and closes it.
            var dustMenu = menus.First(so => so.Id == "DustMenu");
            var dustHotkeys = DustManager.AllDustTypesOrdered
                .Select(dustTypeId =>
                {
                    // The position in the ordered list sets the default combo, so reordering dust
                    // types changes their default keys.
                    var index = DustManager.AllDustTypesOrdered.IndexOf(dustTypeId);
                    if (index == -1)
                    {
                        return null;
                    }
                    // Digits 1 to 9 cycle every nine types ('0' + 1 is Alpha1 in Unity's KeyCode).
                    // Indices 0-8 get no modifier, 9-17 Ctrl, 18-26 Shift and 27-35 Ctrl+Shift.
                    // Example: index 20 gives 20 % 9 = 2, so Alpha3 with Shift.
                    return new Hotkey
                    {
                        ID = dustTypeId.ToString(),
                        Title = dustTypeId.PrettyString() + " Shop",
                        defaultKeyCode = (KeyCode)('0' + (index % 9) + 1),
                        defaultControl = index is >= 9 and < 18 or >= 27,
                        defaultShift = index >= 18,
                        VisibleInHotkeyMenu = () =>
                        {
                            // Listed once the dust type is unlocked or any particles or lumps of
                            // it have been collected.
                            return dustManger.GetDustSOById(dustTypeId).unlocked ||
                                   globalStatisticsManager.DustStatistics.TryGetValue(dustTypeId, out var stat) &&
                                   (stat.ParticlesCollected > 0 || stat.DustLumpsCollected > 0);
                        },
                        action = ToEvent(() =>
                        {
                            // Closes only when the dust menu is open on this same dust type; if it
                            // shows another type, the call switches it to this one.
                            if (menuManager.TryGetCachedMenu(dustMenu, out var menu) && menu.gameObject.activeSelf
                                && menu.TryGetComponent<UIScripts.Menus.UpgradeMenus.DustUpgradeMenu>(out var dustShopMenuController)
                                && dustShopMenuController.CurrentDustSo != null && dustShopMenuController.CurrentDustSo.dustTypeId == dustTypeId)
                            {
                                menu.gameObject.SetActive(false);
                            }
                            else
                            {
                                menuManager.OpenDustMenu(dustTypeId);
                            }
                        }),
                    };
                })
                .Where(hotkey => hotkey != null)
                .ToList();
            
            // Four modifier groups of nine digits give 36 distinct defaults; extra types are
            // logged and dropped.
            if (dustHotkeys.Count > 36)
            {
                Debug.LogError("Too many dust hotkeys. Only 36 are supported.");
            }
            
            Hotkeys.AddRange(dustHotkeys.GetRange(0, Mathf.Min(dustHotkeys.Count, 36)));
        }

        private void Update()
        {
            // Exits early on frames without a fresh key press, and while prestige has handling
            // switched off.
            if (!Input.anyKeyDown || !HandleHotkeys)
            {
                return;
            }

            foreach (var hotkey in Hotkeys)
            {
                var activeCombo = hotkey.GetActiveKeyCombo();
                // Hotkeys with no key, including those cleared by CheckDuplicates, never fire.
                if (activeCombo.KeyCode == KeyCode.None || !Input.GetKeyDown(activeCombo.KeyCode))
                {
                    continue;
                }
                // Returns from Update rather than skipping this hotkey, so later hotkeys and the
                // Escape check are also dropped this frame while the pointer is over UI.
                if (hotkey.DisableInUI && EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }
                var controlPressed = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                var shiftPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                
                // Modifiers must match exactly: holding Ctrl while pressing 1 does not fire a
                // hotkey bound to plain 1. There is no break, so several hotkeys sharing a combo
                // would all fire.
                if (activeCombo.Control == controlPressed && activeCombo.Shift == shiftPressed)
                {
                    hotkey.action.Invoke();
                }
            }
            
            // Escape opens settings only when no menu is open; a hotkey with ID Settings must
            // exist, otherwise Find returns null.
            if (Input.GetKeyDown(KeyCode.Escape) && !menuManager.HasMenuOpen())
            {
                Hotkeys.Find(hotkey => hotkey.ID == "Settings").action.Invoke();
            }
        }

        /**
         * Checks all IDs are unique.
         * Checks all KeyCodes are unique.
         * Unassigns from i element if not unique.
         */
        private void CheckDuplicates()
        {
            // Empty or repeated IDs throw, because IDs are the save keys and the lookup key for
            // GetActiveKeyCombo and RestoreState.
            var nullOrEmptyIds = Hotkeys.Where(hotkey => string.IsNullOrEmpty(hotkey.ID)).ToList();
            if (nullOrEmptyIds.Count > 0)
            {
                throw new Exception("Hotkeys with null or empty ID found: " + string.Join(", ", nullOrEmptyIds));
            }
            var duplicateHotkeys = Hotkeys.GroupBy(hotkey => hotkey.ID).Where(group => group.Count() > 1).ToList();
            if (duplicateHotkeys.Count > 0)
            {
                var idList = duplicateHotkeys.Select(group => group.Key).ToList();
                throw new Exception("HotkeyManager: Duplicate hotkey IDs: " + string.Join(", ", idList));
            }

            // Collisions are judged on live combos. For each hotkey with a key, every other hotkey
            // still sharing its combo is cleared, so the earliest in list order keeps it. Example:
            // A and B are both Ctrl+1 and A comes first, so B is set to None.
            var hotkeysWithKey = Hotkeys.Where(hotkey => hotkey.GetActiveKeyCombo().KeyCode != KeyCode.None).ToList();
            foreach (var hotkey in hotkeysWithKey)
            {
                var collidingHotkeys = hotkeysWithKey.Where(h =>
                {
                    var key = hotkey.GetActiveKeyCombo();
                    var otherKey = h.GetActiveKeyCombo();
                    return h.ID != hotkey.ID && key == otherKey;
                }).ToList();
                collidingHotkeys.ForEach(h =>
                {
                    Log.Debug("HotkeyManager: Duplicate hotkey: " + hotkey.ID + " and " + h.ID);
                    // Stored as an override, so the cleared key is saved and survives a reload.
                    h.SetKeyCode(KeyCode.None, false, false);
                });
            }
        }

        /// <summary>
        /// Needs an exact match on the key and both modifiers; None never counts as in use.
        /// </summary>
        public bool HotkeyInUse(KeyCode keyCode, bool control, bool shift) =>
            Hotkeys.Any(hotkey =>
            {
                var activeCombo = hotkey.GetActiveKeyCombo();
                return activeCombo.KeyCode != KeyCode.None && activeCombo.KeyCode == keyCode && activeCombo.Control == control && activeCombo.Shift == shift;
            });
        
        public KeyCodeCombo GetActiveKeyCombo(string id) =>
            Hotkeys.FirstOrDefault(hotkey => hotkey.ID == id)?.GetActiveKeyCombo() ?? default;

        public void ResetHotkeys()
        {
            foreach (var hotkey in Hotkeys)
            {
                // Reset acts only on hotkeys with a key override. It writes the defaults as new
                // overrides rather than removing them, so those hotkeys still count as configured
                // and stay in the save.
                hotkey.Reset();
            }
        }

        public bool HandleHotkeys { get; set; } = true;

        // short circuit the hotkeys before prestige to prevent the player from opening menus after reset.
        public void OnPrestige()
        {
            // Turns handling back on once the prestige reset has finished.
            HandleHotkeys = true;
        }

        public void OnPrePrestige()
        {
            HandleHotkeys = false;
        }

        public bool IsGameInstance() => false;

        public string GetSaveSectionId() => SaveFileSectionId.Hotkeys.ToString();

        /// <summary>
        /// Only hotkeys with at least one override are written, keyed by ID; ToDictionary would
        /// throw on repeated IDs, which CheckDuplicates rejects. JsonIgnore on every other member
        /// means each entry holds just the three nullable override fields.
        /// </summary>
        public JToken CaptureState() => JToken.FromObject(new HotkeysModel
        {
            ConfiguredHotkeys = Hotkeys
                .Where(hotkey => hotkey.HasConfiguredKey || hotkey.HasConfiguredControl || hotkey.HasConfiguredShift)
                .ToDictionary(hotkey => hotkey.ID, hotkey => hotkey)
        });

        public void RestoreState(JToken state)
        {
            var model = state.ToObject<HotkeysModel>();
            if (model.ConfiguredHotkeys == null)
            {
                return;
            }

            // IDs with no matching hotkey are skipped. Fields are copied directly instead of
            // through SetKeyCode, so OnHotkeyChanged is not raised and null overrides stay null.
            foreach (var (id, savedHotkey) in model.ConfiguredHotkeys)
            {
                var hotkey = Hotkeys.FirstOrDefault(h => h.ID == id);
                if (hotkey == null)
                {
                    continue;
                }
                hotkey.configuredKeyCode = savedHotkey.configuredKeyCode;
                hotkey.configuredControl = savedHotkey.configuredControl;
                hotkey.configuredShift = savedHotkey.configuredShift;
            }
        }
        
        /// <summary>
        /// Compares the key and both modifiers; the operators, Equals and GetHashCode all use the
        /// same three fields, so equal combos also hash alike.
        /// </summary>
        public struct KeyCodeCombo
        {
            public KeyCode KeyCode { get; set; }
            public bool Control { get; set; }
            public bool Shift { get; set; }

            public KeyCodeCombo(KeyCode keyCode, bool control, bool shift)
            {
                KeyCode = keyCode;
                Control = control;
                Shift = shift;
            }

            public static bool operator ==(KeyCodeCombo a, KeyCodeCombo b) => a.KeyCode == b.KeyCode && a.Control == b.Control && a.Shift == b.Shift;
            public static bool operator !=(KeyCodeCombo a, KeyCodeCombo b) => !(a == b);
            public bool Equals(KeyCodeCombo other) => KeyCode == other.KeyCode && Control == other.Control && Shift == other.Shift;
            public override bool Equals(object obj) => obj is KeyCodeCombo other && Equals(other);
            public override int GetHashCode() => HashCode.Combine((int)KeyCode, Control, Shift);

            public override string ToString()
            {
                var controlString = Control ? "Ctrl+" : "";
                var shiftString = Shift ? "Shift+" : "";
                // Modifier prefixes come first in a fixed order, e.g. Ctrl+Shift+ followed by the
                // key's compact name.
                return controlString + shiftString + KeyCode.CompactToString();
            }
        }
        
        [Serializable]
        public class Hotkey
        {
            [field: SerializeField]
            [JsonIgnore]
            public string ID { get; set; }
            
            [field: SerializeField]
            [JsonIgnore]
            public string Title { get; set; }
            
            [field: SerializeField]
            [JsonIgnore]
            public bool DisableInUI { get; set; }
            
            [JsonIgnore]
            public UnityEvent action;
            
            [JsonIgnore]
            public KeyCode defaultKeyCode;
            
            [JsonIgnore]
            public bool defaultControl;
            
            [JsonIgnore]
            public bool defaultShift;

            [JsonIgnore]
            public bool HasConfiguredKey => configuredKeyCode != null;
            
            [JsonIgnore]
            public bool HasConfiguredControl => configuredControl != null;
            
            [JsonIgnore]
            public bool HasConfiguredShift => configuredShift != null;

            public KeyCode? configuredKeyCode;
            public bool? configuredControl;
            public bool? configuredShift;

            [JsonIgnore]
            public Func<bool> VisibleInHotkeyMenu = () => true;

            /// <summary>
            /// Each of the three parts falls back to its default on its own; e.g. default Alpha1
            /// with only configuredControl = true gives Ctrl+1.
            /// </summary>
            public KeyCodeCombo GetActiveKeyCombo() => new KeyCodeCombo
            {
                KeyCode = HasConfiguredKey ? configuredKeyCode ?? defaultKeyCode : defaultKeyCode,
                Control = HasConfiguredControl ? configuredControl ?? defaultControl : defaultControl,
                Shift = HasConfiguredShift ? configuredShift ?? defaultShift : defaultShift,
            };

            public void SetKeyCode(KeyCode key, bool control, bool shift)
            {
                // Sets all three overrides together, so after any change the combo no longer
                // depends on the defaults.
                configuredKeyCode = key;
                configuredControl = control;
                configuredShift = shift;
                OnHotkeyChanged?.Invoke(this);
            }

            public void Reset()
            {
                if (HasConfiguredKey)
                {
                    SetKeyCode(defaultKeyCode, defaultControl, defaultShift);
                }
            }
        }
        
        [UsedImplicitly]
        public void ToggleVacuumSuction()
        {
            var vacuum = Object.FindObjectOfType<PlayerVacuum>();
            vacuum.VacuumEnabled = !vacuum.VacuumEnabled;
            // Passes true when the vacuum is now off, so the notice shows while suction is
            // disabled.
            DisabledControlsNotifications.SetVacuumDisabledText(!vacuum.VacuumEnabled);
        }
        
        /// <summary>
        /// Searches the scene on every access.
        /// </summary>
        private DisabledControlsNotifications DisabledControlsNotifications => Object.FindObjectOfType<DisabledControlsNotifications>();
        
        [UsedImplicitly]
        public void TogglePlayerMovement()
        {
            var playerMouseFollow = Object.FindObjectOfType<PlayerMouseFollow>();
            playerMouseFollow.followMouse = !playerMouseFollow.followMouse;
            DisabledControlsNotifications.SetMovementDisabledText(!playerMouseFollow.followMouse);
        }

        [UsedImplicitly]
        public void ToggleHotkeyLabels()
        {
            var hotkeyUILabelManager = Object.FindObjectOfType<HotkeyUILabelManager>();
            hotkeyUILabelManager.ToggleLabels();
        }
        
        [UsedImplicitly]
        public void NextQuantity()
        {
            var bulkBuyMenu = Object.FindObjectOfType<BulkBuyMenu>();
            // FindObjectOfType skips inactive objects, so quantity stepping does nothing unless a
            // BulkBuyMenu is active.
            if (bulkBuyMenu == null)
            {
                return;
            }
            var quantityManager = Object.FindObjectOfType<QuantityManager>();
            
            quantityManager.NextQuantity(bulkBuyMenu.Percentages);
        }
        
        [UsedImplicitly]
        public void PreviousQuantity()
        {
            var bulkBuyMenu = Object.FindObjectOfType<BulkBuyMenu>();
            if (bulkBuyMenu == null)
            {
                return;
            }
            var quantityManager = Object.FindObjectOfType<QuantityManager>();
            
            quantityManager.PreviousQuantity(bulkBuyMenu.Percentages);
        }
    }
}
