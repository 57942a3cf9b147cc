/*
 * Holds master, music and sound-effects volumes and broadcasts the effective music and effect
 * volumes, each being master times its own level. Start loads all three from PlayerPrefs,
 * defaulting to 1, and applies master last so both events fire with the loaded values. Slider
 * changes arrive through a static event and update the matching level.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.Sliders;
using UnityEngine;

namespace _Project.Scripts.SoundScripts
{
    public class SoundManager : MonoBehaviour
    {
        public delegate void MusicVolumeChangedEvent(float volume);
        public event MusicVolumeChangedEvent OnMusicVolumeChanged;
        
        public delegate void SoundEffectsVolumeChangedEvent(float volume);
        public event SoundEffectsVolumeChangedEvent OnSoundEffectsVolumeChanged;
        
        public float MasterVolume { get; private set; } = 1.0f;
        public float MusicVolume { get; private set; } = 1.0f;
        public float SoundEffectsVolume { get; private set; } = 1.0f;

        /// <summary>
        /// Start runs after Awake for objects present at load, so players that subscribe in Awake
        /// receive the loaded volumes.
        /// </summary>
        private void Start()
        {
            MusicVolume = PlayerPrefs.GetFloat(SettingId.MusicVolume.ToString(), 1.0f);
            SoundEffectsVolume = PlayerPrefs.GetFloat(SettingId.SoundEffectsVolume.ToString(), 1.0f);

            // The music and effect levels must be loaded before this call, because
            // MasterVolumeChanged rebroadcasts them.
            MasterVolumeChanged(MasterVolume = PlayerPrefs.GetFloat(SettingId.MasterVolume.ToString(), 1.0f));
        }

        private void OnEnable()
        {
            SettingSliderTitleController.OnSettingSliderChanged += OnSettingSliderChanged;
        }

        private void OnDisable()
        {
            SettingSliderTitleController.OnSettingSliderChanged -= OnSettingSliderChanged;
        }

        private void OnSettingSliderChanged(SettingId settingId, float value)
        {
            switch (settingId)
            {
                case SettingId.MasterVolume:
                    MasterVolumeChanged(value);
                    break;
                case SettingId.MusicVolume:
                    MusicVolumeChanged(value);
                    break;
                case SettingId.SoundEffectsVolume:
                    SoundEffectsVolumeChanged(value);
                    break;
            }
        }
        
        private void MasterVolumeChanged(float volume)
        {
            MasterVolume = volume;
            
            // A master change re-sends both products. Example: master 0.5 and music 0.8 send 0.4
            // to music listeners.
            MusicVolumeChanged(MusicVolume);
            SoundEffectsVolumeChanged(SoundEffectsVolume);
        }

        private void MusicVolumeChanged(float volume)
        {
            MusicVolume = volume;
            
            OnMusicVolumeChanged?.Invoke
                (MasterVolume * MusicVolume);
        }

        private void SoundEffectsVolumeChanged(float volume)
        {
            SoundEffectsVolume = volume;
            
            OnSoundEffectsVolumeChanged?.Invoke(MasterVolume * SoundEffectsVolume);
        }
    }
}
