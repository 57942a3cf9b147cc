/*
 * Base class for HUD elements whose visibility depends on unlock conditions. Subclasses report
 * IsUnlocked, and UpdateUnlocked shows the GameObject only when every checker on it agrees, unless
 * the caller passes an override.
 */
using System.Linq;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.Menus;
using JetBrains.Annotations;
using UnityEngine;
using static _Project.Scripts.Utils.HelperExtensions;

namespace _Project.Scripts.UIScripts.HUD.MenuAvailableCheckers
{
    public abstract class UnlockedChecker : MonoBehaviour, IPrestigeable{
        [SerializeField, Dropdown("_menuNamesCopy")]protected string navigatesTo;
        private UnlockedChecker[] otherUnlockedCheckers;
        public abstract bool IsUnlocked();
        public abstract void OnPrestige();
        //copy menu names
        [UsedImplicitly]private static System.Collections.Generic.List<string> _menuNamesCopy = MenuManager.MenuNames;

        protected virtual void Awake()
        {
            // GetComponents also returns this checker itself, so UpdateUnlocked checks every
            // checker on the object. For example, with A unlocked and B locked, the object stays
            // inactive unless the override is passed.
            otherUnlockedCheckers = GetComponents<UnlockedChecker>();
        }
        
        public string GetMenuID()
        {
            return navigatesTo;
        }

        protected void UpdateUnlocked(bool overrideUnlocked = false)
        {
            var allOthersAvailable = otherUnlockedCheckers.All(checker => checker.IsUnlocked());
            gameObject.SetActive((IsUnlocked() && allOthersAvailable) || overrideUnlocked);
        }
    }
}
