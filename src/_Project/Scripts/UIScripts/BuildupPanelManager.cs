/*
 * Shows or hides the dust buildup panel according to the stored gameplay setting at startup. It
 * keeps the panel in step with later changes through the static setting event and unsubscribes
 * when destroyed.
 */
using _Project.Scripts.Persistence;
using UnityEngine;

namespace _Project.Scripts.UIScripts
{
    public class BuildupPanelManager : MonoBehaviour
    {
        [SerializeField] private GameplaySettingsManager gameplaySettingsManager;
        [SerializeField] private GameObject buildupPanel;
        
        private void Awake()
        {
            GameplaySettingsManager.OnSettingStateChanged += OnSettingStateChanged;
            buildupPanel.SetActive(gameplaySettingsManager.GetSettingState(Id.SettingId.DustBuildupPanel));
        }

        private void OnDestroy()
        {
            GameplaySettingsManager.OnSettingStateChanged -= OnSettingStateChanged;
        }
        
        private void OnSettingStateChanged(Id.SettingId settingId, bool state)
        {
            // Changes to any other setting are ignored.
            if (settingId != Id.SettingId.DustBuildupPanel) return;
            
            buildupPanel.SetActive(state);
        }
    }
}
