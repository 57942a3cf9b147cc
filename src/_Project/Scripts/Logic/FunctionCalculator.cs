/*
 * Computes upgrade costs and affordable level counts for two price curves, exponential and linear,
 * reached through two lookup tables keyed by curve type. The exponential cost is a geometric
 * series over levels, and its amount function inverts that series. The linear cost is flat per
 * level. Both scale by the item's DiscountMultiplier.
 */
using System;
using System.Collections.Generic;
using _Project.Scripts.Shops;

namespace _Project.Scripts.Logic
{
    public static class FunctionCalculator
    {
        public enum PriceType
        {
            Exponential,
            Linear,
            Logarithmic
        }

        /// <summary>
        /// The double argument is the number of levels to buy here, and the currency on hand in
        /// AmountCalculators.
        /// </summary>
        public static readonly Dictionary<PriceType, Func<UpgradeItem, double, double>> PriceCalculators = new()
        {
            { PriceType.Exponential, ExponentialPriceCalculator },
            { PriceType.Linear, LinearPriceCalculator }
        };

        public static readonly Dictionary<PriceType, Func<UpgradeItem, double, double>> AmountCalculators = new()
        {
            { PriceType.Exponential, ExponentialAmountCalculator },
            { PriceType.Linear, LinearAmountCalculator }
        };

        private static double ExponentialPriceCalculator(UpgradeItem upgradeItem, double levels = 1)
        {
            double PriceForLevels(double levelsToBuy)
            {
                // Total cost of the first n levels as a geometric series. Example: base 10,
                // discount 1, growth 2, n 3 gives 10*(8-1)/1 = 70, which is 10+20+40.
                return upgradeItem.BasePrice * upgradeItem.DiscountMultiplier *
                       (Math.Pow(upgradeItem.PriceGrowthFactor, levelsToBuy) - 1) /
                       (upgradeItem.PriceGrowthFactor - 1);
            }

            var priceForCurrentLevel = PriceForLevels(upgradeItem.Level);
            // The cost of the next levels is the difference of the two cumulative totals, rounded
            // up. Example: at level 1 buying 2 levels gives S(3)-S(1) = 70-10 = 60.
            return Math.Ceiling(PriceForLevels(upgradeItem.Level + levels) - priceForCurrentLevel);
        }

        /// <param name="currencyOnHand">How much money you have in total to spend.</param>
        private static double ExponentialAmountCalculator(UpgradeItem upgradeItem, double currencyOnHand)
        {
            if (upgradeItem.IsMaxLevel)
            {
                return 0;
            }

            // A single-purchase item reports 1 whatever the currency on hand.
            if (upgradeItem.IsSinglePurchase)
            {
                return 1;
            }

            var firstItemPrice = upgradeItem.GetItemPrice();
            // Solves the series for n, taking GetItemPrice as the first term p. Example: p 10,
            // growth 2, money 70 gives log(80/10)/log 2 = 3. The result is capped by
            // RemainingLevels and floored.
            return Math.Floor(Math.Min(upgradeItem.RemainingLevels,
                Math.Log((currencyOnHand * (upgradeItem.PriceGrowthFactor - 1) + firstItemPrice) / firstItemPrice) /
                Math.Log(upgradeItem.PriceGrowthFactor)));
        }

        private static double LinearPriceCalculator(UpgradeItem upgradeItem, double levels = 1)
        {
            // The price does not depend on the current level, so n levels cost n times the
            // discounted base.
            return upgradeItem.BasePrice * upgradeItem.DiscountMultiplier * levels;
        }

        private static double LinearAmountCalculator(UpgradeItem upgradeItem, double currencyOnHand)
        {
            // Whole levels only, capped by the remaining levels (0 once maxed), as in the
            // exponential variant. Example: price 10, money 25 and 1 level left gives 1.
            return Math.Floor(Math.Min(upgradeItem.RemainingLevels, currencyOnHand / (upgradeItem.BasePrice * upgradeItem.DiscountMultiplier)));
        }
    }
}
