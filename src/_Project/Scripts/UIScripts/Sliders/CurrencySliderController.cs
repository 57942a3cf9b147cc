/*
 * Shows the amount of one currency as slider text, updating it through the currency container's
 * change event. Start finds the CurrencyManager, subscribes and writes the current amount.
 * OnDisable unsubscribes, and later enables resubscribe and refresh, so the text catches up on
 * changes made while disabled.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.Numbers;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Sliders
{
    public class CurrencySliderController : SliderController
    {
        public CurrencyId currencyId;
        private CurrencyManager currencyManager;
        /// <summary>
        /// Looked up by currencyId on each access, so changing the field redirects later reads but
        /// not an existing subscription.
        /// </summary>
        public ICurrencyContainer CurrencyContainer => currencyManager.GetCurrencyContainer(currencyId);

        protected override void Start()
        {
            base.Start();
            currencyManager = FindObjectOfType<CurrencyManager>();

            CurrencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
            OnCurrencyAmountChanged(CurrencyContainer.CurrencyAmount, CurrencyContainer.CurrencyAmount);
        }

        private void OnEnable()
        {
            // The first enable comes before Start has found the manager; Start subscribes then.
            if (currencyManager == null) return;
            CurrencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
            RefreshText();
        }

        private void OnDisable()
        {
            CurrencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged;
        }

        /// <summary>
        /// Shows the new total; changedBy is not used.
        /// </summary>
        private void OnCurrencyAmountChanged(double changedBy, double amount)
        {
            sliderText.text = NumberNotationManager.Instance.FormatNumber(amount, "N0");
        }

        protected override void RefreshText()
        {
            sliderText.text = NumberNotationManager.Instance.FormatNumber(CurrencyContainer.CurrencyAmount, "N0");
        }
    }
}
