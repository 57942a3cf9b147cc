/*
 * A plain C# holder for one CurrencyId's amount; it raises OnCurrencyAmountChanged on every write
 * and saves the amount under a section named after the id.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using Newtonsoft.Json.Linq;

namespace _Project.Scripts.Shops.Currencies
{
    public class CurrencyContainer: ISaveable, ICurrencyContainer
    {
        private readonly CurrencyId id;
        private double amount;

        public event CurrencyAmountChanged OnCurrencyAmountChanged;
        public double CurrencyAmount
        {
            get => amount;
            set
            {
                var difference = value - amount;
                amount = value;
                // Fires on every set, even when the difference is 0. Example: setting 10 to 4
                // raises (-6, 4).
                OnCurrencyAmountChanged?.Invoke(difference, amount);
            }
        }

        public CurrencyContainer(CurrencyId id)
        {
            this.id = id;
        }
        
        public string GetSaveSectionId()
        {
            return id.ToString();
        }

        public JToken CaptureState()
        {
            var currencyModel = new CurrencyModel
            {
                Amount = CurrencyAmount
            };
            return JObject.FromObject(currencyModel);
        }

        public void RestoreState(JToken state)
        {
            var currencyModel = state.ToObject<CurrencyModel>();
            // Goes through the setter, so restoring also raises the change event.
            CurrencyAmount = currencyModel.Amount;
        }
        
        public struct CurrencyModel
        {
            public double Amount;
        }
    }
}
