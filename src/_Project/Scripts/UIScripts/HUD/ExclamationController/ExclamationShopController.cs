/*
 * Recomputes the exclamation mark through UpdateExclamation whenever a shop item's level changes.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops;
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD.ExclamationController
{
    public partial class ExclamationShopController : ExclamationController
    {
        private void OnLevelChanged(ShopItem shopItem, int level)
        {
            UpdateExclamation();
        }
    }

}
