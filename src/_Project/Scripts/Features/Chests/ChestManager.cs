/*
 * Counts the stored chests for each ChestId and caps storage at a base size per chest type plus
 * the level of that type's storage upgrade in the shop. Opening a chest lowers the count, lets
 * ChestRewards roll the reward, saves at once and then raises OnChestOpened. The counts are saved
 * and restored as a single dictionary through ISaveable.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Features.Chests
{
    public class ChestManager : MonoBehaviour, ISaveable
    {
        /// <summary>
        /// Wraps the dictionary so the save JSON holds it under a StoredChests key.
        /// </summary>
        private struct ChestStoredModel
        {
            public Dictionary<ChestId, int> StoredChests { get; set; }
        }

        public delegate void ChestCollected(ChestId chestId);

        public delegate void ChestOpened(ChestId chestId);

        public readonly Dictionary<ChestId, int> StoredChests = new();
        [SerializeField] private ChestRewards chestRewards;
        [SerializeField] private ShopManager shopManager;
        [SerializeField] private SaveManager saveManager;

        public event ChestCollected OnChestCollected;
        public event ChestOpened OnChestOpened;

        public bool HasUnopenedChests() => StoredChests.Sum(chest => chest.Value) > 0;

        public void AddChest(ChestId chestId)
        {
            // TryGetValue leaves count at 0 for an id that is not present, so the first chest of a
            // type stores 1.
            StoredChests.TryGetValue(chestId, out var count);
            StoredChests[chestId] = count + 1;
            OnChestCollected?.Invoke(chestId);
        }

        public int GetStoredChestCount(ChestId chestId)
        {
            StoredChests.TryGetValue(chestId, out var count);
            return count;
        }

        public void OpenChest(ChestId chestId)
        {
            StoredChests.TryGetValue(chestId, out var count);

            // With none stored, the method returns before any reward, save or event.
            if (count <= 0) return;

            StoredChests[chestId] = count - 1;
            chestRewards.OpenChest(chestId);
            saveManager.Save(true);
            OnChestOpened?.Invoke(chestId);
        }

        public int GetMaxChestCount(ChestId chestId)
        {
            // For example, Common with its storage upgrade at level 3 allows 5 + 3 = 8. Any other
            // id gets a base of 0 and skips the shop lookup.
            var maxChestCount = chestId switch
            {
                ChestId.Common => 5,
                ChestId.Golden => 2,
                _ => 0
            };


            var shopItemId = chestId switch
            {
                ChestId.Common => ChestShopItemId.ChestStorageCommon,
                ChestId.Golden => ChestShopItemId.ChestStorageGolden,
                _ => null as System.Enum
            };

            return maxChestCount + (shopItemId == null
                ? 0
                : shopManager.GetShopItem<UpgradeItem>(shopItemId).Level);
        }

        /// <summary>
        /// AddChest does not check this limit itself; callers that must respect storage ask here
        /// first.
        /// </summary>
        public bool HasRoomForChest(ChestId chestId) => GetStoredChestCount(chestId) < GetMaxChestCount(chestId);

        public string GetSaveSectionId() => SaveFileSectionId.Chests.ToString();

        public JToken CaptureState()
        {
            return JObject.FromObject(new ChestStoredModel
            {
                StoredChests = StoredChests
            });
        }

        public void RestoreState(JToken state)
        {
            var data = state.ToObject<ChestStoredModel>();
            // The dictionary is cleared first so that ids missing from the save do not keep stale
            // counts.
            StoredChests.Clear();

            foreach (var (id, count) in data.StoredChests)
            {
                StoredChests.Add(id, count);
            }
        }
    }
}
