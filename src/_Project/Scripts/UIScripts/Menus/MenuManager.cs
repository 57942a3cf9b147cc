using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.Menus.UpgradeMenus;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus
{
    /// <summary>
    /// Opens menus from their MenuSO. Each menu's prefab is instantiated on first opening and
    /// kept; only one menu is shown at a time.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// Valid menu ids: the MenuId names, then the ShopId names, since a shop's menu carries
        /// its shop id.
        /// </summary>
        public static readonly List<string> MenuNames = Enum.GetNames(typeof(MenuId))
            .Concat(Enum.GetNames(typeof(ShopId)).Where(name => name != nameof(ShopId.Undefined)))
            .ToList();

        [SerializeField] private Transform menuParent;
        [SerializeField] private MenuSO dustMenu;
        [SerializeField] private DustManager dustManager;
        [SerializeField] private QuantityManager quantityManager;

        /// <summary>
        /// MenuSO compares by Id, so every asset with the same Id shares one instance.
        /// </summary>
        private readonly Dictionary<MenuSO, GameObject> menus = new();

        private DustTypeId currentDustTypeId = DustTypeId.CommonDust;

        /// <summary>
        /// Raised after the menu is shown and set up.
        /// </summary>
        public event Action<MenuSO> OnMenuOpened;

        /// <summary>
        /// For buttons wired in the inspector, which can only call methods that return nothing.
        /// It toggles: a menu already showing is closed.
        /// </summary>
        public void OpenMenuVoid(MenuSO menuSO)
        {
            OpenMenu(menuSO, false);
        }

        /// <summary>
        /// With forceOpen false, a menu that is already showing is closed instead and null is
        /// returned.
        /// </summary>
        public GameObject OpenMenu(MenuSO menuSO, bool forceOpen)
        {
            return OpenMenu(menuSO, forceOpen, null);
        }

        /// <summary>
        /// Opens the dust menu on the dust type shown last, CommonDust at first.
        /// </summary>
        public void OpenDustMenu()
        {
            OpenDustMenu(currentDustTypeId);
        }

        public void OpenDustMenu(DustTypeId dustTypeId)
        {
            if (!DustManager.AllDustTypesOrderedInGame.Contains(dustTypeId)) return;
            currentDustTypeId = dustTypeId;
            OpenMenu(dustMenu, true,
                menu => menu.GetComponent<DustUpgradeMenu>().SetMenu(dustManager.GetDustSOById(dustTypeId)));
        }

        /// <summary>
        /// Only menus opened before are found; a destroyed instance counts as not found.
        /// </summary>
        public bool TryGetCachedMenu(MenuSO menuSO, out GameObject menu)
        {
            return menus.TryGetValue(menuSO, out menu) && menu != null;
        }

        public bool HasMenuOpen()
        {
            return menus.Values.Any(menu => menu != null && menu.activeSelf);
        }

        /// <summary>
        /// The set-up runs before OnMenuOpened, so listeners see the menu as it will be shown.
        /// </summary>
        private GameObject OpenMenu(MenuSO menuSO, bool forceOpen, Action<GameObject> setUp)
        {
            var isCached = TryGetCachedMenu(menuSO, out var menu);

            if (!forceOpen && isCached && menu.activeSelf)
            {
                menu.SetActive(false);
                return null;
            }

            foreach (var (otherMenuSO, otherMenu) in menus)
            {
                if (!otherMenuSO.Equals(menuSO) && otherMenu != null)
                {
                    otherMenu.SetActive(false);
                }
            }

            // A menu marked not to be cached is built anew on every opening.
            if (isCached && !menuSO.ShouldCache)
            {
                Destroy(menu);
                isCached = false;
            }

            if (!isCached)
            {
                menu = Instantiate(menuSO.Prefab, menuParent);
                menus[menuSO] = menu;
            }

            menu.SetActive(true);
            setUp?.Invoke(menu);

            // The quantity chosen in a menu is kept per menu id.
            quantityManager.ActiveMenuId = menuSO.Id;
            OnMenuOpened?.Invoke(menuSO);

            return menu;
        }
    }
}
