/*
 * Stores gameplay toggles and the number notation choice in PlayerPrefs and raises static events
 * when either is set, so listeners such as UI panels can react without holding a reference to this
 * component. Each toggle is keyed by the enum name of its SettingId. The notation shares the key
 * of SettingId.NumberNotation and is stored as its integer value.
 */
using _Project.Scripts.UIScripts.Menus.SettingsMenu;
using _Project.Scripts.Utils;

using System.Collections.Generic;
using UnityEngine;

namespace _Project.Scripts.Persistence
{
    public class GameplaySettingsManager : MonoBehaviour
    {
        public delegate void SettingStateChangedEvent(Id.SettingId settingId, bool state);

        public delegate void NumberNotationChangedEvent(Id.NumberNotationId id);

        [Header("Default is Enabled. Add the SettingId to override the default.")]
        [SerializeField] private List<IdObject<Id.SettingId, bool>> overrideDefaultState;

        public static event SettingStateChangedEvent OnSettingStateChanged;
        public static event NumberNotationChangedEvent OnNumberNotationChanged;

        public void SetSettingState(Id.SettingId id, bool value)
        {
            PlayerPrefs.SetInt(id.ToString(), value ? 1 : 0);

            OnSettingStateChanged?.Invoke(id, value);
        }

        public bool GetSettingState(Id.SettingId id)
        {
            // A stored value wins; otherwise the inspector override list decides, and a SettingId
            // with no override entry defaults to enabled.
            return PlayerPrefs.GetInt(id.ToString(),
                overrideDefaultState.Find(x => x.id == id)?.obj ?? true ? 1 : 0) == 1;
        }

        public void SetNumberNotationId(Id.NumberNotationId id)
        {
            Log.Debug($"Setting NumberNotationId to {id}");
            PlayerPrefs.SetInt(Id.SettingId.NumberNotation.ToString(), (int)id);
            OnNumberNotationChanged?.Invoke(id);
        }

        public Id.NumberNotationId GetNumberNotationId()
        {
            // With nothing stored, the enum value 0 is returned.
            return (Id.NumberNotationId)PlayerPrefs.GetInt(Id.SettingId.NumberNotation.ToString(),
                0);
        }
    }
}
