/*
 * Stores an on/off flag for each sound effect in PlayerPrefs, keyed by the enum name, and
 * announces changes through a static event. One surviving instance supplies the inspector list of
 * default overrides, and any later copy destroys itself. With no instance, every effect defaults
 * to enabled.
 */
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Persistence
{
    public class SoundEffectsSettingsManager : MonoBehaviour
    {
        public delegate void SoundEffectStateChangedEvent(Id.SoundEffectId soundEffectId, bool state);

        public static event SoundEffectStateChangedEvent OnSoundEffectStateChanged;

        [Header("Default is Enabled. Add the SoundEffectId to override the default.")]
        [SerializeField] private System.Collections.Generic.List<IdObject<Id.SoundEffectId, bool>> overrideDefaultState;
        
        static SoundEffectsSettingsManager _instance;
        
        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        private void OnDestroy()
        {
            // Only the registered instance clears the slot, so a destroyed duplicate leaves the
            // surviving instance in place.
            if (_instance == this)
            {
                _instance = null;
            }
        }
        
        /// <summary>
        /// A stored value wins; otherwise GetDefaultState decides.
        /// </summary>
        public static bool GetSoundEffectState(Id.SoundEffectId soundEffectId)
        {
            //default is true (enabled)
            return PlayerPrefs.GetInt(soundEffectId.ToString(), GetDefaultState(soundEffectId) ? 1 : 0) == 1;
        }
        
        public static void SetSoundEffectState(Id.SoundEffectId soundEffectId, bool value)
        {
            PlayerPrefs.SetInt(soundEffectId.ToString(), value ? 1 : 0);

            OnSoundEffectStateChanged?.Invoke(soundEffectId, value);
        }
        
        public static bool GetDefaultState(Id.SoundEffectId soundEffectId)
        {
            if (_instance == null)
            {
                return true;
            }

            // Effects without an override entry are enabled.
            return _instance.overrideDefaultState.Find(x => x.id == soundEffectId)?.obj ?? true;
        }
    }
}
