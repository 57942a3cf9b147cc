/*
 * Fills the location upgrade menu from the LocationShop items when the object starts, and hands
 * each added row its item cast as an UpgradeItem.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.UIScripts.Menus.UpgradeMenus;

namespace _Project.Scripts.UIScripts.Menus.LocationsMenu
{
    public class LocationsMenuController : UpgradeMenu<LocationsRowController>
    {
        protected void Start()
        {
            SetUpgrades(ShopId.LocationShop);
        }

        protected override void RowAdded(LocationsRowController row, ShopItem shopItem)
        {
            row.SetLocation(shopItem as UpgradeItem);
        }
    }
}
