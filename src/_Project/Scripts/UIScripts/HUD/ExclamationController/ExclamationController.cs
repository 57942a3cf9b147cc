/*
 * Base class for HUD exclamation marks. Each subclass supplies a string listing what is currently
 * available and decides which opened menu clears the mark. UpdateExclamation turns that string
 * into visibility, and the ExclamationMarks setting can hide the mark without losing whether it
 * should show. Awake subscribes to setting changes and reads the initial setting, Start finds the
 * MenuManager and subscribes to menu openings, and OnDestroy removes both subscriptions.
 */
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.ExclamationController
{
    public abstract class ExclamationController : MonoBehaviour, IPrestigeable
    {
        [SerializeField] private GameObject exclamationGO;

        protected MenuManager MenuManager;
        /// <summary>
        /// Records whether the mark should show, ignoring the setting, so that re-enabling
        /// ExclamationMarks restores the current state.
        /// </summary>
        private bool shouldShowExclamation;
        private bool exclamationsDisabled;
        /// <summary>
        /// Holds the last list seen in non-persistent mode; it is compared against each new list to
        /// detect newly available items.
        /// </summary>
        private string lastAvailableItemString;
        private GameplaySettingsManager gameplaySettingsManager;
        
        protected abstract void OnMenuOpened(MenuSO menuSo);
        protected abstract string GetAvailableItemsString();
        
        protected virtual void Awake()
        {
            GameplaySettingsManager.OnSettingStateChanged += OnSettingStateChanged;
            gameplaySettingsManager = FindObjectOfType<GameplaySettingsManager>();
            exclamationsDisabled = !gameplaySettingsManager.GetSettingState(SettingId.ExclamationMarks);
        }

        protected virtual void Start()
        {
            MenuManager = FindObjectOfType<MenuManager>();
            MenuManager.OnMenuOpened += InternalOnMenuOpened;
        }

        protected virtual void OnDestroy() {
            GameplaySettingsManager.OnSettingStateChanged -= OnSettingStateChanged;
            // MenuManager is only assigned in Start, so it can still be null if the object is
            // destroyed before Start runs.
            if (MenuManager != null) {
            MenuManager.OnMenuOpened -= InternalOnMenuOpened;
            }
        }
        

        private void OnSettingStateChanged(SettingId settingId, bool state)
        {
            if (settingId == SettingId.ExclamationMarks)
            {
                Log.Debug($"Setting {settingId} to {state}");
                exclamationsDisabled = !state;
                exclamationGO.SetActive(!exclamationsDisabled && shouldShowExclamation);
            }
            else if (settingId == SettingId.PersistentExclamationMarks)
            {
                UpdateExclamation();
            }
        }

        protected void SetExclamationVisibility(bool visible)
        {
            shouldShowExclamation = visible;
            exclamationGO.SetActive(!exclamationsDisabled && shouldShowExclamation);
        }

        protected void UpdateExclamation()
        {
            var availableItemString = GetAvailableItemsString();
            // In persistent mode the mark simply follows whether anything is available, and
            // InternalOnMenuOpened never lets a menu opening clear it.
            if(gameplaySettingsManager.GetSettingState(SettingId.PersistentExclamationMarks)){
                SetExclamationVisibility(!string.IsNullOrEmpty(availableItemString));
                return;
            }
            if (availableItemString == lastAvailableItemString)
                return;
            // The mark shows only when the list did not get shorter. Going from "A1" to "A1, B2"
            // (2 to 6 characters) shows it, going back to "A1" hides it, and a null string counts
            // as length 0.
            var shouldShow = (availableItemString?.Length ?? 0) >= (lastAvailableItemString?.Length ?? 0);
            lastAvailableItemString = availableItemString;
            SetExclamationVisibility(!string.IsNullOrEmpty(availableItemString) && shouldShow);
        }

        protected void InternalOnMenuOpened(MenuSO menuSo) {
            if(gameplaySettingsManager.GetSettingState(SettingId.PersistentExclamationMarks))
                return;
            OnMenuOpened(menuSo);
        }

        public void OnPrestige()
        {
            // With no previous string, the next non-empty result counts as new and shows the mark.
            lastAvailableItemString = null;
        }
    }
}
