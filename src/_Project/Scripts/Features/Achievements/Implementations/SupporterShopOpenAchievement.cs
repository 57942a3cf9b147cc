/*
 * Unlocks when menuManager reports opening the menu whose Id equals the name of ShopId.IGPShop.
 * Unless already at max level, it subscribes on load, then unsubscribes after the unlock or on
 * destroy.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.Menus;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class SupporterShopOpenAchievement : AbstractAchievement
    {
        [SerializeField] private MenuManager menuManager;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            menuManager.OnMenuOpened += OnMenuOpened;
        }

        private void OnDestroy()
        {
            menuManager.OnMenuOpened -= OnMenuOpened;
        }

        private void OnMenuOpened(MenuSO menuSO)
        {
            // The menu's string Id is compared with the enum member's name produced by ToString.
            if (!menuSO.Id.Equals(ShopId.IGPShop.ToString()))
            {
                return;
            }

            Level++;
            AchievementUnlocked();
            menuManager.OnMenuOpened -= OnMenuOpened;
        }
    }
}
