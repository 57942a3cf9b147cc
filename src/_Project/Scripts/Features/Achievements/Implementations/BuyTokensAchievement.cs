/*
 * After a load it listens for successful purchases unless it is already at max level. The first
 * purchase of any pack raises Level by one, reports the unlock and unsubscribes, so later
 * purchases are not counted.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Manager.IGP;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class BuyTokensAchievement : AbstractAchievement
    {
        public override void OnLoad()
        {
            if (IsMaxLevel) return;
            IGPShopManager.OnMtxPurchaseSuccess += OnMTXPurchaseSuccess;
        }

        private void OnDestroy()
        {
            IGPShopManager.OnMtxPurchaseSuccess -= OnMTXPurchaseSuccess;
        }

        private void OnMTXPurchaseSuccess(string orderId, IGPShopItemId packType)
        {
            Level++;
            AchievementUnlocked();
            IGPShopManager.OnMtxPurchaseSuccess -= OnMTXPurchaseSuccess;
        }
    }
}
