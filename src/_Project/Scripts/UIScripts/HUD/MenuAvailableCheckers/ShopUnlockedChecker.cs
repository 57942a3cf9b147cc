/*
 * Ties visibility to whether the shop named by navigatesTo is unlocked, re-checking after each
 * game stat computation and on prestige.
 */
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.MenuAvailableCheckers
{
    public class ShopUnlockedChecker : UnlockedChecker
    {
        private ShopManager shopManager;
        private ShopId shopId;

        protected override void Awake()
        {
            base.Awake();
            shopManager = FindObjectOfType<ShopManager>();
            if (string.IsNullOrEmpty(navigatesTo)) 
                return;
            // Only a successful parse subscribes; an empty or unparsable name leaves shopId at its
            // default.
            if (System.Enum.TryParse(navigatesTo, out ShopId id))
            {
                shopId = id;
                GameStats.OnGameStatComputeEvent += OnGameStateComputeEvent;
            }
            else
            {
                Log.Error($"Could not parse shop id {navigatesTo}");
            }
        }

        private void OnDestroy()
        {
            GameStats.OnGameStatComputeEvent -= OnGameStateComputeEvent;
        }

        private void OnGameStateComputeEvent()
        {
            UpdateUnlocked(false);
        }

        public override bool IsUnlocked()
        {
            // A default shopId counts as unlocked without any shop lookup. For example, an
            // unparsable navigatesTo logs an error and from then on always reports unlocked.
            return shopId == default(ShopId) || shopManager.GetShop(shopId).Unlocked();
        }

        public override void OnPrestige()
        {
            UpdateUnlocked(false);
        }
    }
}
