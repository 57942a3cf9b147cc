/*
 * A shop item that can always be bought: purchases raise Level, and Consume lowers Level by one
 * and then fires OnConsume.
 */
using System;
using System.Numerics;

namespace _Project.Scripts.Shops
{
    public class ConsumableItem : ShopItem
    {
        public Action OnConsume;
        
        public ConsumableItem(Enum shopItemId) : base(shopItemId, ItemType.Consumable)
        {
        }

        public override bool IsAvailable => true;

        public override bool CanAddLevel(int levels)
        {
            return true;
        }

        public override double GetAmountPurchasable(double currencyOnHand)
        {
            // Example: with 250 on hand, BasePrice 100 and DiscountMultiplier 0.8, each unit costs
            // 80, and 250 / 80 = 3.125 is floored to 3.
            return Math.Floor(currencyOnHand / (BasePrice * DiscountMultiplier));
        }

        public override double GetItemPrice(double levels = 1)
        {
            return BasePrice * DiscountMultiplier * levels;
        }

        public void Consume()
        {
            Level--;
            OnConsume?.Invoke();
        }
    }
}
