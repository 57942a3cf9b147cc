/*
 * Drives one row for a sound effect. SetSoundEffectId labels the row and loads the saved state
 * into the toggle without firing its event. The toggle writes changes through
 * SoundEffectsSettingsManager. The reset button is enabled only while the state differs from the
 * default. The check in Start relies on SetSoundEffectId having run first, which the menu
 * controller does right after instantiating the row.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    internal class SoundEffectRowController: MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI soundEffectNameText;
        [SerializeField]
        private Toggle toggle;
        [SerializeField]
        private Button resetButton;

        private SoundEffectId soundEffectId;

        private void Start()
        {
            UpdateButtonInteractable();
        }

        private void UpdateButtonInteractable()
        {
            resetButton.interactable =
                toggle.isOn != SoundEffectsSettingsManager.GetDefaultState(soundEffectId);
        }

        public void SetSoundEffectId(SoundEffectId id)
        {
            soundEffectId = id;
            soundEffectNameText.text = id.PrettyString();
            // Set without notify so loading the state doesn't call OnToggleValueChanged and write
            // the same value back.
            toggle.SetIsOnWithoutNotify(SoundEffectsSettingsManager.GetSoundEffectState(soundEffectId));
        }

        public void OnToggleValueChanged(bool value)
        {
            SoundEffectsSettingsManager.SetSoundEffectState(soundEffectId, value);
            UpdateButtonInteractable();
        }

        public void OnResetPressed()
        {
            bool defaultState = SoundEffectsSettingsManager.GetDefaultState(soundEffectId);
            // The toggle is updated silently, then the default is written once explicitly.
            toggle.SetIsOnWithoutNotify(defaultState);

            SoundEffectsSettingsManager.SetSoundEffectState(soundEffectId, defaultState);
            UpdateButtonInteractable();
        }
    }
}
