using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.Numbers;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.Features.OfflineRewards
{
    /// <summary>
    /// Result screen of an offline reward or a time lapse: how long the player was away and the
    /// dust each type brought in meanwhile.
    /// </summary>
    public class OfflineRewardsMenuController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI timeAwayText;
        [SerializeField] private TextMeshProUGUI rewardsText;

        public void ShowRewards(double offlineMinutes, Dictionary<DustSO, double> rewards)
        {
            timeAwayText.text = $"You were away for {GameStatisticsManager.FormatTime((int)offlineMinutes)} <sprite name=\"ClockIcon\">";
            // One line per dust type, in the order the rewards were computed.
            rewardsText.text = string.Join("<br>", rewards.Select(pair =>
                $"{pair.Key.Name}: {NumberNotationManager.Instance.FormatNumber(pair.Value, "N0")} <sprite name=\"{pair.Key.dustTypeId}FontIcon\">"));
        }
    }
}
