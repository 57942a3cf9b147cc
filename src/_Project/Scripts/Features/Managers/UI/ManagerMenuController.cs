/*
 * Drives the manager menu. It lists owned managers as cards laid out in rows, shows the two slot
 * cards for the location being browsed, and handles hiring, assigning, unassigning, buying slots
 * and opening the merge menu. The state lives in ManagersManager; this controller reads it and,
 * after each change, refreshes only the labels and cards that are affected. Dependencies are
 * looked up in Awake, and OnEnable rebuilds the whole view each time the menu is shown. Clicking a
 * listed card assigns it, or unassigns it if it is already placed. Clicking a slot card unassigns
 * it. A successful hire raises OnHireManagerEvent and then saves.
 */
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Locations;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.Utils;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Managers.UI
{
    public class ManagerMenuController : MonoBehaviour
    {
        /// <summary>
        /// Prices are in vacuum tokens. The same constants feed both the price labels and the
        /// amount charged in OnHire, so changing one value updates both.
        /// </summary>
        private const int SchoolManagerPrice = 25;
        private const int UniversityManagerPrice = 125;
        private const int AcademyManagerPrice = 250;
        [SerializeField]
        private GameObject cardContainer;
        [SerializeField]
        private ManagerCard currentManagerAtLocationCardSlot1;
        [SerializeField]
        private ManagerCard currentManagerAtLocationCardSlot2;
        [SerializeField]
        private GameObject slot2LockedOverlay;
        [SerializeField]
        private ManagerCard cardPrefab;
        [SerializeField]
        private GameObject cardRowPrefab;
        /// <summary>
        /// A new row is started once the current row already has this many children. With 2, five
        /// managers give rows of 2, 2 and 1.
        /// </summary>
        [SerializeField]
        private int cardsPerRow = 2;
        [SerializeField]
        private TextMeshProUGUI locationName;
        [SerializeField]
        private Image locationIcon;
        [SerializeField]
        private TextMeshProUGUI slotsCountText, slotCostText;
        [SerializeField]
        private TextMeshProUGUI schoolManagerPriceText, universityManagerPriceText, academyManagerPriceText;

        /// <summary>
        /// The location whose slots are shown. It starts at Home and changes only through the
        /// scroll buttons or ScrollToLocation.
        /// </summary>
        private LocationId currentLocationId = LocationId.Home;

        private ManagersManager managersManager;
        private LocationManager locationManager;
        private MenuManager menuManager;
        private SaveManager saveManager;
        private ShopManager shopManager;
        private ICurrencyContainer vacuumTokenCurrencyContainer;

        public delegate void HireManager(ManagerType managerType, ManagerModel managerModel);

        /// <summary>
        /// Static, so subscribers need no reference to this controller. It is raised only after a
        /// hire has succeeded and before the save.
        /// </summary>
        public static event HireManager OnHireManagerEvent;

        private void Awake()
        {
            managersManager = FindObjectOfType<ManagersManager>();
            locationManager = FindObjectOfType<LocationManager>();
            menuManager = FindObjectOfType<MenuManager>();
            saveManager = FindObjectOfType<SaveManager>();
            shopManager = FindObjectOfType<ShopManager>();
            vacuumTokenCurrencyContainer =
                FindObjectOfType<CurrencyManager>().GetCurrencyContainer(CurrencyId.VacuumTokens);
            // Slot cards are subscribed once here with +=. Listed cards instead get their handlers
            // assigned with = each time SetOwnedCards rebuilds them.
            currentManagerAtLocationCardSlot1.ManagerClickedDelegate += OnUnAssign;
            currentManagerAtLocationCardSlot2.ManagerClickedDelegate += OnUnAssign;
        }

        private void OnEnable()
        {
            SetOwnedCards();
            SetSlotsInfo();
            SetSlot2Overlay();
            SetManagerPrices();
            // Invoke with a zero delay runs SetCurrentLocationMeta later instead of inside
            // OnEnable. Invoke finds the method by its name string, so renaming the method stops
            // this call from finding it.
            Invoke("SetCurrentLocationMeta", 0f);
        }

        private void SetManagerPrices()
        {
            (ManagerType, int, TextMeshProUGUI)[] buttons =
            {
                (ManagerType.School, SchoolManagerPrice, schoolManagerPriceText),
                (ManagerType.University, UniversityManagerPrice, universityManagerPriceText),
                (ManagerType.Academy, AcademyManagerPrice, academyManagerPriceText)
            };

            foreach (var (managerType, basePrice, priceText) in buttons)
            {
                var isFree = managersManager.FreeManagers.TryGetValue(managerType, out var freeCount);
                // For example, School with 2 free managers shows "Free(2)". With a count of 0 or
                // no entry for that type, it shows "25".
                priceText.text = isFree && freeCount > 0 ? $"Free({freeCount})" : $"{basePrice}";
            }
        }

        private void SetSlot2Overlay()
        {
            // The overlay stays visible until the ExtraManagerSlot upgrade reaches its max level.
            slot2LockedOverlay.SetActive(!shopManager.GetUpgradeItem(PremiumShopItemId.ExtraManagerSlot).IsMaxLevel);
        }

        private void SetSlotsInfo()
        {
            // Shows assigned managers against owned slots, for example "Slots: 1/2".
            slotsCountText.text = $"Slots: {managersManager.GetNumberOfAssignedManagers()}/{managersManager.Slots}";
            slotCostText.text = $"{managersManager.NextSlotCost}";
        }

        private void SetOwnedCards()
        {
            // The list is rebuilt from scratch on each call, so old cards and their delegates are
            // discarded.
            cardContainer.transform.DestroyAllChildren();
            var currentRow = Instantiate(cardRowPrefab, cardContainer.transform);
            // Highest star count comes first. Every owned model must have Manager set, or this
            // sort throws.
            foreach (var managerModel in managersManager.OwnedManagers.Values.OrderByDescending(model => model.Manager.Stars))
            {
                if (currentRow.transform.childCount >= cardsPerRow)
                {
                    currentRow = Instantiate(cardRowPrefab, cardContainer.transform);
                }

                var card = Instantiate(cardPrefab, currentRow.transform);
                card.SetManager(managerModel);
                // Assigned with =, which replaces any handler the prefab already carries.
                card.ManagerClickedDelegate = OnAssign;
                card.ManagerDeletedDelegate = OnDelete;
            }
        }

        private void OnDelete(ManagerModel managerModel)
        {
            // Only refreshes the view. This method does not remove the manager itself.
            SetOwnedCards();
            SetSlotsInfo();
            SetCurrentLocationMeta();
        }

        private void OnUnAssign(ManagerModel managerModel)
        {
            // An empty slot card passes null, and that click is ignored.
            if (managerModel == null) return;
            // Read before the unassign clears it, so the notification names where the manager was.
            var locationId = managerModel.LocationId;
            // The slot card is cleared only when the manager sits at the location being shown. A
            // manager placed elsewhere, clicked from the list, has no visible slot card.
            if (managerModel.LocationId == currentLocationId)
            {
                //clear out the slot for the serialized field keyed off the model's slot id
                switch (managerModel.Slot)
                {
                    case 1:
                        currentManagerAtLocationCardSlot1.SetManager(null);
                        break;
                    case 2:
                        currentManagerAtLocationCardSlot2.SetManager(null);
                        break;
                }
            }

            managersManager.UnAssignManager(managerModel);
            SetSlotsInfo();
            NotificationManager.PublishNotification(
                managerModel.Manager.ManagerName + " has been unassigned from " +
                locationId.PrettyString() + "!", 3f);
        }


        private void OnAssign(ManagerModel managerModel)
        {
            // A manager with a location is assigned somewhere, so clicking it unassigns it instead.
            if (managerModel.LocationId != LocationId.Undefined)
            {
                OnUnAssign(managerModel);
                return;
            }

            // Refused when every owned slot is already filled. No location or slot change happens
            // in that case.
            if (!managersManager.CanAssignNewManager())
            {
                NotificationManager.PublishNotification("You don't have more slots available!", 3f);
                return;
            }

            managersManager.AssignManagerToLocation(managerModel, currentLocationId);

            // This switch reads the Slot value that AssignManagerToLocation has just set on the
            // model.
            switch (managerModel.Slot)
            {
                case 1:
                    currentManagerAtLocationCardSlot1.SetManager(managerModel);
                    break;
                case 2:
                    currentManagerAtLocationCardSlot2.SetManager(managerModel);
                    break;
            }

            SetSlotsInfo();
            NotificationManager.PublishNotification(
                managerModel.Manager.ManagerName + " has been assigned to " + currentLocationId.PrettyString() + "!",
                3f);
        }

        private void SetCurrentLocationMeta()
        {
            locationName.text = currentLocationId.ToString();
            locationIcon.sprite = locationManager.GetLocationIcon(currentLocationId);
            // Each slot card gets whatever GetManagerAtLocation returns for slot 1 and slot 2,
            // null included.
            currentManagerAtLocationCardSlot1.SetManager(managersManager.GetManagerAtLocation(currentLocationId, 1));
            currentManagerAtLocationCardSlot2.SetManager(managersManager.GetManagerAtLocation(currentLocationId, 2));
        }

        public void OnLocationScrollLeft()
        {
            var locations = locationManager.GetUnlockedLocations();
            // IndexOf returns -1 when the current location is not unlocked. Scrolling left then
            // gives -2, which wraps to the last entry. Scrolling right gives 0, the first entry.
            var currentIndex = locations.IndexOf(currentLocationId);
            var nextIndex = currentIndex - 1;
            if (nextIndex < 0)
            {
                // Wraps around. For example, with 3 unlocked locations, moving left from index 0
                // gives -1, which becomes index 2.
                nextIndex = locations.Count - 1;
            }

            currentLocationId = locations[nextIndex];
            SetCurrentLocationMeta();
        }

        public void OnLocationScrollRight()
        {
            var locations = locationManager.GetUnlockedLocations();
            var currentIndex = locations.IndexOf(currentLocationId);
            var nextIndex = currentIndex + 1;
            if (nextIndex >= locations.Count)
            {
                // Moving past the last entry wraps to the first. For example, with 3 locations,
                // index 2 plus 1 equals 3, which becomes 0.
                nextIndex = 0;
            }

            currentLocationId = locations[nextIndex];
            SetCurrentLocationMeta();
        }

        public void OnBuySlot()
        {
            var nextSlotCost = managersManager.NextSlotCost;
            // Affordability is checked before anything is deducted. Nothing in this method caps
            // how many slots can be bought.
            if (vacuumTokenCurrencyContainer.CurrencyAmount < nextSlotCost)
            {
                NotificationManager.PublishNotification("You can't afford this!", 3f);
                return;
            }

            vacuumTokenCurrencyContainer.CurrencyAmount -= nextSlotCost;
            managersManager.Slots++;
            SetSlotsInfo();
        }

        public void OnMergeButtonClicked(MenuSO managerMergeMenu)
        {
            var mergeMenu = menuManager.OpenMenu(managerMergeMenu, true);
            // SetCards with no argument rebuilds the merge list while keeping any primary manager
            // that the merge menu already holds.
            mergeMenu.GetComponent<ManagerMergeMenuController>().SetCards();
        }

        public void ScrollToLocation(LocationId locationId)
        {
            var locations = locationManager.GetUnlockedLocations();
            // A locked location is ignored, and the current view stays as it is.
            if (!locations.Contains(locationId))
            {
                return;
            }

            currentLocationId = locationId;
            SetCurrentLocationMeta();
        }

        private void OnHire(ManagerType managerType, int price)
        {
            // The owned-manager cap is checked before price or free grants.
            if (managersManager.OwnedManagers.Count >= ManagersManager.MaxOwnedManagers)
            {
                NotificationManager.PublishNotification(
                    $"It is getting too crowded in here! You can only have {ManagersManager.MaxOwnedManagers} managers at a time!",
                    3f);
                return;
            }

            // A free grant takes precedence. When one is available, no tokens are spent even if
            // the player can afford the price.
            var isFreeManager = managersManager.FreeManagers.TryGetValue(managerType, out var freeCount) && freeCount > 0;
            // For example, with 10 tokens, a price of 25 and 1 free School manager, the hire goes
            // ahead and the free count drops to 0.
            if (vacuumTokenCurrencyContainer.CurrencyAmount < price && !isFreeManager)
            {
                NotificationManager.PublishNotification("You can't afford this!", 3f);
                return;
            }

            if (isFreeManager)
            {
                managersManager.FreeManagers[managerType]--;
            }
            else
            {
                vacuumTokenCurrencyContainer.CurrencyAmount -= price;
            }

            var managerModel = managersManager.CreateNewManager(managerType);
            NotificationManager.PublishNotification(
                "You have hired " + managerModel.Manager.ManagerName + " " +
                string.Concat(Enumerable.Repeat("<sprite name=\"GoldStarIcon\">", managerModel.Manager.Stars)),
                3f);
            SetOwnedCards();
            // Refreshed so a "Free(n)" label reflects the count that was just decremented.
            SetManagerPrices();
            OnHireManagerEvent?.Invoke(managerType, managerModel);
            // The save runs after event subscribers have handled the new manager.
            saveManager.Save(true);
        }

        public void OnHireHighSchool()
        {
            OnHire(ManagerType.School, SchoolManagerPrice);
        }

        public void OnHireUniversity()
        {
            OnHire(ManagerType.University, UniversityManagerPrice);
        }

        public void OnHireAcademy()
        {
            OnHire(ManagerType.Academy, AcademyManagerPrice);
        }
    }
}
