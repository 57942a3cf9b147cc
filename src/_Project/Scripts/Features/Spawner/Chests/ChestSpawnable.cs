/*
 * Chest pickup that finds the chest and shop managers when it wakes, adds a chest of its own key
 * to the chest manager when collected, and limits which colliders may collect it.
 */
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Manager;
using UnityEngine;

namespace _Project.Scripts.Features.Spawner.Chests
{
    public class ChestSpawnable : AbstractSpawnable
    {
        private ChestManager chestManager;
        private ShopManager shopManager;

        private void Awake()
        {
            chestManager = FindObjectOfType<ChestManager>();
            shopManager = FindObjectOfType<ShopManager>();
        }

        protected override void OnCollected()
        {
            // Key is set by the spawner and must hold a ChestId, otherwise this unboxing cast
            // throws.
            chestManager.AddChest((ChestId)Key);
        }

        public void SetChestIcon(Sprite sprite)
        {
            spriteRenderer.sprite = sprite;
        }

        /// <summary>
        /// The player's vacuum collider can always collect. The AVA collider can collect only when
        /// the matching Common or Golden collect upgrade is at max level, and never for other chest
        /// ids.
        /// </summary>
        protected override bool CanCollide(Collision2D col)
        {
            if (col.gameObject.CompareTag("PlayerVacuumCollider"))
            {
                return true;
            }

            var avaCanCollect = (ChestId)Key switch
            {
                ChestId.Common => shopManager.GetUpgradeItem(ChestShopItemId.AVACollectCommon).IsMaxLevel,
                ChestId.Golden => shopManager.GetUpgradeItem(ChestShopItemId.AVACollectGolden).IsMaxLevel,
                _ => false
            };
            return col.gameObject.CompareTag("AVAVacuumCollider") && avaCanCollect;
        }
    }
}
