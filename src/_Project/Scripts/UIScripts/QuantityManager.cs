/*
 * Keeps track of which entry of a fixed list of buy quantities is selected in each menu, and turns
 * that choice into a concrete amount and price. ActiveMenuId picks the map entry that
 * CurrentQuantity reads and that Next, Previous and Set write, and unknown menus start at index 0.
 * Every change raises OnQuantityChanged. The two GetPriceInfo overloads read CurrentQuantity and
 * the PartialQuantities gameplay setting to size a purchase. One uses a flat per-unit price; the
 * other leaves pricing to a ShopItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using UnityEngine;

namespace _Project.Scripts.UIScripts
{
    public class QuantityManager : MonoBehaviour
    {
        /// <summary>
        /// Menu id to index into Quantities; an absent key means index 0, the x1 entry.
        /// </summary>
        private readonly Dictionary<string, int> perMenuQuantity = new();

        [SerializeField]
        private GameplaySettingsManager gameplaySettingsManager;

        public string ActiveMenuId { get; set; }

        public Quantity CurrentQuantity
        {
            get
            {
                var index = ActiveMenuId != null && perMenuQuantity.TryGetValue(ActiveMenuId, out var quantity)
                    ? quantity
                    : 0;
                return Quantities[index];
            }
        }

        /// <summary>
        /// Order matters: fixed counts come first, then rising percentages, with MAX last. Next and
        /// Previous step through this order, and IsMax singles out the final 100 percent entry.
        /// </summary>
        public List<Quantity> Quantities { get; } = new()
        {
            new Quantity
            {
                name = "x1",
                quantity = 1,
                isPercentage = false
            },
            new Quantity
            {
                name = "x10",
                quantity = 10,
                isPercentage = false
            },
            new Quantity
            {
                name = "x50",
                quantity = 50,
                isPercentage = false
            },
            new Quantity
            {
                name = "x100",
                quantity = 100,
                isPercentage = false
            },
            new Quantity
            {
                name = "1%",
                quantity = 1,
                isPercentage = true
            },
            new Quantity
            {
                name = "10%",
                quantity = 10,
                isPercentage = true
            },
            new Quantity
            {
                name = "25%",
                quantity = 25,
                isPercentage = true
            },
            new Quantity
            {
                name = "50%",
                quantity = 50,
                isPercentage = true
            },
            new Quantity
            {
                name = "MAX",
                quantity = 100,
                isPercentage = true
            }
        };

        /// <summary>
        /// Keeps MAX and every fixed count, and keeps the other percentage entries only when
        /// percentages is true; the non-short-circuit | binds tighter than ||, so MAX passes either
        /// way.
        /// </summary>
        public List<Quantity> MenuQuantities(bool percentages) =>
            Quantities.Where(quantity => quantity.IsMax || !quantity.isPercentage | percentages).ToList();

        /// <summary>
        /// Names must match exactly, so x10 gives 1; an unknown name throws instead of returning
        /// -1.
        /// </summary>
        public int IndexFromName(string name)
        {
            var quantityIndex = Quantities.FindIndex(x => x.name == name);
            if (quantityIndex == -1)
            {
                throw new ArgumentException($"No quantity with name {name} found.");
            }

            return quantityIndex;
        }

        public event QuantityChanged OnQuantityChanged;

        public Quantity NextQuantity(bool percentages)
        {
            // Unlike CurrentQuantity, this uses ActiveMenuId directly as a key, and Dictionary
            // throws on a null key, so it must be set first.
            var currentQuantityIndex =
                perMenuQuantity.TryGetValue(ActiveMenuId, out var quantity) ? quantity : 0;

            int NextIndex() => (currentQuantityIndex + 1) % Quantities.Count;

            currentQuantityIndex = NextIndex();

            if (percentages == false)
            {
                // With percentages off, partial percentages are skipped but MAX is kept: from x100
                // (index 3) the next stop is MAX (8), and from MAX it wraps to x1 (0). The loop
                // ends because MAX and the fixed counts never meet the skip condition.
                while (Quantities[currentQuantityIndex].isPercentage && !Quantities[currentQuantityIndex].IsMax)
                {
                    currentQuantityIndex = NextIndex();
                }
            }

            perMenuQuantity[ActiveMenuId] = currentQuantityIndex;

            OnQuantityChanged?.Invoke();
            return Quantities[currentQuantityIndex];
        }

        public Quantity PreviousQuantity(bool percentages)
        {
            var currentQuantityIndex =
                perMenuQuantity.TryGetValue(ActiveMenuId, out var quantity) ? quantity : 0;

            int PrevIndex() => (currentQuantityIndex - 1 + Quantities.Count) % Quantities.Count;

            currentQuantityIndex = PrevIndex();

            if (percentages == false)
            {
                // The same skip applies backwards: from x1 (0) it wraps to MAX (8), and from MAX
                // it walks past 50% to 1% down to x100 (3).
                while (Quantities[currentQuantityIndex].isPercentage && !Quantities[currentQuantityIndex].IsMax)
                {
                    currentQuantityIndex = PrevIndex();
                }
            }

            perMenuQuantity[ActiveMenuId] = currentQuantityIndex;

            OnQuantityChanged?.Invoke();
            return Quantities[currentQuantityIndex];
        }

        /// <summary>
        /// Stores the index as given, which should be a position in Quantities, such as one from
        /// IndexFromName.
        /// </summary>
        public Quantity SetQuantity(int index)
        {
            perMenuQuantity[ActiveMenuId] = index;
            OnQuantityChanged?.Invoke();
            return Quantities[index];
        }

        public PriceInfo GetPriceInfo(double pricePerUnit, double currencyOnHand)
        {
            // Affordability is judged against the balance rounded to a whole number, and canBuy
            // only asks whether a single unit fits.
            var canBuy = pricePerUnit <= Math.Round(currencyOnHand);
            // Example: 35.6 on hand rounds to 36, so at 10 per unit 3 units are affordable.
            var affordableUnits = Math.Floor(Math.Round(currencyOnHand) / pricePerUnit);

            // Percentage example: 250 on hand at 10 per unit affords 25, so 40% buys 10; a result
            // of 0 becomes 1 when at least one unit is affordable.
            var amount = CurrentQuantity.isPercentage
                ? Math.Max(Math.Round(affordableUnits * CurrentQuantity.quantity / 100d), canBuy ? 1 : 0)
                : gameplaySettingsManager.GetSettingState(SettingId.PartialQuantities) &&
                  CurrentQuantity.quantity > affordableUnits
                    ? Math.Max(affordableUnits, canBuy ? 1 : 0)
                    : CurrentQuantity.quantity;

            // With PartialQuantities on, a fixed count above the affordable count shrinks to it:
            // x50 with 3 affordable gives quantity 3 and price 30. With the setting off, the full
            // count is priced as chosen.
            return new PriceInfo
            {
                price = amount * pricePerUnit,
                quantity = amount,
                canBuy = canBuy,
            };
        }

        public PriceInfo GetPriceInfo(ShopItem shopItem, double currencyOnHand)
        {
            // The affordable count comes from the ShopItem rather than from a division, using the
            // balance rounded to a whole number.
            var amountPurchasable = shopItem.GetAmountPurchasable(Math.Round(currencyOnHand));

            // Only an UpgradeItem limits the amount; other items get int.MaxValue, which leaves
            // the other terms to decide each Min.
            var maxLevel = shopItem is UpgradeItem upgradeItem ? upgradeItem.GetMaxLevel : int.MaxValue;
            var remainingLevels = shopItem is UpgradeItem upgItem ? upgItem.RemainingLevels : int.MaxValue;

            // Example: an upgrade with 5 levels remaining, x10 selected and 3 affordable gives 3
            // with PartialQuantities on and 5 with it off. A percentage never goes below 1, even
            // when nothing is affordable, and halves round up, so 50% of 3 gives 2.
            var quantity = Math.Min(maxLevel,
                CurrentQuantity.isPercentage
                    ? Math.Max(Math.Round(amountPurchasable * CurrentQuantity.quantity / 100d, 0, MidpointRounding.AwayFromZero), 1d)
                    : Math.Min(remainingLevels, CurrentQuantity.quantity) > amountPurchasable &&
                      gameplaySettingsManager.GetSettingState(SettingId.PartialQuantities)
                        ? Math.Max(1, amountPurchasable)
                        : Math.Min(remainingLevels, CurrentQuantity.quantity));

            // The item prices the whole quantity, and canBuy compares that total, unlike the
            // per-unit overload.
            var price = shopItem.GetItemPrice(quantity);

            // As in the per-unit overload, the balance is rounded before comparing.
            var canBuy = price <= Math.Round(currencyOnHand);

            return new PriceInfo
            {
                price = price,
                quantity = quantity,
                canBuy = canBuy
            };
        }

        public struct Quantity
        {
            public string name;
            public int quantity;
            public bool isPercentage;

            /// <summary>
            /// Only the MAX entry matches; cycling and filtering rely on this to keep MAX available
            /// without percentages.
            /// </summary>
            public bool IsMax => quantity == 100 && isPercentage;
        }

        public delegate void QuantityChanged();

        public struct PriceInfo
        {
            public double price;
            public double quantity;
            public bool canBuy;

            public override string ToString()
            {
                return $"Price: {price}, Quantity: {quantity}, Can Buy: {canBuy}";
            }
        }
    }
}
