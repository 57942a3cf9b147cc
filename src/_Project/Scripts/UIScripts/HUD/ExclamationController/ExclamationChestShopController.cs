/*
 * Adds stored chests to the inherited shop exclamation. The mark is recomputed when a chest is
 * collected or opened and after each save load, and the pending list includes every stored chest
 * type with a positive count.
 */
using System.Linq;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.ExclamationController
{
    public class ExclamationChestShopController : ExclamationShopController
    {
        [SerializeField]
        private ChestManager chestManager;
    
        protected override void Awake()
        {
            base.Awake();
            chestManager.OnChestCollected += OnChestCollected;
            chestManager.OnChestOpened += OnChestOpened;
            SaveManager.OnLoadEvent += OnLoad;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            chestManager.OnChestCollected -= OnChestCollected;
            chestManager.OnChestOpened -= OnChestOpened;
            SaveManager.OnLoadEvent -= OnLoad;
        }

        private void OnChestOpened(ChestId chestId)
        {
            UpdateExclamation();
        }

        private void OnChestCollected(ChestId chestId)
        {
            UpdateExclamation();
        }

        private void OnLoad()
        {
            UpdateExclamation();
        }

        protected override string GetAvailableItemsString()
        {
            // Each chest entry is its key followed by its count, so key "K" with 2 stored gives
            // "K2". Keys with a count of zero are skipped.
            var storedChestListString = string.Join(", ", chestManager.StoredChests.Where(pair => pair.Value > 0).Select(pair => $"{pair.Key}{pair.Value}").ToList());
            var theRest = base.GetAvailableItemsString();
            // Empty parts are dropped before joining, so an empty side adds no stray comma.
            return string.Join(", ", new []{theRest, storedChestListString}.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
