/*
 * Fills the chest upgrade menu from the chest shop's items, and each row receives its item cast to
 * UpgradeItem.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.UIScripts.Menus.UpgradeMenus;

namespace _Project.Scripts.Features.Chests.UI
{
    public class ChestUpgradeMenu : UpgradeMenu<UpgradeRow>
    {
        private void Start()
        {
            SetUpgrades(ShopId.ChestShop);
        }

        protected override void RowAdded(UpgradeRow row, ShopItem shopItem)
        {
            // The as cast yields null for an item that is not an UpgradeItem.
            row.SetUpgrade(shopItem as UpgradeItem);
        }
    }
}
