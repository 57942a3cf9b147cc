/*
 * Extends the shared totals with all-time counts: vacuum and compressed dust tokens gained,
 * prestiges, and chests collected and opened per chest id. These counts are kept through the save
 * section. Extra subscriptions are made in Start and removed in OnDestroy. The rows put elapsed
 * times before the money row, and token, prestige, time-travel and chest rows after distance.
 * CaptureState packs every total into one model. RestoreState reads them back, keeping only known
 * dust types and replacing missing chest maps with empty ones. A prestige adds one to the prestige
 * count and leaves the other totals as they are.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Features.Timelapse;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.Statistics
{
    public class GlobalStatisticsManager : AbstractStatisticsManager, IPrestigeable
    {
        public double VacuumTokens { get; private set; }
        public double CompressedDustTokens { get; private set; }
        public int Prestiges { get; private set; } = 0;
        
        /// <summary>
        /// A chest id with no key counts as zero, both in the handlers and in the rows.
        /// </summary>
        public Dictionary<ChestId, int> CollectedChests { get; private set; } = new Dictionary<ChestId, int>();
        public Dictionary<ChestId, int> OpenedChests { get; private set; } = new Dictionary<ChestId, int>();
        
        [SerializeField]
        private TimeLapseManager timeLapseManager;

        [SerializeField]
        private ChestManager chestManager;
        
        private void Start()
        {
            // These handlers are subscribed in Start, while the base class subscribes its own in
            // Awake.
            currencyManager.GetCurrencyContainer(CurrencyId.CompressedDustTokens).OnCurrencyAmountChanged += OnCompressedDustTokensAmountChanged;
            currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens).OnCurrencyAmountChanged += OnVacuumTokensAmountChanged;
            chestManager.OnChestCollected += OnChestCollected;
            chestManager.OnChestOpened += OnChestOpened;
        }

        private void OnDestroy()
        {
            currencyManager.GetCurrencyContainer(CurrencyId.CompressedDustTokens).OnCurrencyAmountChanged -= OnCompressedDustTokensAmountChanged;
            currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens).OnCurrencyAmountChanged -= OnVacuumTokensAmountChanged;
            chestManager.OnChestCollected -= OnChestCollected;
            chestManager.OnChestOpened -= OnChestOpened;
        }

        private void OnVacuumTokensAmountChanged(double changedBy, double amount)
        {
            // Only gains count, so spending vacuum tokens never lowers this total.
            if (changedBy <= 0) return;
            VacuumTokens += changedBy;
        }

        private void OnCompressedDustTokensAmountChanged(double changedBy, double amount)
        {
            if(changedBy <= 0) return;
            CompressedDustTokens += changedBy;
        }

        private void OnChestCollected(ChestId chestId)
        {
            // On a missing key, TryGetValue leaves current at 0, so the first event stores 1.
            CollectedChests.TryGetValue(chestId, out int current);
            CollectedChests[chestId] = current + 1;
        }
        
        private void OnChestOpened(ChestId chestId)
        {
            OpenedChests.TryGetValue(chestId, out int current);
            OpenedChests[chestId] = current + 1;
        }

        public override string GetTitle()
        {
            return "All Time Statistics";
        }

        protected override IEnumerable<IdObject<string, string>> GetChildStatisticsPrepend()
        {
            // These two time rows come before the money row.
            yield return new IdObject<string, string>("GlobalSinceStart", "Since start: " + GameTimeTracker.GameTimeFormatted +" <sprite name=\"ClockIcon\">");
            yield return new IdObject<string, string>("GlobalInGame", "In-game time: " + GameTimeTracker.InGameTimeFormatted +" <sprite name=\"ClockIcon\">");
        }

        protected override IEnumerable<IdObject<string, string>> GetChildStatisticsAppend()
        {
            // Chest rows follow here, two for each chest id in enum order.
            yield return new IdObject<string, string>("GS_Prestiges", $"Total prestiges: {Prestiges} <sprite name=\"GravityWell\">");
            yield return new IdObject<string, string>($"GS{CurrencyId.VacuumTokens}", $"Collected Vacuum Tokens: {NumberNotationManager.Instance.FormatNumber(VacuumTokens, "N0")} <sprite name=\"VacuumToken\">");
            yield return new IdObject<string, string>($"GS{CurrencyId.CompressedDustTokens}", $"Compressed Dust Tokens: {NumberNotationManager.Instance.FormatNumber(CompressedDustTokens, "N0")} <sprite name=\"CompressedDustToken\">");
            yield return new IdObject<string, string>("GS_TimeTravelled", $"Total Time Travelled: {GameStatisticsManager.FormatTime(timeLapseManager.TotalTimeLapsedMinutes)} <sprite name=\"InfinityCapsule\">");
            
            // Every ChestId except Unknown gets a collected row and an opened row. Ids never counted
            // show 0.
            foreach (ChestId chestId in ((ChestId[])System.Enum.GetValues(typeof(ChestId))).Where(id => id != ChestId.Unknown))
            {
                yield return new IdObject<string, string>("GS_Chest_Col_" + chestId, $"Collected {chestId} Chest: {CollectedChests.GetValueOrDefault(chestId)} <sprite name=\"{chestId}Chest\">");
                yield return new IdObject<string, string>("GS_Chest_Opn_" + chestId, $"Opened {chestId} Chest: {OpenedChests.GetValueOrDefault(chestId)} <sprite name=\"{chestId}Chest\">");

            }
        }
        
        public override string GetSaveSectionId()
        {
            return SaveFileSectionId.GlobalStatistics.ToString();
        }
        
        public override JToken CaptureState()
        {
            // The live dictionaries are placed in the model and serialized at this call, so the
            // token holds their contents as they are now.
            return JToken.FromObject(new GlobalStatisticsModel()
            {
                MoneyEarned = MoneyEarned,
                DistanceTravelled = DistanceTravelled,
                DustStatistics = DustStatistics,
                VacuumTokens = VacuumTokens,
                CompressedDustTokens = CompressedDustTokens,
                Prestiges = Prestiges,
                CollectedChests = CollectedChests,
                OpenedChests = OpenedChests
            });
        }
        
        public override void RestoreState(JToken state)
        {
            GlobalStatisticsModel globalData = state.ToObject<GlobalStatisticsModel>();
            // A null result leaves every current value as it is.
            if (globalData == null) return;
            
            MoneyEarned = globalData.MoneyEarned;
            DistanceTravelled = globalData.DistanceTravelled;
            // Only dust ids in AllDustTypesOrdered are copied, so ids the save holds that aren't
            // in that list are dropped. Dust types absent from the save keep their current counts.
            foreach (var (dustTypeId, dustStatistics) in globalData.DustStatistics.Where(pair => DustManager.AllDustTypesOrdered.Contains(pair.Key)))
            {
                DustStatistics[dustTypeId] = dustStatistics;
            }

            VacuumTokens = globalData.VacuumTokens;
            CompressedDustTokens = globalData.CompressedDustTokens;
            Prestiges = globalData.Prestiges;
            
            // A save without chest maps gives empty dictionaries, so the handlers and rows keep
            // working.
            CollectedChests = globalData.CollectedChests ?? new Dictionary<ChestId, int>();
            OpenedChests = globalData.OpenedChests ?? new Dictionary<ChestId, int>();
        }

        public void OnPrestige()
        {
            // Only the prestige count changes here; the totals carry over across prestiges.
            Prestiges++;
        }

        public int GetPrestigePriority()
        {
            return 1;
        }
    }
}
