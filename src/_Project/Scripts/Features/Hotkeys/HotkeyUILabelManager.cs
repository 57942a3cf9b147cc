/*
 * Keeps a global show-or-hide flag for hotkey labels that starts shown; each toggle flips it and
 * broadcasts the new value.
 */
using System;
using UnityEngine;

namespace _Project.Scripts.Features.Hotkeys
{
    public class HotkeyUILabelManager : MonoBehaviour
    {
        public static event Action<bool> OnToggleHotkeyUILabels;

        public static bool IsShow { get; private set; } = true;
        
        public void ToggleLabels()
        {
            IsShow = !IsShow;
            OnToggleHotkeyUILabels?.Invoke(IsShow);
        }
    }
}
