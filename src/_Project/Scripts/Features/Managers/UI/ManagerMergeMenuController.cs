/*
 * Runs the merge screen. The player first picks a primary manager, and the list then narrows to
 * managers with the same star count. From those, exactly DiscardCount more are selected. The
 * primary is held by its own card and the others in selectedManagers. SetCards rebuilds the list
 * cards and keys them by Guid in allCards, so UpdateHighlight can mark the chosen ones. The merge
 * button is enabled only when there is a primary and exactly two selections. Confirming passes
 * them all to ManagersManager.MergeManagers.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Managers.UI
{
    public class ManagerMergeMenuController : MonoBehaviour
    {
        /// <summary>
        /// The number of managers besides the primary that a merge takes.
        /// </summary>
        private const int DiscardCount = 2;
        [SerializeField]
        private GameObject cardContainer;
        [SerializeField]
        private ManagerCard cardPrefab;
        [SerializeField]
        private GameObject cardRowPrefab;
        [SerializeField]
        private int cardsPerRow = 4;

        [SerializeField]
        private ManagerCard primaryManager;
        [SerializeField]
        private Button mergeButton;

        private readonly List<ManagerModel> selectedManagers = new();
        /// <summary>
        /// Keyed by Guid. In SetCards, Add throws if two shown models share a Guid.
        /// </summary>
        private readonly Dictionary<string, ManagerCard> allCards = new();
        private ManagersManager managersManager;
        private MenuManager menuManager;

        private void Awake()
        {
            managersManager = FindObjectOfType<ManagersManager>();
            menuManager = FindObjectOfType<MenuManager>();

            primaryManager.ManagerClickedDelegate += PrimaryClickedDelegate;
            primaryManager.ManagerDeletedDelegate += OnManagerDeleted;
            // Sets the button's state before any selection has been made.
            UpdateMergeable();
        }
        private void PrimaryClickedDelegate(ManagerModel managerModel)
        {
            // A click on an empty primary card is ignored. Otherwise, clicking the primary clears
            // the whole selection.
            if (primaryManager.ManagerModel == null) return;
            DeselectAll();
        }

        private void ListCardClickedDelegate(ManagerModel managerModel)
        {
            // The primary is matched by Guid. Contains uses ManagerModel.Equals, which also
            // compares only Guid.
            var isPrimary = primaryManager.ManagerModel?.Guid == managerModel.Guid;
            var isSelected = isPrimary || selectedManagers.Contains(managerModel);

            // Only blocks adding a third manager. Clicking a manager that is already selected
            // still toggles it off.
            if (!isSelected && selectedManagers.Count == DiscardCount && primaryManager.ManagerModel != null)
            {
                NotificationManager.PublishNotification(
                    "You have already selected 2 managers to discard. You can unselect a manager by clicking on it again.",
                    3f);
                return;
            }

            if (!isSelected && primaryManager.ManagerModel == null)
            {
                // First selection: make primary
                primaryManager.SetManager(managerModel);
                // Passing the primary makes the rebuilt list show only managers with its star
                // count.
                SetCards(primaryManager: managerModel);
            }
            else if (isSelected && isPrimary)
            {
                // Deselect primary: SetCards(null) will rebuild and reset everything
                primaryManager.SetManager(null);
                selectedManagers.Clear();
                SetCards();
            }
            else if (isSelected)
            {
                selectedManagers.Remove(managerModel);
            }
            else
            {
                selectedManagers.Add(managerModel);
            }

            UpdateMergeable();
            UpdateHighlight();
        }

        private void DeselectAll()
        {
            primaryManager.SetManager(null);
            selectedManagers.Clear();
            SetCards(); // rebuilds all cards — no need to call UpdateHighlight separately
            UpdateMergeable();
        }

        private void UpdateMergeable()
        {
            // For example, a primary plus 1 selected manager leaves the button disabled. A primary
            // plus 2 enables it.
            mergeButton.interactable = primaryManager.ManagerModel != null && selectedManagers.Count == DiscardCount;
        }

        /// <summary>
        /// A null argument keeps whatever the primary card currently holds. It does not clear it.
        /// </summary>
        public void SetCards(ManagerModel? primaryManager = null)
        {
            if (primaryManager != null)
            {
                this.primaryManager.SetManager(primaryManager);    
            }
            
            cardContainer.transform.DestroyAllChildren();
            allCards.Clear();
            var currentRow = Instantiate(cardRowPrefab, cardContainer.transform);
            foreach (var managerModel in GetManagersToShow().OrderByDescending(model => model.Manager.Stars))
            {
                if (currentRow.transform.childCount >= cardsPerRow)
                {
                    currentRow = Instantiate(cardRowPrefab, cardContainer.transform);
                }

                var card = Instantiate(cardPrefab, currentRow.transform);
                card.SetManager(managerModel);
                card.ManagerClickedDelegate = ListCardClickedDelegate;
                card.ManagerDeletedDelegate = OnManagerDeleted;
                allCards.Add(managerModel.Guid, card);
            }

            UpdateHighlight();
        }

        private void OnManagerDeleted(ManagerModel managerModel)
        {
            DeselectAll();
        }

        private void UpdateHighlight()
        {
            foreach (var managerModel in GetManagersToShow())
            {
                // Dictionary lookup throws on a null key, so models without a Guid are skipped.
                if (managerModel.Guid == null) continue;
                if (!allCards.TryGetValue(managerModel.Guid, out var card)) continue;

                var isSelected = managerModel.Guid == primaryManager.ManagerModel?.Guid ||
                                 selectedManagers.Contains(managerModel);
                card.SetHighlight(isSelected);
            }
        }

        /// <summary>
        /// With no primary, every owned manager is shown. Otherwise only managers with the
        /// primary's star count are shown, the primary included.
        /// </summary>
        private IEnumerable<ManagerModel> GetManagersToShow() => managersManager.OwnedManagers.Values
            .Where(m => primaryManager.ManagerModel == null ||
                        m.Manager.Stars == primaryManager.ManagerModel.Manager.Stars);

        public void OnMergeButtonClicked(MenuSO managerMenuSO)
        {
            var dialog = ConfirmationDialogCreator.CreateDialog("Are you sure?");
            // The callback reads the primary and the selection at confirm time, not at the moment
            // the dialog opens.
            dialog.OnConfirm += () =>
            {
                // Both the primary and selectedManagers are passed to the merge. Returning to the
                // main menu refreshes its lists. A merge at the top star count is refused, and the
                // managers stay as they are.
                var hiredManager = managersManager.MergeManagers(primaryManager.ManagerModel, selectedManagers);
                if (hiredManager == null) return;
                // Cleared so that a later SetCards() call with no argument does not keep filtering
                // by a primary that was merged away.
                DeselectAll();
                menuManager.OpenMenu(managerMenuSO, true);
                NotificationManager.PublishNotification(
                    "Managers merged! " + hiredManager.Manager.ManagerName + " " +
                    string.Concat(Enumerable.Repeat("<sprite name=\"GoldStarIcon\">", hiredManager.Manager.Stars)) +
                    " has been hired!",
                    3f);
            };
        }

        public void OnBackButtonClicked(MenuSO managerMenuSO)
        {
            menuManager.OpenMenu(managerMenuSO, true);
        }
    }
}
