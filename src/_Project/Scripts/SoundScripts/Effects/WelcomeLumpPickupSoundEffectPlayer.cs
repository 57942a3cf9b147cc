/*
 * Plays the lump pickup clip when a welcome-screen dust lump is collected, as long as the
 * lump-vacuumed sound setting is on. The setting is read on enable and kept current through change
 * events, and the volume follows the sound manager's sound-effects volume.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.WelcomeScreenScripts.Lumps;
using UnityEngine;

namespace _Project.Scripts.SoundScripts.Effects
{
    public class WelcomeLumpPickupSoundEffectPlayer : AbstractSoundEffectPlayer
    {
        [SerializeField] private AudioSource lumpPickupSound;
        
        /// <summary>
        /// Stays false until OnEnable reads the saved setting, so nothing plays before then.
        /// </summary>
        private bool soundEffectEnabled;
        
        private void OnEnable()
        {
            soundEffectEnabled = SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.LumpVacuumed);
            // Subscribed in OnEnable and removed in OnDisable, so re-enabling subscribes it again.
            SoundEffectsSettingsManager.OnSoundEffectStateChanged += OnSoundEffectStateChanged;

            WelcomeDustLumpComponent.OnDustLumpCollected += OnDustLumpCollected;
        }

        private void OnDisable()
        {
            SoundEffectsSettingsManager.OnSoundEffectStateChanged -= OnSoundEffectStateChanged;
            
            WelcomeDustLumpComponent.OnDustLumpCollected -= OnDustLumpCollected;
        }

        private void OnSoundEffectStateChanged(SoundEffectId soundEffectId, bool state)
        {
            if (soundEffectId != SoundEffectId.LumpVacuumed)
            {
                return;
            }
            
            soundEffectEnabled = state;
        }

        private void OnDustLumpCollected(DustSO dustSo)
        {
            // The collected dust data is not used, so every lump plays the same sound.
            Play();
        }
        
        protected override void OnSoundEffectsVolumeChanged(float volume)
        {
            lumpPickupSound.volume = volume;
        }
        
        public override void Play()
        {
            if (!soundEffectEnabled)
            {
                return;
            }
            
            // Play restarts the clip on this source, so a pickup while the sound is still playing
            // cuts it off rather than overlapping it.
            lumpPickupSound.Play();
        }
    }
}
