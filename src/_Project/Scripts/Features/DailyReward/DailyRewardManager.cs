/*
 * Tracks the last daily reward claim and shows the reward menu button only while the next reward
 * is due. After a save load the due time is derived from the saved claim date. A per-minute tick
 * then keeps the button in step and notifies when the reward becomes available. Claiming adds the
 * daily token bonus to VacuumTokens and moves the due time to the next local midnight.
 */
using System;
using _Project.Scripts.UIScripts;
using UnityEngine;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.HUD.Notifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Object = UnityEngine.Object;

namespace _Project.Scripts.Features.DailyReward
{
    public class DailyRewardManager : MonoBehaviour, ISaveable
    {
        private struct DailyRewardModel
        {
            [JsonProperty("LastDailyRewardClaimed")]
            public DateTime LastRewardDate;
        }
        
        [SerializeField]
        private GameObject dailyRewardMenuButton;
        
        [SerializeField]
        private TutorialManager tutorialManager;

        /// <summary>
        /// MinValue means never claimed, which puts the due date on 2 January of year 1 so the
        /// reward is due at once; the MaxValue start keeps the reward unclaimable until Load runs.
        /// </summary>
        private DateTime LastRewardDate { get; set; } = DateTime.MinValue;
        private DateTime NextRewardDate { get; set; } = DateTime.MaxValue;
        
        public bool CanClaimReward => DateTime.UtcNow >= NextRewardDate && tutorialManager.InitialTutorialCompleted;
        
        /// <summary>
        /// Truncates toward zero: 90.5 minutes left gives 90, and the value goes negative once the
        /// reward is due.
        /// </summary>
        public int MinutesUntilNextReward => (int)(NextRewardDate - DateTime.UtcNow).TotalMinutes;

        private void Awake()
        {
            SaveManager.OnLoadEvent += Load;
        }

        private void Load()
        {
            // Uses LastRewardDate as it stands when the load event fires. Date drops the time of
            // day, so a claim at any hour of day D falls due at the midnight that starts D+1,
            // converted to UTC to match UtcNow.
            NextRewardDate = LastRewardDate.Date.AddDays(1).ToUniversalTime();
            dailyRewardMenuButton.SetActive(CanClaimReward);
            
            if (CanClaimReward)
            {
                SendRewardAvailableNotification();
            }

            // Subscribing here, not in Awake, avoids ticking before the dates are computed; a
            // second load drops the earlier subscription first, so one handler stays.
            GameTimeTracker.OnMinute -= OnMinute;
            GameTimeTracker.OnMinute += OnMinute;
        }

        public int GetTokenAmount() => Object.FindObjectOfType<GameStats>().DailyTokenBonus;

        /// <summary>
        /// Pays the day's Vacuum Tokens once and hides the button until the next reward is due.
        /// </summary>
        public void ClaimReward()
        {
            if (!CanClaimReward) return;
            Object.FindObjectOfType<CurrencyManager>().GetCurrencyContainer(CurrencyId.VacuumTokens).CurrencyAmount += GetTokenAmount();
            LastRewardDate = DateTime.Now;
            NextRewardDate = LastRewardDate.Date.AddDays(1).ToUniversalTime();
            dailyRewardMenuButton.SetActive(false);
        }

        private void OnDisable()
        {
            SaveManager.OnLoadEvent -= Load;
            GameTimeTracker.OnMinute -= OnMinute;
        }

        private void OnMinute()
        {
            // Notifies only on the change from hidden to claimable, so the message fires once each
            // time the reward becomes available.
            if (CanClaimReward && !dailyRewardMenuButton.activeSelf)
            {
                SendRewardAvailableNotification();
            }
            dailyRewardMenuButton.SetActive(CanClaimReward);
        }

        private static void SendRewardAvailableNotification()
        {
            NotificationManager.PublishNotification("Daily Reward Available!", 3);
        }

        public string GetSaveSectionId() => SaveFileSectionId.Time.ToString();

        /// <summary>
        /// The next date is not saved; Load recomputes it.
        /// </summary>
        public JToken CaptureState() => JToken.FromObject(new DailyRewardModel
        {
            LastRewardDate = LastRewardDate
        });

        public void RestoreState(JToken state)
        {
            var model = state.ToObject<DailyRewardModel>();
            LastRewardDate = model.LastRewardDate;
        }
    }
}
