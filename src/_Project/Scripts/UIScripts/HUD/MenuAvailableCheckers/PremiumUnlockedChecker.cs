/*
 * Unlocks its GameObject once vacuum tokens have ever been earned or are currently held. It reacts
 * to each change of the vacuum token container found in Awake.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Statistics;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.MenuAvailableCheckers
{
    public class PremiumUnlockedChecker : UnlockedChecker
    {
        private GlobalStatisticsManager globalStatisticsManager;
        private ICurrencyContainer vacuumTokenCurrencyContainer;

        protected override void Awake()
        {
            base.Awake();
            globalStatisticsManager = FindObjectOfType<GlobalStatisticsManager>();
            vacuumTokenCurrencyContainer = FindObjectOfType<CurrencyManager>().GetCurrencyContainer(CurrencyId.VacuumTokens);
            vacuumTokenCurrencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
        }

        private void OnDestroy()
        {
            vacuumTokenCurrencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged;
        }

        private void OnCurrencyAmountChanged(double changedby, double amount)
        {
            // A positive change or a positive balance forces the object active past the other
            // checkers. Otherwise visibility falls back to IsUnlocked combined with the other
            // checkers.
            UpdateUnlocked(changedby > 0 || amount > 0);
        }

        public override bool IsUnlocked()
        {
            return globalStatisticsManager.VacuumTokens > 0 || vacuumTokenCurrencyContainer.CurrencyAmount > 0;
        }

        /// <summary>
        /// Nothing is reset on prestige, so visibility carries over.
        /// </summary>
        public override void OnPrestige()
        {
        }
    }
}
