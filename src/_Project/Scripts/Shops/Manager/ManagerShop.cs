/*
 * Empty shop that shows only once the prestige Managers upgrade is at max level.
 */
using _Project.Scripts.Persistence.Id;

namespace _Project.Scripts.Shops.Manager
{
    internal class ManagerShop : Shop
    {
        public ManagerShop(ShopManager shopManager) : base(Id.ShopId.ManagerShop)
        {
            Unlocked = () => shopManager.GetUpgradeItem(PrestigeShopItemId.Managers).IsMaxLevel;
        }
    }
}
