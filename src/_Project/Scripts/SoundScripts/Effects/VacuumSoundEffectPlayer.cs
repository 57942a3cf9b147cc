/*
 * Drives the vacuum's on, loop and off sounds from the player vacuum's toggle event, each gated by
 * its own sound setting. Switching on stops the off and loop sounds, then runs a coroutine that
 * plays the on clip, waits its length, and starts the loop only if the vacuum is still enabled.
 * Switching off stops the on and loop sounds and plays the off clip. When a setting is disabled
 * its sound stops, and re-enabling the loop setting can restart the loop while the vacuum is
 * running.
 */
using System.Collections;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using UnityEngine;

namespace _Project.Scripts.SoundScripts.Effects
{
    public class VacuumSoundEffectPlayer : AbstractSoundEffectPlayer
    {
        [SerializeField] private AudioSource vacuumOnSound;
        [SerializeField] private AudioSource vacuumOffSound;
        [SerializeField] private AudioSource vacuumLoopSound;

        private PlayerVacuum playerVacuum;

        private void OnEnable()
        {
            // Looks up the PlayerVacuum in the scene on each enable; OnDisable relies on this same
            // reference to unsubscribe.
            playerVacuum = FindObjectOfType<PlayerVacuum>();
            playerVacuum.OnPlayerVacuumToggled += OnPlayerVacuumToggled;

            
            SoundEffectsSettingsManager.OnSoundEffectStateChanged += OnSoundEffectStateChanged;
        }

        private void OnDisable()
        {
            playerVacuum.OnPlayerVacuumToggled -= OnPlayerVacuumToggled;
            
            SoundEffectsSettingsManager.OnSoundEffectStateChanged -= OnSoundEffectStateChanged;
        }

        private void OnPlayerVacuumToggled(bool isOn)
        {
            if (isOn)
            {
                vacuumOffSound.Stop();
                vacuumLoopSound.Stop();
                
                // Off and loop clips, and an earlier switch-on still waiting for its on clip, are
                // stopped first so switching quickly doesn't leave them layered.
                StopAllCoroutines();
                StartCoroutine(ToggleOn());
            }
            else
            {
                vacuumOnSound.Stop();
                vacuumLoopSound.Stop();

                // Settings are read at play time rather than cached, so each toggle uses the
                // current value.
                if (SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.VacuumOff))
                {
                    vacuumOffSound.Play();
                }
            }
        }
        
        private IEnumerator ToggleOn()
        {
            if (SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.VacuumOn))
            {
                vacuumOnSound.Play();
            }
            
            // Waits the full on-clip length even when the on sound is disabled, so the loop starts
            // after the same delay either way.
            yield return new WaitForSeconds(vacuumOnSound.clip.length);

            // Switching off does not stop this coroutine, so this check keeps the loop from
            // starting after an off toggle that happened during the wait.
            if (!playerVacuum.VacuumEnabled)
            {
                yield break;
            }

            if (SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.VacuumLoop))
            {
                vacuumLoopSound.Play();
            }
        }

        private void OnSoundEffectStateChanged(SoundEffectId soundEffectId, bool state)
        {
            switch (soundEffectId)
            {
                case SoundEffectId.VacuumOn:
                    if (!state)
                    {
                        vacuumOnSound.Stop();
                    }
                    break;
                case SoundEffectId.VacuumOff:
                    if (!state)
                    {
                        vacuumOffSound.Stop();
                    }
                    break;
                case SoundEffectId.VacuumLoop:
                    // Re-enabling the loop setting starts the loop at once, but only while the
                    // vacuum is on; every other case stops it.
                    if (state && playerVacuum.VacuumEnabled)
                    {
                        vacuumLoopSound.Play();
                    }
                    else
                    {
                        vacuumLoopSound.Stop();
                    }

                    break;
            }
        }

        protected override void OnSoundEffectsVolumeChanged(float volume)
        {
            vacuumOnSound.volume = volume;
            vacuumOffSound.volume = volume;
            vacuumLoopSound.volume = volume;
        }

        /// <summary>
        /// Does nothing; these sounds follow the vacuum toggle instead.
        /// </summary>
        public override void Play() { }
    }
}
