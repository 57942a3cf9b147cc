/*
 * Sets its AudioSource volume to each music volume the sound manager announces; that value is
 * already multiplied by the master volume.
 */
using _Project.Scripts.SoundScripts;
using UnityEngine;

namespace _Project.Scripts.Sound
{
    public class ThemePlayer : AbstractMusicPlayer
    {
        [SerializeField] private AudioSource audioSource;

        protected override void OnMusicVolumeChanged(float volume)
        {
            audioSource.volume = volume;
        }
    }
}
