using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.SoundScripts.Effects
{
    public class ButtonClickSoundEffectPlayer : AbstractSoundEffectPlayer
    {
        [SerializeField] private AudioSource buttonClickSound;
        
        /// <summary>
        /// Stays false until OnEnable reads the saved setting, so Play is silent before then.
        /// </summary>
        private bool soundEffectEnabled;

        private void OnEnable()
        {
            soundEffectEnabled = SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.ButtonClick);
            // Subscribed in OnEnable and removed in OnDisable, so after a disable and re-enable
            // this object hears state changes again.
            SoundEffectsSettingsManager.OnSoundEffectStateChanged += OnSoundEffectStateChanged;
        }

        private void OnDisable()
        {
            SoundEffectsSettingsManager.OnSoundEffectStateChanged -= OnSoundEffectStateChanged;
        }

        private void OnSoundEffectStateChanged(SoundEffectId soundEffectId, bool state)
        {
            // All effect toggles share one event; only the ButtonClick id applies here.
            if (soundEffectId != SoundEffectId.ButtonClick)
            {
                return;
            }
            
            soundEffectEnabled = state;
        }
        
        protected override void OnSoundEffectsVolumeChanged(float volume)
        {
            buttonClickSound.volume = volume;
        }
        
        public override void Play()
        {
            if (!soundEffectEnabled)
            {
                return;
            }
            
            buttonClickSound.Play();
        }
    }
}
