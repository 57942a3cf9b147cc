/*
 * Creates a row under content in Awake for every SoundEffectId value and gives each row its id;
 * rows are never removed here.
 */
using System.Linq;
using _Project.Scripts.Features.Hotkeys;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public class SoundEffectsMenuController: MonoBehaviour
    {
        [SerializeField]
        private GameObject content;
        [SerializeField]
        private GameObject rowPf;

        private HotkeyRowController resetRow;

        private void Awake()
        {
            foreach (SoundEffectId soundEffectId in System.Enum.GetValues(typeof(SoundEffectId)).Cast<SoundEffectId>())
            {
                // The row's Start, which reads the id, runs later, so the id assigned below is in
                // place by then.
                SoundEffectRowController row = Instantiate(rowPf, content.transform).GetComponent<SoundEffectRowController>();
                row.SetSoundEffectId(soundEffectId);
            }
        }
    }
}
