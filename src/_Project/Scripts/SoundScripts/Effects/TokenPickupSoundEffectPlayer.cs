/*
 * Plays the token pickup clip on each Play call while the token-vacuumed sound setting is on. The
 * setting is read on enable and updated through change events, and the volume follows the sound
 * manager.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.SoundScripts.Effects
{
    public class TokenPickupSoundEffectPlayer : AbstractSoundEffectPlayer
    {
        [SerializeField] private AudioSource tokenPickupSound;

        /// <summary>
        /// Stays false until OnEnable reads the saved setting, so Play is silent before then.
        /// </summary>
        private bool soundEffectEnabled;

        private void OnEnable()
        {
            soundEffectEnabled = SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.TokenVacuumed);
            SoundEffectsSettingsManager.OnSoundEffectStateChanged += OnSoundEffectStateChanged;
        }

        private void OnDisable()
        {
            SoundEffectsSettingsManager.OnSoundEffectStateChanged -= OnSoundEffectStateChanged;
        }

        private void OnSoundEffectStateChanged(SoundEffectId soundEffectId, bool state)
        {
            if (soundEffectId != SoundEffectId.TokenVacuumed)
            {
                return;
            }
            
            soundEffectEnabled = state;
        }

        protected override void OnSoundEffectsVolumeChanged(float volume)
        {
            tokenPickupSound.volume = volume;
        }

        public override void Play()
        {
            if (!soundEffectEnabled)
            {
                return;
            }
            
            // PlayOneShot lets quick successive pickups overlap instead of cutting each other off.
            tokenPickupSound.PlayOneShot(tokenPickupSound.clip);
        }
    }
}
