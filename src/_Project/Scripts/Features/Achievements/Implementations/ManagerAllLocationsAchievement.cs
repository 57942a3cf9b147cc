/*
 * Unlocks when the number of assigned managers equals twice the number of locations in the
 * location shop. OnLoad checks this immediately and either unlocks or subscribes to owned-manager
 * changes. The handler rechecks on every change and unsubscribes after unlocking. Both managers
 * come from serialized fields.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Manager;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class ManagerAllLocationsAchievement : AbstractAchievement
    {
        [SerializeField] private ShopManager shopManager;
        [SerializeField] private ManagersManager managersManager;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            var currentlyManaging = ManagerAllLocations();
            if (currentlyManaging)
            {
                Level++;
                AchievementUnlocked(-1);
            }
            else
            {
                // Subscribed only when the condition is not yet met, and never when the
                // achievement is already at max level.
                ManagersManager.OnOwnedManagersChanged += OnOwnedManagersChanged;
            }
        }

        private void OnDestroy()
        {
            ManagersManager.OnOwnedManagersChanged -= OnOwnedManagersChanged;
        }

        private void OnOwnedManagersChanged(Dictionary<string, ManagerModel> ownedManagers)
        {
            if (!ManagerAllLocations())
            {
                return;
            }

            Level++;
            AchievementUnlocked(-1);
            ManagersManager.OnOwnedManagersChanged -= OnOwnedManagersChanged;
        }

        private bool ManagerAllLocations()
        {
            // Location ids are the location shop's keys that are LocationId values; keys of any
            // other type are dropped by OfType.
            var locationIds = shopManager.GetShop(ShopId.LocationShop).ShopItems
                .Select(pair => pair.Key)
                .OfType<LocationId>()
                .ToList();

            var numberOfAssignedManagers = managersManager.GetNumberOfAssignedManagers();
            // The match must be exact: with 4 locations, 8 assigned managers unlock it, while 7 or
            // 9 do not.
            return numberOfAssignedManagers == locationIds.Count * 2;
        }
    }
}
