/*
 * Shows the AVA shop's upgrades as rows once Start runs, handing each row its item cast to
 * UpgradeItem.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;

namespace _Project.Scripts.UIScripts.Menus.UpgradeMenus
{
    internal class AVAUpgradeMenu : UpgradeMenu<UpgradeRow>
    {
        protected void Start()
        {
            SetUpgrades(ShopId.AVAShop);
        }

        protected override void RowAdded(UpgradeRow row, ShopItem shopItem)
        {
            row.SetUpgrade(shopItem as UpgradeItem);
        }
    }
}
