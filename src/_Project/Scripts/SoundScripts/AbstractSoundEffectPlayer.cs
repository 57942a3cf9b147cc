using UnityEngine;

namespace _Project.Scripts.SoundScripts
{
    // Since Unity can't serialize interfaces, need to make it abstract class.
    // Make it abstract, whatever goes on at the child component, the mono class is already there.
    public abstract class AbstractSoundEffectPlayer : AbstractSoundPlayer
    {
        /// <summary>
        /// Subscribes in Awake so the listener is in place before SoundManager.Start raises the
        /// first volume events.
        /// </summary>
        private void Awake()
        {
            soundManager.OnSoundEffectsVolumeChanged += OnSoundEffectsVolumeChanged;
        }

        /// <summary>
        /// Receives the effective volume, already multiplied by the master volume.
        /// </summary>
        protected abstract void OnSoundEffectsVolumeChanged(float volume);

        public abstract void Play();
    }
}
