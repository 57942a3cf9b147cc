using System.Linq;

namespace _Project.Scripts.UIScripts.Menus.UpgradeMenus
{
    public abstract partial class UpgradeMenu<TRow>
    {
        /// <summary>
        /// Rebuilds the rows when the items CanAddRow accepts are no longer the ones shown, e.g.
        /// after a purchase reveals or hides an item. Before the first SetUpgrades there is no
        /// shop to compare with, so nothing happens.
        /// </summary>
        private void CheckShouldUpdateUpgrades()
        {
            if (currentShopId == null) return;

            var itemIds = shopManager.GetShop(currentShopId).ShopItems.Values
                .Where(CanAddRow)
                .Select(item => item.ShopItemId);

            if (itemIds.SequenceEqual(currentItemIds)) return;

            SetUpgrades(currentShopId);
        }
    }
}
