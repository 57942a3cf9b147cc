/*
 * Keeps its GameObject visible only once the tutorial manager reports the initial tutorial
 * finished and every other checker on the object agrees. It re-checks on each save load and
 * whenever an upgrade item whose id is a VacuumId is bought.
 */
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using UnityEngine;
using static _Project.Scripts.Utils.HelperExtensions;

namespace _Project.Scripts.UIScripts.HUD.MenuAvailableCheckers
{
    public class InitialTutorialCompleted : UnlockedChecker
    {
        [SerializeField] private TutorialManager tutorialManager;
        
        protected override void Awake()
        {
            base.Awake();
            Persistence.SaveManager.OnLoadEvent += OnLoadEvent;
            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        private void OnDestroy()
        {
            Persistence.SaveManager.OnLoadEvent -= OnLoadEvent;
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnItemPurchased(System.Enum id, ShopItem item, int levels)
        {
            // All other purchases leave visibility unchanged.
            if (item is UpgradeItem upgradeItem && upgradeItem.ShopItemId.IsType<VacuumId>())
            {
                UpdateUnlocked(false);
            }
        }

        public override bool IsUnlocked()
        {
            return tutorialManager.InitialTutorialCompleted;
        }

        private void OnLoadEvent()
        {
            UpdateUnlocked(false);
        }

        public override void OnPrestige()
        {
            // Prestige forces the object active, whatever the tutorial state and the other
            // checkers report.
            UpdateUnlocked(true);
        }

    }
}
