/*
 * Unlocks on the first purchase whose id is a VacuumId other than MegaAVA. It stays subscribed
 * until destroyed, and the handler ignores events once the achievement is at max level.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class UnlockFirstVacuumAchievement : AbstractAchievement
    {
        public override void OnLoad()
        {
            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        private void OnDestroy()
        {
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            if (IsMaxLevel)
            {
                return;
            }
            
            // The type pattern rejects non-vacuum ids and binds the id for the MegaAVA comparison
            // below.
            if (id is not VacuumId vacuumId)
            {
                return;
            }
            
            if (vacuumId == VacuumId.MegaAVA)
            {
                return;
            }
            
            Level++;
            AchievementUnlocked();
        }
    }
}
