using UnityEngine;

namespace _Project.Scripts.Sound
{
    // Since Unity can't serialize interfaces, need to make it abstract class.
    // Make it abstract, whatever goes on at the child component, the mono class is already there.
    public abstract class AbstractMusicPlayer : SoundScripts.AbstractSoundPlayer
    {
        /// <summary>
        /// Subscribes in Awake so the first volume event from SoundManager.Start is received.
        /// </summary>
        private void Awake()
        {
            soundManager.OnMusicVolumeChanged += OnMusicVolumeChanged;
        }

        protected abstract void OnMusicVolumeChanged(float volume);
    }
}
