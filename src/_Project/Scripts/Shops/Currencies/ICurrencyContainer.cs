/*
 * Contract for a double currency balance whose event passes the change first and then the new
 * amount.
 */
namespace _Project.Scripts.Shops.Currencies
{
    public delegate void CurrencyAmountChanged(double changedBy, double amount);
    
    public interface ICurrencyContainer
    {
        double CurrencyAmount { get; set; }
        event CurrencyAmountChanged OnCurrencyAmountChanged;
    }
}
