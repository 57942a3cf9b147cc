/*
 * Shows a modal yes/no prompt and reports the answer through OnConfirm or OnCancel. While the
 * dialog exists, it switches off the scene's CloseOnContextLoss and EscapeClose components and
 * HotkeyManager's hotkey handling, and OnDestroy switches them back on, so Escape and hotkeys
 * reach only this dialog. Update maps Return to confirm and Escape to cancel. Either path raises
 * its event and then destroys the dialog, which restores the listeners. Subscribers must attach
 * before a key press, typically right after ConfirmationDialogCreator.CreateDialog returns.
 */
using System;
using _Project.Scripts.Features.Hotkeys;
using _Project.Scripts.UIScripts.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Project.Scripts.UIScripts.HUD
{
    public class ConfirmationDialog : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI descriptionText;
        
        private CloseOnContextLoss closeOnContextLoss;
        private EscapeClose escapeClose;
        private HotkeyManager hotkeyManager;
        
        public event Action OnConfirm;
        public event Action OnCancel;
        
        private void Awake()
        {
            // Any of these three lookups may find nothing; ToggleMenuListeners skips whichever
            // reference is missing.
            closeOnContextLoss = FindObjectOfType<CloseOnContextLoss>();
            escapeClose = FindObjectOfType<EscapeClose>();
            hotkeyManager = FindObjectOfType<HotkeyManager>();
            ToggleMenuListeners(false);
            
            // Clears the UI selection so that no control picked earlier stays selected behind the
            // dialog.
            EventSystem.current.SetSelectedGameObject(null);
        }

        private void OnDestroy()
        {
            ToggleMenuListeners(true);
        }
        
        public void SetText(string text)
        {
            descriptionText.text = text;
        }

        private void Update()
        {
            // The early return means that if Return and Escape are both pressed in the same frame,
            // only confirm runs.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                OnConfirmPressed();
                return;
            }
            
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnCancelPressed();
            }
        }
        
        private void ToggleMenuListeners(bool state)
        {
            if (closeOnContextLoss != null)
            {
                closeOnContextLoss.enabled = state;
            }
            if (escapeClose)
            {
                escapeClose.enabled = state;
            }
            if (hotkeyManager)
            {
                hotkeyManager.HandleHotkeys = state;
            }
        }
        
        private void OnConfirmPressed()
        {
            OnConfirm?.Invoke();
            Destroy(gameObject);
        }
        
        private void OnCancelPressed()
        {
            OnCancel?.Invoke();
            Destroy(gameObject);
        }
    }
}
