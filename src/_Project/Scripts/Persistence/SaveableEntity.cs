/*
 * Gathers and restores the state of every ISaveable component on its GameObject, placing each
 * under its section in the local or global JSON. Components that belong to a game instance and are
 * not global are nested under Instances and the current game instance, and a dotted section id
 * adds further nested objects. Capture and restore use the same path logic, so data is written
 * where it is later read.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Persistence
{
    public class SaveableEntity : MonoBehaviour
    {
        GameInstanceManager gameInstanceManager;

        void OnEnable()
        {
            gameInstanceManager = FindObjectOfType<GameInstanceManager>();
        }

        public Dictionary<SaveLocation, JObject> CaptureState()
        {
            var fullState = new Dictionary<SaveLocation, JObject>()
            {
                { SaveLocation.Local, new JObject() },
                { SaveLocation.Global, new JObject() }
            };

            foreach (var saveable in GetComponents<ISaveable>())
            {
                var saveableState = saveable.IsGlobal()
                    ? fullState[SaveLocation.Global]
                    : fullState[SaveLocation.Local];

                var jsonSaveableState = ValidateJObjectPath(saveable, saveableState, out var saveSectionId);

                // Two components with the same section id share one object, and the later
                // component's properties are merged into it.
                if (jsonSaveableState[saveSectionId] is JObject containingObject)
                {
                    //containing object already exists, merge with existing
                    containingObject.Merge(saveable.CaptureState());
                }
                else
                {
                    jsonSaveableState.Add(saveSectionId, saveable.CaptureState());
                }
            }

            return fullState;
        }

        public void RestoreState(Dictionary<SaveLocation, JObject> state)
        {
            foreach (var saveable in GetComponents<ISaveable>())
            {
                var saveableState = saveable.IsGlobal()
                    ? state[SaveLocation.Global]
                    : state[SaveLocation.Local];

                var jsonSaveableState = ValidateJObjectPath(saveable, saveableState, out var saveSectionId);

                // A missing section leaves the component's state untouched.
                if (jsonSaveableState.TryGetValue(saveSectionId, out var containingState))
                {
                    saveable.RestoreState(containingState);
                }
            }
        }

        /// <summary>
        /// For section id "Stats.Dust" on an instance component in instance "1", this ensures
        /// Instances.1.Stats exists, returns that Stats object and sets saveSectionId to "Dust".
        /// Missing objects are created in the given state, so a restore also adds empty entries to
        /// the loaded data.
        /// </summary>
        JObject ValidateJObjectPath(ISaveable saveable, JObject state, out string saveSectionId)
        {
            //Validate path in state for Instances section
            var saveLocation = saveable.IsGameInstance() && !saveable.IsGlobal()
                ? JsonUtil.ValidatePath(state, Id.SaveFileSectionId.Instances.ToString(), gameInstanceManager.CurrentGameInstance)
                : state;

            //Validate path in state for saveable section
            var saveSectionIdSplit = saveable.GetSaveSectionId().Split('.');

            if (saveSectionIdSplit.Length > 1)
            {
                saveLocation = JsonUtil.ValidatePath(saveLocation, saveSectionIdSplit[..^1]);
            }

            saveSectionId = saveSectionIdSplit[^1];

            return saveLocation;
        }
    }
}
