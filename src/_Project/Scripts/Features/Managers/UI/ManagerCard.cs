/*
 * Card UI that shows one manager record, or an empty placeholder when given null, and passes on
 * clicks, upgrades and deletions. It subscribes to the static owned-managers event in Awake and
 * unsubscribes on destroy. On each event it redraws itself, but only while its record's Guid is
 * still in the dictionary. Rates from ManagerEffectRateLookup are shown as rounded percentages.
 */
using System.Collections.Generic;
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Locations;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Managers.UI
{
	public class ManagerCard : MonoBehaviour
	{
		[SerializeField] TextMeshProUGUI managerName;
		[SerializeField] Button upgradeButton;
		[SerializeField] Image icon;
		[SerializeField] Image currentLocation;
		[SerializeField] List<Image> stars;
		[SerializeField] Sprite goldStar;
		[SerializeField] Sprite whiteStar;
		[SerializeField] Sprite faceSilhouette;
		[SerializeField] TextMeshProUGUI primaryEffect;
		[SerializeField] SingleLineHoverPanelInstantiator primaryEffectHoverPanel;
		[SerializeField] TextMeshProUGUI secondaryEffect;
		[SerializeField] SingleLineHoverPanelInstantiator secondaryEffectHoverPanel;
		[SerializeField] Image selectedOverlay;

		public System.Action<ManagerModel> ManagerClickedDelegate;
		public System.Action<ManagerModel> ManagerDeletedDelegate;

		LocationManager locationManager;
		MenuManager menuManager;
		ManagersManager managersManager;

		public ManagerModel ManagerModel { get; private set; }

		void Awake()
		{
			locationManager = FindObjectOfType<LocationManager>();
			menuManager = FindObjectOfType<MenuManager>();
			managersManager = FindObjectOfType<ManagersManager>();

			// Starting with null draws the placeholder texts, the silhouette icon and six white
			// stars before any record is set.
			SetManager(null);

			ManagersManager.OnOwnedManagersChanged += OnOwnedManagersChanged;
		}

		void OnDestroy()
		{
			ManagersManager.OnOwnedManagersChanged -= OnOwnedManagersChanged;
		}

		private void OnOwnedManagersChanged(Dictionary<string, ManagerModel> ownedManagers)
		{
			// If the record has been removed, for example by deletion or a merge, the card keeps
			// its last drawing.
			if (ManagerModel != null && ownedManagers.TryGetValue(ManagerModel.Guid, out var newModel))
				SetManager(newModel);
		}

		public void SetManager(ManagerModel managerModel)
		{
			ManagerModel = managerModel;

			managerName.text = ManagerModel == null || managerModel.Manager == null ? "No Manager" : managerModel.Manager.ManagerName;
			upgradeButton.gameObject.SetActive(ManagerModel != null);
			icon.sprite = ManagerModel == null ? faceSilhouette : managerModel.Manager.Icon;

			var atLocation = ManagerModel is { LocationId: not LocationId.Undefined };
			currentLocation.gameObject.SetActive(atLocation);
			if (atLocation)
				currentLocation.sprite = locationManager.GetLocationIcon(ManagerModel.LocationId);

			// The rate is scaled to a whole percent: a 3-star MoneyMultiplier reads 0.50 from the
			// table and shows 50%.
			primaryEffect.text = ManagerModel == null ? "Primary Effect" : $"{managerModel.PrimaryEffect.PrettyString()} {Mathf.RoundToInt(ManagerEffectRateLookup.GetPrimaryEffectRate(managerModel.PrimaryEffect, managerModel.Manager.Stars) * 100)}%";
			// Secondary rates use the star count shifted down by two: a 4-star AllMoneyMultiplier
			// reads 0.10 and shows 10%.
			secondaryEffect.text = ManagerModel == null ? "Secondary Effect" : managerModel.SecondaryEffect == ManagerSecondaryEffectType.None ? "None" : $"{managerModel.SecondaryEffect.PrettyString()} {Mathf.RoundToInt(ManagerEffectRateLookup.GetSecondaryEffectRate(managerModel.SecondaryEffect, managerModel.Manager.Stars) * 100)}%";

			primaryEffectHoverPanel.Text = ManagerModel == null ? "" : ManagerEffectRateLookup.GetPrimaryEffectDescription(managerModel.PrimaryEffect);
			secondaryEffectHoverPanel.Text = ManagerModel == null ? "" : ManagerEffectRateLookup.GetSecondaryEffectDescription(managerModel.SecondaryEffect);

			// Expects at least six star images. With a null record the lifted comparison i < null
			// is false, so every star is white.
			for (var i = 0; i < 6; i++)
				stars[i].sprite = i < managerModel?.Manager.Stars
					? goldStar
					: whiteStar;
		}

		public void OnCardClicked() => ManagerClickedDelegate?.Invoke(ManagerModel);

		public void OnUpgradeButtonClicked(MenuSO managerMergeMenu)
		{
			if (ManagerModel == null) return;

			// Opens the merge menu and hands it this card's record as the one to upgrade.
			menuManager.OpenMenu(managerMergeMenu, true)
				.GetComponent<ManagerMergeMenuController>()
				.SetCards(ManagerModel);
		}

		public void OnDeleteButtonClicked()
		{
			if (ManagerModel == null) return;

			ConfirmationDialogCreator
				.CreateDialog("Are you sure you want to delete this manager?")
				.OnConfirm += () =>
				{
					// ManagerModel is read when the dialog is confirmed, not when it was opened.
					// The change event raised by DeleteManager no longer finds this Guid, so the
					// card does not redraw itself; the delegate lets the owner react.
					managersManager.DeleteManager(ManagerModel.Guid);
					ManagerDeletedDelegate?.Invoke(ManagerModel);
				};
		}

		public void SetHighlight(bool highlight) => selectedOverlay.gameObject.SetActive(highlight);
	}
}
