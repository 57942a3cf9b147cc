/*
 * Shows or hides the movement-disabled and vacuum-disabled HUD messages. Each call rebuilds the
 * message with the key combo currently bound to that toggle's hotkey, so a rebind appears on the
 * next call.
 */
using _Project.Scripts.Features.Hotkeys;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD
{
    public class DisabledControlsNotifications : MonoBehaviour
    {
        [SerializeField] private HotkeyManager hotkeyManager;
        [SerializeField] private TextMeshProUGUI movementDisabledText;
        [SerializeField] private TextMeshProUGUI vacuumDisabledText;

        /// <summary>
        /// Despite its name, the enabled parameter controls visibility: true shows the message.
        /// </summary>
        public void SetMovementDisabledText(bool enabled)
        {
            movementDisabledText.text = $"Movement disabled! Enable it by pressing {hotkeyManager.GetActiveKeyCombo("ToggleMovement")}!";
            movementDisabledText.gameObject.SetActive(enabled);
        }

        public void SetVacuumDisabledText(bool enabled)
        {
            vacuumDisabledText.text = $"Vacuum disabled! Enable it by pressing {hotkeyManager.GetActiveKeyCombo("ToggleVacuum")}!";
            vacuumDisabledText.gameObject.SetActive(enabled);
        }
    }
}
