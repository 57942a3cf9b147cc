/*
 * Describes one menu as an asset: its id, title, description, hotkey with modifier flags, icon,
 * prefab and caching flag. The inspector can edit all of these, but code can only read them. Two
 * instances are equal when they share an Id.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using static _Project.Scripts.UIScripts.Menus.MenuManager;

namespace _Project.Scripts.ScriptableObjects.Resources.Menus
{
    [CreateAssetMenu(fileName = "Menu", menuName = "ScriptableObjects/Menu")]
    public class MenuSO : ScriptableObject
    {
        /// <summary>
        /// Refers to the same list object as MenuManager.MenuNames; the Dropdown attribute below
        /// finds it by name, and UsedImplicitly marks that as a use.
        /// </summary>
        [UsedImplicitly]
        private static List<string> _menuNamesCopy = MenuNames;

        [field: Dropdown(nameof(_menuNamesCopy))]
        [field: SerializeField]
        public string Id { get; private set; }
        [field: SerializeField]
        public string Title { get; private set; }
        [field: SerializeField]
        public string Description { get; private set; }
        [field: SerializeField]
        public bool ExcludeHotkey { get; private set; }
        [field: SerializeField]
        public KeyCode Hotkey { get; private set; }
        [field: SerializeField]
        public bool Ctrl { get; private set; }
        [field: SerializeField]
        public bool Shift { get; private set; }
        [field: SerializeField]
        public Sprite Icon { get; private set; }
        [field: SerializeField]
        public GameObject Prefab { get; private set; }

        [field: SerializeField]
        public bool ShouldCache { get; private set; } = true;
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (GetType() != obj.GetType()) return false;
            return Id == ((MenuSO)obj).Id;
        }

        /// <summary>
        /// Agrees with Equals, which compares only Id, so a null Id throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
