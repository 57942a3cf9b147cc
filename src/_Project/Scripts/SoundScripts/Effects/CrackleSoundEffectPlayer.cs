/*
 * Plays a start, loop and end crackle while enough dust is being collected. Each collection event
 * at or above particleThreshold either starts the start clip or, while starting or looping, resets
 * a countdown to crackleOffInterval. Update counts that down every frame and plays the end clip
 * when it reaches zero. Coroutines move the state from Off to Starting to Looping, and from Ending
 * back to Off, after each clip's length. Before each move they check the state first, so a newer
 * transition wins. Turning the setting off stops all three sources.
 */
using System;
using System.Collections;
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.SoundScripts.Effects
{
    public class CrackleSoundEffectPlayer : AbstractSoundEffectPlayer
    {
        [SerializeField] private AudioSource crackleStartSound;
        [SerializeField] private AudioSource crackleEndSound;
        [SerializeField] private AudioSource crackleLoopSound;
        [Header("Max time between no particles sucked.")]
        [SerializeField] private float crackleOffInterval;
        [Header("Only crackle at x particles vacuumed per interval.")]
        [SerializeField] private float particleThreshold;

        /// <summary>
        /// Seconds left before the crackle winds down. It is reset on each large enough collection
        /// and lowered in Update in every state, including Off.
        /// </summary>
        private float timeTillStopCrackle;
        private DateTime lastCollectedTime;

        private enum CrackleState
        {
            Off,
            Starting,
            Looping,
            Ending,
        }
        
        /// <summary>
        /// Starts as Off, the enum's default value.
        /// </summary>
        private CrackleState crackleState;

        private bool soundEffectEnabled;
        
        private void OnEnable()
        {
            DustShaderManager.OnDustParticlesCollected += OnDustParticleCollected;
            
            soundEffectEnabled = SoundEffectsSettingsManager.GetSoundEffectState(SoundEffectId.VacuumCrackle);
            SoundEffectsSettingsManager.OnSoundEffectStateChanged += OnSoundEffectStateChanged;
        }

        private void OnDisable()
        {
            DustShaderManager.OnDustParticlesCollected -= OnDustParticleCollected;
            
            SoundEffectsSettingsManager.OnSoundEffectStateChanged -= OnSoundEffectStateChanged;
        }

        private void OnSoundEffectStateChanged(SoundEffectId soundEffectId, bool state)
        {
            if (soundEffectId != SoundEffectId.VacuumCrackle)
            {
                return;
            }
            
            soundEffectEnabled = state;

            if (!state)
            {
                crackleStartSound.Stop();
                crackleLoopSound.Stop();
                crackleEndSound.Stop();
            }
        }

        private void OnDustParticleCollected(int amount, double withMultiplier)
        {
            // Example: with particleThreshold 5, an event reporting 3 particles is ignored, while
            // one reporting 7 starts or extends the crackle.
            if (!soundEffectEnabled || amount < particleThreshold)
            {
                return;
            }
            
            switch (crackleState)
            {
                case CrackleState.Off:
                    StartCoroutine(StartCrackle());
                    break;
                case CrackleState.Starting:
                    timeTillStopCrackle = crackleOffInterval;
                    break;
                case CrackleState.Looping:
                    timeTillStopCrackle = crackleOffInterval;
                    break;
                // During Ending, a new collection restarts from the start clip rather than going
                // back to the loop.
                case CrackleState.Ending:
                    StartCoroutine(StartCrackle());
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Update()
        {
            timeTillStopCrackle -= Time.deltaTime;
            
            switch (crackleState)
            {
                case CrackleState.Off:
                    break;
                case CrackleState.Starting:
                case CrackleState.Looping:
                    if (timeTillStopCrackle <= 0)
                    {
                        // If the setting was turned off while starting or looping, the state drops
                        // straight to Off without playing the end clip.
                        if (!soundEffectEnabled)
                        {
                            crackleState = CrackleState.Off;
                            return;
                        }
                        
                        StartCoroutine(StopCrackle());
                    }
                    break;
                case CrackleState.Ending:
                    break;
            }
        }

        private IEnumerator StartCrackle()
        {
            crackleState = CrackleState.Starting;
            timeTillStopCrackle = crackleOffInterval;
            
            crackleLoopSound.Stop();
            crackleEndSound.Stop();
            crackleStartSound.Play();
            
            // Waits the start clip's length, then moves to the loop only if no other transition
            // changed the state in the meantime and the setting is still on.
            yield return new WaitForSeconds(crackleStartSound.clip.length);

            if (crackleState != CrackleState.Starting || !soundEffectEnabled)
            {
                yield break;
            }
            
            crackleState = CrackleState.Looping;
            
            crackleLoopSound.Play();
        }
        
        private IEnumerator StopCrackle()
        {
            // Ending is set before the wait, so a collection during the end clip can call
            // StartCrackle. That changes the state and makes this coroutine exit without setting
            // Off.
            crackleState = CrackleState.Ending;

            crackleStartSound.Stop();
            crackleLoopSound.Stop();
            crackleEndSound.Play();
            
            yield return new WaitForSeconds(crackleEndSound.clip.length);

            // If the setting was turned off during Ending, the state stays Ending. Collections are
            // ignored while the setting is off; once it is on again, the next collection restarts
            // from Ending.
            if (crackleState != CrackleState.Ending || !soundEffectEnabled)
            {
                yield break;
            }
            
            crackleState = CrackleState.Off;
        }

        protected override void OnSoundEffectsVolumeChanged(float volume)
        {
            crackleEndSound.volume = volume;
            crackleStartSound.volume = volume;
            crackleLoopSound.volume = volume;
        }

        /// <summary>
        /// Does nothing; playback is driven by collection events and Update.
        /// </summary>
        public override void Play() { }
    }
}
