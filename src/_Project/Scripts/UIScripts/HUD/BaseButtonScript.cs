/*
 * Plays the shared button click sound whenever a UI button calls OnClick, finding the scene's
 * sound player on first use and caching it afterwards.
 */
using _Project.Scripts.SoundScripts.Effects;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD
{
    public class BaseButtonScript : MonoBehaviour
    {
        private ButtonClickSoundEffectPlayer clickSoundEffectPlayer;
        private ButtonClickSoundEffectPlayer ClickSoundEffectPlayer => clickSoundEffectPlayer ?? (clickSoundEffectPlayer = FindObjectOfType<ButtonClickSoundEffectPlayer>());

        public void OnClick()
        {
            ClickSoundEffectPlayer.Play();
        }
    }
}
