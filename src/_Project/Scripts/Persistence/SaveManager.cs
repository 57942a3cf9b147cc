/*
 * Coordinates saving and loading. On Start it reads both save locations and hands them to every
 * SaveableEntity in the scene, and after that it autosaves every game minute. A save raises
 * OnBeforeSaveEvent, backs up the existing files, collects state from all SaveableEntity
 * components, writes it and then raises OnAfterSaveEvent. IsLoaded lets other code check that the
 * first restore has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.GameInfo;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.Menus.SettingsMenu;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Persistence
{
    public class SaveManager : MonoBehaviour
    {
        [SerializeField] private GameplaySettingsManager gameplaySettingsManager;
        [SerializeField] private bool base64Encode;

        private DateTime lastManualSaveTime = DateTime.MinValue;
        private const int SaveCooldownSeconds = 60;

        public static event Action OnBeforeSaveEvent;
        public static event Action OnAfterSaveEvent;
        public static event Action OnLoadEvent;

        public static bool IsLoaded { get; private set; }

        void Awake()
        {
            // Outside the editor, saves are always base64 encoded; in the editor the inspector
            // flag decides.
            base64Encode = !Application.isEditor || base64Encode;
        }

        void Start()
        {
            Load();

            GameTimeTracker.OnMinute += OnMinute;
        }

        void OnDestroy()
        {
            IsLoaded = false;
        }

        void OnDisable()
        {
            GameTimeTracker.OnMinute -= OnMinute;
        }

        void OnMinute()
        {
            // A prestige in progress defers the autosave until the prestige finishes, instead of
            // skipping it.
            if (PrestigeManager.IsPrestiging)
            {
                StartCoroutine(DelayedAutoSave());

                return;
            }

            AutoSave();
        }

        //Delay autosave until prestige is done
        IEnumerator DelayedAutoSave()
        {
            yield return new WaitUntil(() => !PrestigeManager.IsPrestiging);

            AutoSave();
        }

        void AutoSave()
        {
            // The save is forced, so the manual-save cooldown does not block an autosave.
            if (!Save(true)) return;

            // This gameplay setting decides between a visible notification and a console line.
            if (gameplaySettingsManager.GetSettingState(Id.SettingId.AutosaveNotifications))
            {
                NotificationManager.PublishNotification("Game Autosaved!", 3f);
            }
            else
            {
                InGameConsoleManager.Instance.Log("Game Autosaved!");
            }
        }

        /**
         * Save the game state.<br/>
         * This method will not save the game if the player is not in the editor and the last manual save was less than 60 seconds ago.<br/>
         */
        public bool Save(bool force = false)
        {
            var currentTime = DateTime.UtcNow;

            //prevent spamming of save button, unless forced (which is done automatically on a menu close or other events)
            if (!force && !((currentTime - lastManualSaveTime).TotalSeconds > SaveCooldownSeconds) &&
                !Application.isEditor)
            {
                return false;
            }

            if (!force) //update last manual save time if not forced
            {
                lastManualSaveTime = currentTime;
            }

            OnBeforeSaveEvent?.Invoke();
            // The backup copies the files as they were before this save overwrites them.
            SaveFileIO.Backup();

            SaveFileIO.Save(CaptureState(), base64Encode);

            OnAfterSaveEvent?.Invoke();

            return true;
        }

        void Load()
        {
            var state = SaveFileIO.Load();

            RestoreState(state);

            OnLoadEvent?.Invoke();

            IsLoaded = true;
        }

        Dictionary<SaveLocation, JObject> CaptureState()
        {
            var fullState = new Dictionary<SaveLocation, JObject>()
            {
                { SaveLocation.Local, new JObject() },
                { SaveLocation.Global, new JObject() }
            };

            // Each entity returns both locations, and merging combines entities that write into
            // the same instance or section objects.
            var saveableEntities = FindObjectsOfType<SaveableEntity>();

            foreach (var saveable in saveableEntities)
            {
                var saveableState = saveable.CaptureState();

                if (saveableState == null) continue;

                foreach (var (saveLocation, state) in saveableState)
                {
                    fullState[saveLocation].Merge(state);
                }
            }

            return fullState;
        }

        void RestoreState(Dictionary<SaveLocation, JObject> states)
        {
            var saveableEntities = FindObjectsOfType<SaveableEntity>();

            foreach (var saveable in saveableEntities)
            {
                // Each entity receives the full dictionary and picks its own sections from it.
                saveable.RestoreState(states);
            }
        }
    }
}
