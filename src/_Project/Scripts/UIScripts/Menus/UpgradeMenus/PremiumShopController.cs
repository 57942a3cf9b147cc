/*
 * Lists the premium shop's items as rows once Start runs: CanAddRow admits every item, and each
 * row gets the ShopItem as is, without a cast to UpgradeItem.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;

namespace _Project.Scripts.UIScripts.Menus.UpgradeMenus
{
    public class PremiumShopController : UpgradeMenu<UpgradeRow>
    {
        protected void Start()
        {
            SetUpgrades(ShopId.PremiumShop);
        }

        protected override bool CanAddRow(ShopItem shopItem)
        {
            return true;
        }

        protected override void RowAdded(UpgradeRow row, ShopItem shopItem)
        {
            row.SetUpgrade(shopItem);
        }
    }
}
