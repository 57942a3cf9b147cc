/*
 * Reveals its GameObject once the player reaches the early tutorial milestone chosen by step. On
 * each save load it shows the object at once if any prestige has happened or IsUnlocked already
 * holds from statistics. Otherwise it hides the object and subscribes to the one event that can
 * reach that step's milestone. That handler shows the object and unsubscribes itself, so each step
 * is watched only until it first succeeds.
 */
using System;
using System.Linq;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Statistics;
using UnityEngine;
using static _Project.Scripts.Utils.HelperExtensions;

namespace _Project.Scripts.UIScripts.HUD.MenuAvailableCheckers
{
    public class InitialTutorialStepUnlockedChecker : UnlockedChecker
    {
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        [SerializeField] private ShopManager shopManager;
        [SerializeField] private CurrencyManager currencyManager;
        [SerializeField] private Step step;
        
        public  enum Step
        {
            BuyUpgrade,
            SellDust,
            BuyVacuum
        }
        
        protected override void Awake()
        {
            base.Awake();
            SaveManager.OnLoadEvent += OnLoadEvent;
        }

        /// <summary>
        /// All three handlers are removed whatever the step, because which one OnLoadEvent added
        /// depends on step.
        /// </summary>
        private void OnDestroy()
        {
            currencyManager.GetCurrencyContainer(DustTypeId.CommonDust).OnCurrencyAmountChanged -= OnCommonDustAmountChanged;
            currencyManager.GetCurrencyContainer(CurrencyId.Money).OnCurrencyAmountChanged -= OnMoneyAmountChanged;
            ShopItem.OnItemPurchased -= OnItemPurchased;
            SaveManager.OnLoadEvent -= OnLoadEvent;
        }

        private void OnLoadEvent()
        {
            if (globalStatisticsManager.Prestiges > 0 || IsUnlocked())
            {
                gameObject.SetActive(true);
                return;
            }
            gameObject.SetActive(false);
            // Only the handler matching step is added; for example, SellDust listens for purchases
            // and never for currency changes.
            switch (step)
            {
                case Step.BuyUpgrade:
                    currencyManager.GetCurrencyContainer(DustTypeId.CommonDust).OnCurrencyAmountChanged += OnCommonDustAmountChanged;
                    break;
                case Step.SellDust:
                    ShopItem.OnItemPurchased += OnItemPurchased;
                    break;
                case Step.BuyVacuum:
                    currencyManager.GetCurrencyContainer(CurrencyId.Money).OnCurrencyAmountChanged += OnMoneyAmountChanged;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnMoneyAmountChanged(double changedby, double amount)
        {
            // Any change in money, in either direction, completes BuyVacuum.
            gameObject.SetActive(true);
            currencyManager.GetCurrencyContainer(CurrencyId.Money).OnCurrencyAmountChanged -= OnMoneyAmountChanged;
        }

        private void OnItemPurchased(System.Enum id, ShopItem item, int levels)
        {
            if (item is not UpgradeItem upgradeItem || !upgradeItem.ShopItemId.IsType<DustShopItemId>())
            {
                return;
            }

            // The trigger is any DustShopItemId upgrade, but the count covers every item in the
            // CommonDust shop. For example, levels 2 and 1 sum to 3 and reveal the object, while 2
            // and 0 keep it waiting.
            var overallLevel = shopManager.GetShop(DustTypeId.CommonDust).ShopItems.Values
                .Sum(shopItem => shopItem.Level);
            if (overallLevel < 3)
            {
                return;
            }

            gameObject.SetActive(true);
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnCommonDustAmountChanged(double changedby, double amount)
        {
            // This checks the current amount, not the change: holding 1.5 keeps waiting, and
            // reaching 2.0 reveals the object.
            if (amount < 2.0)
            {
                return;
            }

            currencyManager.GetCurrencyContainer(DustTypeId.CommonDust)
                .OnCurrencyAmountChanged -= OnCommonDustAmountChanged;
            gameObject.SetActive(true);
        }


        public override bool IsUnlocked()
        {
            // Any prestige at all unlocks every step.
            if (globalStatisticsManager.Prestiges > 0)
            {
                return true;
            }
            // Each step is judged from lasting statistics rather than current balances, so a load
            // after the milestone shows the object without waiting for events. An unknown step
            // counts as locked.
            return step switch
            {
                Step.BuyUpgrade => globalStatisticsManager.DustStatistics[DustTypeId.CommonDust].DustLumpsCollected >=
                                   2.0,
                Step.SellDust => shopManager.GetShop(DustTypeId.CommonDust).ShopItems.Values
                    .Sum(shopItem => shopItem.Level) >= 3,
                Step.BuyVacuum => globalStatisticsManager.MoneyEarned > 0.0,
                _ => false
            };
        }
        
        public override void OnPrestige()
        {
            gameObject.SetActive(true);
        }

    }
}
