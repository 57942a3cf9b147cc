/*
 * Decides whether the chest menu is available. It is available when an unopened chest exists or
 * when global statistics record at least one collected chest. Availability is recomputed at Start
 * and after every chest collection, and prestige changes nothing here.
 */
using System.Linq;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Statistics;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.MenuAvailableCheckers
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ChestMenuUnlockedChecker : UnlockedChecker
    {
        [SerializeField] private ChestManager chestManager;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        
        private void Start()
        {
            chestManager.OnChestCollected += OnChestCollected;
            
            UpdateUnlocked(false);
        }
        
        private void OnDestroy()
        {
            chestManager.OnChestCollected -= OnChestCollected;
        }
        
        private void OnChestCollected(ChestId chestId)
        {
            UpdateUnlocked(false);
        }

        public override bool IsUnlocked()
        {
            if (chestManager.HasUnopenedChests())
            {
                return true;
            }

            // Sums the counts across all entries, so for example counts of 0 and 2 give 2, which
            // unlocks the menu.
            return globalStatisticsManager.CollectedChests.Sum(pair => pair.Value) > 0;
        }
        
        public override void OnPrestige()
        {
        }
    }
}
