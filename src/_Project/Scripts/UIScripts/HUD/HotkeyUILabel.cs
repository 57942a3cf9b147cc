/*
 * Labels a UI element with the key combo bound to a hotkey. The id comes from the assigned MenuSO
 * when there is one, otherwise from HotkeyId. Once the save has loaded, OnLoad finds the
 * HotkeyManager, writes the text and listens for rebinds of that id. The label shows only when a
 * key is bound and HotkeyUILabelManager.IsShow is true. The global toggle event can also show or
 * hide the label at any time.
 */
using System.Collections.Generic;
using _Project.Scripts.Features.Hotkeys;
using _Project.Scripts.Persistence;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.Utils;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD
{
    public class HotkeyUILabel : MonoBehaviour
    {
        [SerializeField] private GameObject label;
        [SerializeField] private TextMeshProUGUI labelText;
        [field: SerializeField] public MenuSO Menu { get; private set; }
        [field: SerializeField, Dropdown("_menuNamesCopy")] public string HotkeyId { get; set; }
        
        private string GetHotkeyId => Menu != null ? Menu.Id : HotkeyId;
        
        [UsedImplicitly]
        private static List<string> _menuNamesCopy = MenuManager.MenuNames;
        
        private HotkeyManager hotkeyManager;
        
        private void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so the global show/hide toggle reaches
            // the label even while this component is disabled.
            HotkeyUILabelManager.OnToggleHotkeyUILabels += ToggleLabel;
        }
        
        private void OnEnable()
        {
            if (SaveManager.IsLoaded)
            {
                OnLoad();
            }
            else
            {
                // Before loading finishes, OnLoad waits for the load event instead.
                SaveManager.OnLoadEvent += OnLoad;
            }
        }

        private void Start()
        {
            if (SaveManager.IsLoaded)
            {
                OnLoad();
            }
        }

        private void OnDisable()
        {
            // Only rebind events are dropped while disabled; the next OnEnable reattaches them
            // through OnLoad once the save is loaded.
            HotkeyManager.OnHotkeyChanged -= OnHotkeyChanged;
        }
        
        private void OnDestroy()
        {
            HotkeyUILabelManager.OnToggleHotkeyUILabels -= ToggleLabel;
            SaveManager.OnLoadEvent -= OnLoad;
        }

        private void OnLoad()
        {
            // Empty ids and "Undefined" mean there is no hotkey, so the label is left as it was
            // authored.
            if (string.IsNullOrEmpty(GetHotkeyId) || GetHotkeyId == "Undefined")
            {
                return;
            }
            hotkeyManager = FindObjectOfType<HotkeyManager>();
            SetHotkey();
            // OnLoad can run from both OnEnable and Start, so the handler is added once only.
            HotkeyManager.OnHotkeyChanged -= OnHotkeyChanged;
            HotkeyManager.OnHotkeyChanged += OnHotkeyChanged;
        }

        private void OnHotkeyChanged(HotkeyManager.Hotkey hotkey)
        {
            if (hotkey.ID != GetHotkeyId)
            {
                return;
            }
            
            SetHotkey();
        }

        private void SetHotkey()
        {
            // Get the active key combo
            HotkeyManager.KeyCodeCombo combo = hotkeyManager.GetActiveKeyCombo(GetHotkeyId);
            
            // If no key is assigned, hide the label
            if (combo.KeyCode == KeyCode.None)
            {
                // An unbound hotkey hides the label whatever the global show flag says.
                ToggleLabel(false);
                return;
            }
            
            // Set the label text to control, shift and the key
            labelText.text = (combo.Control ? "\uF139" : "") + (combo.Shift ? "\uF35B" : "") + combo.KeyCode.CompactToString();
            
            ToggleLabel(HotkeyUILabelManager.IsShow);
        }

        private void ToggleLabel(bool show)
        {
            if (label == null)
            {
                return;
            }
            label.SetActive(show);
        }
    }
}
