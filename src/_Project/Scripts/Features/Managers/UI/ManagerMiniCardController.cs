/*
 * Shows a compact card for one manager slot at a location: an icon, six star images, and a locked
 * overlay that blocks clicks and hover. SetLocation looks up the manager for this card's slot.
 * OnClick opens the manager menu scrolled to that location. When the hover panel is created, it is
 * filled with the same manager.
 */
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.Menus;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Managers.UI
{
    public class ManagerMiniCardController : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Sprite goldStar, whiteStar, faceSilhouette;
        [SerializeField]
        private HoverPanelInstantiator hoverPanelInstantiator;

        [SerializeField]
        private List<Image> stars;

        /// <summary>
        /// The slot at the location that this card represents. Only 1 and 2 can be locked; any
        /// other value never shows the overlay.
        /// </summary>
        [SerializeField]
        private int slot;
        [SerializeField]
        private GameObject lockedOverlay;

        private ManagerModel managerModel;
        private MenuManager menuManager;
        private LocationId locationId;

        private ManagersManager managersManager;
        private ShopManager shopManager;

        private void Awake()
        {
            hoverPanelInstantiator.OnHoverPanelInstantiated += OnHoverPanelInstantiated;
            menuManager = FindObjectOfType<MenuManager>();
            shopManager = FindObjectOfType<ShopManager>();
            managersManager = FindObjectOfType<ManagersManager>();
        }

        private void OnEnable()
        {
            switch (slot)
            {
                case 1:
                    // Slot 1 unlocks once the Managers prestige upgrade is at max level. Slot 2
                    // also needs ExtraManagerSlot at max level.
                    lockedOverlay.SetActive(!shopManager.GetUpgradeItem(PrestigeShopItemId.Managers).IsMaxLevel);
                    break;
                case 2:
                    lockedOverlay.SetActive(!shopManager.GetUpgradeItem(PrestigeShopItemId.Managers).IsMaxLevel ||
                                            !shopManager.GetUpgradeItem(PremiumShopItemId.ExtraManagerSlot)
                                                .IsMaxLevel);
                    break;
                default:
                    lockedOverlay.SetActive(false);
                    break;
            }
         
        }

        private void OnDestroy()
        {
            hoverPanelInstantiator.OnHoverPanelInstantiated -= OnHoverPanelInstantiated;
        }

        public void SetLocation(LocationId locationId)
        {
            this.locationId = locationId;
            // Null when no manager is assigned to this slot.
            managerModel = managersManager.GetManagerAtLocation(locationId, slot);
            SetManager(managerModel);
        }

        private void SetManager(ManagerModel? managerModel)
        {
            this.managerModel = managerModel;
            // An empty slot shows the face silhouette instead of a manager icon.
            icon.sprite = managerModel == null ? faceSilhouette : managerModel.Manager.Icon;

            // The loop always runs six times, so stars must hold at least six images.
            for (var i = 0; i < 6; i++)
            {
                var star = stars[i];
                // For example, 3 stars gives three gold images and three white ones. With no
                // manager, i < null is false, so all six stay white.
                star.sprite = i < managerModel?.Manager.Stars ? goldStar : whiteStar;
            }
        }

        public void OnClick(MenuSO managerMenu)
        {
            // A locked card ignores clicks.
            if (lockedOverlay.activeSelf) return;
            var menu = menuManager.OpenMenu(managerMenu, true);
            if (menu == null) return;
            var controller = menu.GetComponent<ManagerMenuController>();
            // Opens the manager menu on this card's location. ScrollToLocation ignores the
            // location if it is locked.
            controller.ScrollToLocation(locationId);
        }

        private void OnHoverPanelInstantiated(GameObject hoverPanel)
        {
            var managerCard = hoverPanel.GetComponentInChildren<ManagerCard>();
            if (lockedOverlay.activeSelf)
            {
                // A locked card hides the hover panel entirely instead of filling it.
                hoverPanel.SetActive(false);
                return;
            }

            if (managerCard != null)
            {
                managerCard.SetManager(managerModel);
            }
        }
    }
}
