/*
 * Binds a settings slider to PlayerPrefs under the setting's enum name and appends the value as a
 * percentage to its title. Awake finds the Title and Slider children by name. Start restores the
 * stored value, defaulting to 1. Each change saves the value (except for the Debug setting),
 * raises the static OnSettingSliderChanged event and redraws the title.
 */
using _Project.Scripts.Persistence.Id;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Sliders
{
    public class SettingSliderTitleController : MonoBehaviour
    {
        public SettingId settingId;
        
        private TextMeshProUGUI titleTextMeshProUGUI;
        private string originalTitle;
        private Slider slider;

        private void Awake()
        {
            titleTextMeshProUGUI = transform.Find("Title").GetComponent<TextMeshProUGUI>();
            slider = transform.Find("Slider").GetComponent<Slider>();
            originalTitle = titleTextMeshProUGUI.text;
        }

        private void Start()
        {
            slider.value = PlayerPrefs.GetFloat(settingId.ToString(), 1);

            SetTitle(slider.value);
        }

        public void OnValueChanged(float value)
        {
            if(settingId != SettingId.Debug)
                PlayerPrefs.SetFloat(settingId.ToString(), value);
            
            OnSettingSliderChanged?.Invoke(settingId, value);

            SetTitle(value);
        }

        public delegate void OnSliderValueChanged(SettingId settingId, float value);
        public static event OnSliderValueChanged OnSettingSliderChanged;
        
        private void SetTitle(float value)
        {
            // Example: 0.75 becomes the original title followed by 75%; keeping originalTitle
            // stops suffixes from stacking on repeated updates.
            var percentage = (value * 100f).ToString("0");
            titleTextMeshProUGUI.text = originalTitle + " " + percentage + "%";
        }
    }
}
