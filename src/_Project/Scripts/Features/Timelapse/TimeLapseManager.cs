/*
 * Skips play forward by a number of minutes by handing them to offline reward processing, and
 * keeps a running total of skipped minutes. The save system stores that total under the Time
 * section, through CaptureState and RestoreState.
 */
using System.Collections.Generic;
using _Project.Scripts.Features.OfflineRewards;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Features.Timelapse
{
    public class TimeLapseManager : MonoBehaviour, ISaveable
    {
        [SerializeField] private OfflineRewardsManager offlineRewardsManager;
        public int TotalTimeLapsedMinutes { get; private set; }

        /// <summary>
        /// Adds the minutes to the total before processing, then returns whatever the rewards
        /// processing returns. It passes true as the second argument and forwards showRewardMenu
        /// unchanged.
        /// </summary>
        public Dictionary<DustSO, double> Timelapse(int minutes, bool showRewardMenu = true)
        {
            TotalTimeLapsedMinutes += minutes;
            return offlineRewardsManager.ProcessOfflineRewards(minutes, true, showRewardMenu);
        }
        
        public string GetSaveSectionId()
        {
            return SaveFileSectionId.Time.ToString();
        }

        public JToken CaptureState()
        {
            // The JSON property name is fixed, so the saved key stays the same even if the field
            // is renamed.
            return JToken.FromObject(new TimeLapseModel()
            {
                TotalTimeLapsedMinutes = TotalTimeLapsedMinutes,
            });
        }

        /// <summary>
        /// Replaces the running total with the saved value rather than adding to it.
        /// </summary>
        public void RestoreState(JToken state)
        {
            TimeLapseModel model = state.ToObject<TimeLapseModel>();
            TotalTimeLapsedMinutes = model.TotalTimeLapsedMinutes;
        }

        private struct TimeLapseModel
        {
            [JsonProperty("TotalTimeLapsedMinutes")] public int TotalTimeLapsedMinutes;
        }
    }
}
