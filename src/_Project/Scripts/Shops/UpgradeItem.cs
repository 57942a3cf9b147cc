using System;
using System.Globalization;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Utils;

namespace _Project.Scripts.Shops
{
    /// <summary>
    /// An upgrade is a shop item with a level; MaxLevel -1 means no cap, and prices come from the
    /// calculator chosen by PriceType.
    /// </summary>
    public class UpgradeItem : ShopItem
    {
        /// <summary>
        /// Can be used to adjust the base price of the item for the next level.
        /// Effectively, LevelPrice = BasePrice × PriceGrowthFactor ^ CurrentLevel.
        /// Please note that CurrentLevel refers to the level of the item the player currently has.
        /// The level the player would reach with the purchase of the item is = CurrentLevel + 1.
        /// </summary>
        public double PriceGrowthFactor;

        /// <summary>
        /// Determines the calculation function of the price.
        /// - FixedIncrease: The price increases by a fixed amount for each level. Price = BasePrice × Level
        /// - Exponential: The price increases exponentially. Price = BasePrice × PriceGrowthFactor ^ Level
        /// - QuadraticLevelPrice: The price increases quadratically. Price = BasePrice × Level ^ 2
        /// Uses BasePrice and PriceGrowthFactor if needed.
        /// </summary>
        public FunctionCalculator.PriceType PriceType;

        /// <summary>
        /// Determines the maximum level the item can reach. Per default, the item can be upgraded infinitely.
        /// Set to 1 to only allow single purchase of the item.
        /// </summary>
        public int MaxLevel = -1;

        public bool LogPriceTreeAtStart;

        public UpgradeItem(Enum shopItemId) : base(shopItemId, ItemType.Upgrade) { }

        /// <summary>
        /// Only offered while the cap is not reached; an uncapped item always stays available.
        /// </summary>
        public override bool IsAvailable => !IsMaxLevel;

        /// <summary>
        /// Returns whether the item is a single purchase item (MaxLevel = 1).
        /// </summary>
        public bool IsSinglePurchase => MaxLevel == 1;

        /// <summary>
        /// Returns whether the item has reached its maximum level.
        /// </summary>
        public bool IsMaxLevel => (HasMaxLevel && Level >= MaxLevel) || (IsSinglePurchase && Level == 1);

        /// <summary>
        /// The amount of levels the item can still be upgraded.
        /// </summary>
        public int RemainingLevels => GetMaxLevel - Level;

        /// <summary>
        /// -1 is the only "no cap" marker; any other value, including 0, counts as a cap.
        /// </summary>
        public bool HasMaxLevel => MaxLevel != -1;

        /// <summary>
        /// Uncapped items report int.MaxValue, so RemainingLevels stays large and positive instead
        /// of going negative against -1.
        /// </summary>
        public int GetMaxLevel => MaxLevel != -1 ? MaxLevel : int.MaxValue;

        /// <summary>
        /// Calculates the price of the item for the given amount of levels. The price also includes the levels of the item
        /// the player currently has. Initially, it's base price.
        /// </summary>
        /// <param name="levels"> The amount of levels to get the accumulated price for.</param>
        /// <returns> The player currency accumulated price for upgrading the given amount of levels.</returns>
        public override double GetItemPrice(double levels = 1) =>
            FunctionCalculator.PriceCalculators[PriceType].Invoke(this, levels);

        /// <summary>
        /// Uses the same PriceType lookup as GetItemPrice, so both must have an entry for every
        /// PriceType or the dictionary lookup throws.
        /// </summary>
        public override double GetAmountPurchasable(double currencyOnHand) =>
            FunctionCalculator.AmountCalculators[PriceType].Invoke(this, currencyOnHand);

        /// <summary>
        /// Rejects a multi-level add that would pass the cap, e.g. Level 8 of MaxLevel 10 leaves 2,
        /// so adding 3 is refused.
        /// </summary>
        public override bool CanAddLevel(int levels) => !IsMaxLevel && levels <= RemainingLevels;

        /// <summary>
        /// Debug aid listing the cost of each single level up to the cap; it does nothing useful
        /// for uncapped items.
        /// </summary>
        public void LogPriceTree()
        {
            if (!HasMaxLevel)
            {
                Log.Debug($"Price tree for {ShopItemId} has no max level.");
                return;
            }
            
            // GetItemPrice(i) is cumulative, so each level's own cost is the difference from the
            // running total.
            double sum = 0;
            double accumulatedPrice = 0;
            string concat = "";
            for (int i = 1; i <= MaxLevel; i++)
            {
                var price = GetItemPrice(i);
                // With the Size item's numbers (base 20, factor 2.5), one level at Level 0 costs
                // 20, and two levels cost 20 + 50, giving 50 for the second.
                var purePrice = price - accumulatedPrice;
                accumulatedPrice += purePrice;
                sum += purePrice;
                concat += $"{purePrice.ToString("N0", CultureInfo.CurrentCulture)}, ";
            }
            Log.Debug($"Price tree for {ShopItemId} with max level {MaxLevel}: {concat}");
            Log.Debug($"Total price: {sum}");
        }
    }
}
