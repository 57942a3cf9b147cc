/*
 * Plays a pickup sound each time a spawnable is collected, unless the lump-vacuumed setting is off
 * or the previous sound started less than minTimeBetweenSounds ago. The setting is read on enable
 * and then kept current through change events.
 */
using _Project.Scripts.Features.Spawner;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.SoundScripts.Effects
{
    public class SpawnablePickupSoundEffectPlayer : AbstractSoundEffectPlayer
    {
        [SerializeField] private AudioSource lumpPickupSound;
        [SerializeField, Range(0f, 0.5f)] private float minTimeBetweenSounds = 0.06f;

        private bool soundEffectEnabled;

        /// <summary>
        /// Real-time seconds since startup at which the last sound started; it starts at 0.
        /// </summary>
        private float lastSoundPlayed;

        private void OnEnable()
        {
            soundEffectEnabled = SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.LumpVacuumed);
            SoundEffectsSettingsManager.OnSoundEffectStateChanged += OnSoundEffectStateChanged;

            AbstractSpawnable.OnCollectedEvent += OnSpawnableCollected;
        }

        private void OnDisable()
        {
            SoundEffectsSettingsManager.OnSoundEffectStateChanged -= OnSoundEffectStateChanged;
            
            AbstractSpawnable.OnCollectedEvent -= OnSpawnableCollected;
        }

        private void OnSoundEffectStateChanged(SoundEffectId soundEffectId, bool state)
        {
            if (soundEffectId != SoundEffectId.LumpVacuumed)
            {
                return;
            }
            
            soundEffectEnabled = state;
        }

        private void OnSpawnableCollected(AbstractSpawnable spawnable)
        {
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

            // Uses unscaled real time, so the spacing holds regardless of time scale. Example:
            // last sound at 10.00 s, now 10.04 s, minimum 0.06 gives 0.04 < 0.06, so the sound is
            // skipped.
            float currentTime = Time.realtimeSinceStartup;
                
            if (currentTime - lastSoundPlayed < minTimeBetweenSounds)
            {
                return;
            }

            lastSoundPlayed = currentTime;
                
            // PlayOneShot lets spaced pickups overlap instead of restarting the clip.
            lumpPickupSound.PlayOneShot(lumpPickupSound.clip);
        }
    }
}
