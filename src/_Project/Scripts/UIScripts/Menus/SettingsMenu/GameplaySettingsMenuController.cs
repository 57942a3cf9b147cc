/*
 * Binds the gameplay settings UI to the GameplaySettingsManager found in the scene: on Awake each
 * serialized toggle is set from its stored setting and then writes changes back, and the number
 * notation dropdown is filled from the NumberNotationId enum, set to the stored notation and
 * writes new selections back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public class GameplaySettingsMenuController : MonoBehaviour
    {
        [SerializeField]
        private List<IdObject<SettingId, Toggle>> toggles;
        
        [SerializeField]
        private TMP_Dropdown numberNotationDropdown;

        private GameplaySettingsManager gameplaySettingsManager;

        private void Awake()
        {
            gameplaySettingsManager = FindObjectOfType<GameplaySettingsManager>();
            
            foreach (var (id, toggle) in toggles)
            {
                // The state is set before the listener is added, so loading it does not echo a
                // SetSettingState call.
                toggle.isOn = gameplaySettingsManager.GetSettingState(id);
                toggle.onValueChanged.AddListener(value => gameplaySettingsManager.SetSettingState(id, value));
            }

            var ids = Enum.GetValues(typeof(NumberNotationId)).Cast<NumberNotationId>();
            
            // Option index and enum value are treated as one number, since index i is cast back to
            // NumberNotationId i, so the options follow Enum.GetValues order, which sorts by
            // value.
            numberNotationDropdown.options = ids
                .Select(id =>
                {
                    if (id == NumberNotationId.AA) return new TMP_Dropdown.OptionData("AA");
                    return new TMP_Dropdown.OptionData(id.PrettyString());
                })
                .ToList();
            // Set before the listener is attached, so showing the stored notation does not call
            // SetNumberNotationId.
            numberNotationDropdown.value = (int) gameplaySettingsManager.GetNumberNotationId();
            numberNotationDropdown.onValueChanged.AddListener(value => gameplaySettingsManager.SetNumberNotationId((NumberNotationId) value));
        }
    }
}
