/*
 * Defines the weighted loot tables for common and golden chests and rolls one entry from a table
 * when a chest is opened. Each entry pairs a weight and a display name with an action that grants
 * the reward and posts a notification. The rewards are timelapse, money valued from an
 * offline-earnings run, compressed tokens scaled from the prestige estimate, a free manager hire,
 * or vacuum tokens. Some entries carry an availability check, and an entry that fails its check is
 * drawn again. Start logs every table's weights and shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.OfflineRewards;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Features.Timelapse;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _Project.Scripts.Features.Chests
{
    public class ChestRewards : MonoBehaviour
    {
        [SerializeField] private TimeLapseManager timeLapseManager;
        [SerializeField] private CurrencyManager currencyManager;
        [SerializeField] private GameStats gameStats;
        [SerializeField] private PrestigeManager prestigeManager;
        [SerializeField] private ShopManager shopManager;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        [SerializeField] private OfflineRewardsManager offlineRewardsManager;

        /// <summary>
        /// The whole dictionary is replaced by CreateLootTables, and the chest UI reads it to build
        /// its tooltips.
        /// </summary>
        public Dictionary<ChestId, LootTable> LootTables { get; private set; } = new();

        private void Awake()
        {
            // The tables are built in Awake so they are filled before the Start logging below and
            // before other components read LootTables in their own Start.
            CreateLootTables();
        }

        private void Start()
        {
            foreach (var (chestId, lootTable) in LootTables)
            {
                Log.Debug($"Printing loot table for {chestId}Chest with total weight: {lootTable.TotalWeight}");

                foreach (var lootTableEntry in lootTable)
                {
                    Log.Debug(
                        $"W: {lootTableEntry.Weight} P: {lootTableEntry.Percentage * 100}% N: {lootTableEntry.Name}");
                }
            }
        }


        private void CreateLootTables()
        {
            // Each brace group in the collection initializer calls LootTable.Add, which recomputes
            // every share. The common weights 41, 41, 10, 4 and 4 sum to 100, so each weight
            // equals its chance in percent.
            LootTables = new Dictionary<ChestId, LootTable>
            {
                {
                    ChestId.Common, new LootTable
                    {
                        {
                            41, "<sprite name=\"CommonDustFontIcon\"> Dust", () =>
                            {
                                // Unity's int Range excludes the upper bound, so the result is 8
                                // to 16 minutes.
                                var minutes = Random.Range(8, 17);
                                timeLapseManager.Timelapse(minutes, false);
                                NotificationManager.PublishNotification(
                                    $"You timelapsed {minutes} minutes <sprite name=\"ClockIcon\">!", 3f);
                            }
                        },
                        {
                            41, "<sprite name=\"MoneySimple\"> Money", () =>
                            {
                                var minutes = Random.Range(8, 17);
                                // Money equals the offline run over the same span, valued at lump
                                // sell worth: each dust type's amount times its LumpSellWorth,
                                // summed.
                                var moneyReward = offlineRewardsManager.ProcessOfflineRewards(minutes, false, false)
                                    .Sum(pair =>
                                        gameStats.ComputedDustStats[pair.Key.dustTypeId].LumpSellWorth * pair.Value);

                                currencyManager.GetCurrencyContainer(CurrencyId.Money).CurrencyAmount +=
                                    moneyReward;

                                NotificationManager.PublishNotification("You got " +
                                                                        NumberNotationManager.Instance
                                                                            .FormatNumber(moneyReward, "N0") +
                                                                        " Money <sprite name=\"MoneySimple\">!"
                                    , 3f);
                            }
                        },
                        {
                            10, "<sprite name=\"CompressedDustToken\"> Tokens", () =>
                            {
                                // Offered only after at least one prestige. The reward is 1% to 3%
                                // of the estimate, truncated and then raised to at least 3, e.g.
                                // 500 × 0.02 gives 10, while 100 × 0.02 gives 2, which becomes 3.
                                var estimatedPrestigeTokens = prestigeManager.CalculatePrestigeTokens();

                                var percent = Random.Range(0.01f, 0.03f);

                                var rewardEstimate = (int) (estimatedPrestigeTokens * percent);

                                rewardEstimate = Math.Max(rewardEstimate, 3);

                                currencyManager.GetCurrencyContainer(CurrencyId.CompressedDustTokens)
                                    .CurrencyAmount += rewardEstimate;

                                NotificationManager.PublishNotification(
                                    $"You got {rewardEstimate} Compressed Vacuum Tokens <sprite name=\"CompressedDustToken\">!",
                                    3f);
                            },
                            () => globalStatisticsManager.Prestiges > 0
                        },
                        {
                            4,  "<sprite name=\"ManagerCardIcon\"> School Manager", () =>
                            {
                                // Offered only while the Managers prestige upgrade is at max
                                // level. The ManagersManager is looked up each time this entry is
                                // rolled.
                                GameObject.FindObjectOfType<ManagersManager>().AddFreeManagers(ManagerType.School, 1);
                                NotificationManager.PublishNotification(
                                    "You got a free School Manager hire!", 3f);
                            },
                            () => shopManager.GetUpgradeItem(PrestigeShopItemId.Managers).IsMaxLevel
                        },
                        {
                            4, "<sprite name=\"VacuumToken\"> Tokens", () =>
                            {
                                // The int Range gives 1 to 3 tokens.
                                int amount = Random.Range(1, 4);
                                currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens)
                                    .CurrencyAmount += amount;

                                NotificationManager.PublishNotification(
                                    $"You got {amount} Vacuum Tokens <sprite name=\"VacuumToken\">!",
                                    3f);
                            }
                        }
                    }
                },
                {
                    ChestId.Golden, new LootTable
                    {
                        {
                            35, "<sprite name=\"CommonDustFontIcon\"> Dust", () =>
                            {
                                // The golden weights 35, 35, 10, 10 and 10 also sum to 100. Here 2
                                // to 4 hours are rolled and passed to Timelapse as minutes.
                                var hours = Random.Range(2, 5);
                                timeLapseManager.Timelapse(hours * 60, true);
                                NotificationManager.PublishNotification(
                                    $"You timelapsed {hours} hours <sprite name=\"ClockIcon\">!", 3f);
                            }
                        },
                        {
                            35, "<sprite name=\"MoneySimple\"> Money", () =>
                            {
                                // Uses the same valuation as the common money entry, over 120 to
                                // 240 minutes.
                                var hours = Random.Range(2, 5);
                                var minutes = hours * 60;
                                var moneyReward = offlineRewardsManager.ProcessOfflineRewards(minutes, false, false)
                                    .Sum(pair =>
                                        gameStats.ComputedDustStats[pair.Key.dustTypeId].LumpSellWorth * pair.Value);

                                currencyManager.GetCurrencyContainer(CurrencyId.Money).CurrencyAmount +=
                                    moneyReward;

                                NotificationManager.PublishNotification("You got " +
                                                                        NumberNotationManager.Instance
                                                                            .FormatNumber(moneyReward, "N0") +
                                                                        " Money <sprite name=\"MoneySimple\">!"
                                    , 3f);
                            }
                        },
                        {
                            10, "<sprite name=\"CompressedDustToken\"> Tokens", () =>
                            {
                                var estimatedPrestigeTokens = prestigeManager.CalculatePrestigeTokens();

                                // The golden share is 20% to 50% of the estimate, with the same
                                // floor of 3, e.g. 40 × 0.3 gives 12.
                                var percent = Random.Range(0.2f, 0.5f);

                                var rewardEstimate = (int) (estimatedPrestigeTokens * percent);

                                rewardEstimate = Math.Max(rewardEstimate, 3);

                                currencyManager.GetCurrencyContainer(CurrencyId.CompressedDustTokens)
                                    .CurrencyAmount += rewardEstimate;

                                NotificationManager.PublishNotification(
                                    $"You got {rewardEstimate} Compressed Vacuum Tokens <sprite name=\"CompressedDustToken\">!",
                                    3f);
                            },
                            () => globalStatisticsManager.Prestiges > 0
                        },
                        {
                            10, "<sprite name=\"ManagerCardIcon\"> University Manager", () =>
                            {
                                // Has the same condition as the School Manager entry and the same
                                // per-roll lookup.
                                GameObject.FindObjectOfType<ManagersManager>().AddFreeManagers(ManagerType.University, 1);
                                NotificationManager.PublishNotification(
                                    "You got a free University Manager hire!", 3f);
                            },
                            () => shopManager.GetUpgradeItem(PrestigeShopItemId.Managers).IsMaxLevel
                        },
                        {
                            10, "<sprite name=\"VacuumToken\"> Tokens", () =>
                            {
                                // A fixed amount, with no random roll.
                                int amount = 200;
                                currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens)
                                    .CurrencyAmount += amount;

                                NotificationManager.PublishNotification(
                                    $"You got {amount} Golden Vacuum Tokens <sprite name=\"VacuumToken\">!",
                                    3f);
                            }
                        }
                    }
                }
            };
        }

        public void OpenChest(ChestId chestId)
        {
            // GetRandomEntry keeps drawing until an entry's check passes, so only an available
            // action runs. An id missing from LootTables throws KeyNotFoundException.
            LootTables[chestId].GetRandomEntry().Action.Invoke();
        }
    }
}
