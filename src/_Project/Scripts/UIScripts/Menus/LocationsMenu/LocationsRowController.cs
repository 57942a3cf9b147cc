/*
 * Drives one row of the locations menu for a location upgrade item. SetLocation fills the icon,
 * title, description, dust highlights and manager cards, and turns the buy button into either a
 * purchase button or, at max level, a teleport button. While enabled, the row listens for location
 * changes, owned-manager changes and location purchases, and redraws through SetLocation.
 * Locations that are neither unlocked nor at max level are dimmed, with their name, description
 * and dust names hidden.
 */
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Features.Managers.UI;
using _Project.Scripts.Locations;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace _Project.Scripts.UIScripts.Menus.LocationsMenu
{
    public class LocationsRowController : MonoBehaviour
    {
        public SpriteStack spriteStackPf;
        [SerializeField] private ManagerMiniCardController managerMiniCardController1;
        [SerializeField] private ManagerMiniCardController managerMiniCardController2;
        [SerializeField] private GameObject singleLineHoverPanelPf;

        private SpriteStack iconSpriteStack;
        private TextMeshProUGUI titleText;
        private TextMeshProUGUI descriptionText;
        private Transform locationHighlightContainer;
        private Button buyButton;
        private MultiClickButton multiClickBuyButton;
        private TextMeshProUGUI priceText;
        private Transform buyButtonTransform;
        private TextMeshProUGUI buttonTitle;
        private SpriteStack buyButtonSpriteStack;

        private CurrencyManager currencyManager;
        private LocationManager locationManager;
        private DustManager dustManager;

        private UpgradeItem upgradeItem;
        private LocationId locationId;
        bool showMeta;

        private void Awake()
        {
            iconSpriteStack = transform.Find("ImageContainer/SpriteStack").GetComponent<SpriteStack>();
            descriptionText = transform.Find("InformationVGroup/Description").GetComponent<TextMeshProUGUI>();
            buyButtonTransform = transform.Find("BuyButton");
            buyButton = buyButtonTransform.GetComponent<Button>();
            multiClickBuyButton = buyButtonTransform.GetComponent<MultiClickButton>();
            priceText = transform.Find("BuyButton/HGroup/PriceText").GetComponent<TextMeshProUGUI>();
            titleText = transform.Find("InformationVGroup/Title").GetComponent<TextMeshProUGUI>();
            locationHighlightContainer = transform.Find("LocationHighlights");
            buttonTitle = transform.Find("BuyButton/AmountText").GetComponent<TextMeshProUGUI>();
            buyButtonSpriteStack = transform.Find("BuyButton/HGroup/SpriteStack").GetComponent<SpriteStack>();

            currencyManager = FindObjectOfType<CurrencyManager>();
            locationManager = FindObjectOfType<LocationManager>();
            dustManager = FindObjectOfType<DustManager>();
        }

        private void OnEnable()
        {
            locationManager.OnLocationChangedEvent += OnLocationChanged;
            ManagersManager.OnOwnedManagersChanged += OnOwnedManagersChanged;
            ShopItem.OnItemPurchased += OnItemPurchased;

            // upgradeItem stays null until SetLocation has run once, so an enable before that only
            // subscribes.
            if (upgradeItem != null)
            {
                SetLocation(upgradeItem);
            }
        }

        private void OnDisable()
        {
            locationManager.OnLocationChangedEvent -= OnLocationChanged;
            ManagersManager.OnOwnedManagersChanged -= OnOwnedManagersChanged;
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnOwnedManagersChanged(Dictionary<string, ManagerModel> ownedmanagers)
        {
            SetManagerMiniCards();
        }

        private void OnLocationChanged(LocationId from, LocationId to)
        {
            SetLocation(upgradeItem);
        }

        /// <summary>
        /// A purchase of any location redraws this row, not only its own, which also recomputes
        /// whether the current balance covers this row's price.
        /// </summary>
        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            if (id.IsType<LocationId>())
            {
                SetLocation(upgradeItem);
            }
        }

        public void SetLocation(UpgradeItem upgradeItem)
        {
            this.upgradeItem = upgradeItem;
            // Unlocked is a delegate, so it is evaluated again on every redraw.
            showMeta = upgradeItem.Unlocked.Invoke() || upgradeItem.IsMaxLevel;
            // The item's ShopItemId becomes this row's location id, used by the highlights,
            // manager cards and teleport.
            locationId = (LocationId)upgradeItem.ShopItemId;

            iconSpriteStack.ShowStack(upgradeItem.Sprites);
            // Hidden locations draw at alpha 0.5 instead of 1.
            iconSpriteStack.UpdateColors(new Color(1f, 1f, 1f, showMeta ? 1f : .5f));
            titleText.text = showMeta ? upgradeItem.Title : "?";
            descriptionText.text = showMeta ? upgradeItem.Description : "?";

            SetLocationHighlights();
            SetManagerMiniCards();
            SetInteractable();

            // SetLocation runs on every redraw, so clearing the old listeners first keeps handlers
            // from stacking up and firing several purchases or teleports per click.
            multiClickBuyButton.RemoveAllAnyClickListeners();

            // Max-level items end here with a teleport button; the others get a price and a
            // purchase handler.
            if (upgradeItem.IsMaxLevel)
            {
                SetButtonLocationSwitcher();
                return;
            }

            SetBuyButton();
        }

        private void SetManagerMiniCards()
        {
            managerMiniCardController1.SetLocation(locationId);
            managerMiniCardController2.SetLocation(locationId);
        }

        private void SetLocationHighlights()
        {
            // Old highlight icons are removed before rebuilding; Unity's Destroy takes effect at
            // the end of the current frame.
            foreach (Transform child in locationHighlightContainer)
            {
                Destroy(child.gameObject);
            }

            List<DustTypeId> dustTypeIds = locationManager.LocationDustTypeIds(locationId);
            foreach (DustTypeId dustTypeId in dustTypeIds)
            {
                SpriteStack newSpriteStack =
                    Instantiate(spriteStackPf, locationHighlightContainer);
                SingleLineHoverPanelInstantiator panelInstantiator = newSpriteStack.gameObject
                    .AddComponent<SingleLineHoverPanelInstantiator>();
                panelInstantiator.panelPrefab = singleLineHoverPanelPf;
                var dust = dustManager.GetDustSOById(dustTypeId);
                // Hidden locations show "???" on hover and a black silhouette instead of the
                // dust's name and colors.
                panelInstantiator.Text = showMeta ? dust.Name : "???";
                LayoutElement layoutElement = newSpriteStack.gameObject.AddComponent<LayoutElement>();
                layoutElement.preferredHeight = layoutElement.preferredWidth = 35;
                newSpriteStack.sprites = dust.sprites;

                if (showMeta)
                    newSpriteStack.UpdateColors(dust);
                else
                    newSpriteStack.UpdateColors(Color.black);
            }
        }

        private void SetButtonLocationSwitcher()
        {
            // Teleport mode hides the price group and lets the title fill the button's height.
            buyButtonTransform.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
            buyButtonTransform.Find("HGroup").gameObject.SetActive(false);
            buttonTitle.text = "Teleport";
            multiClickBuyButton.AddAnyClickListener(_ =>
            {
                locationManager.Teleport(locationId);
                // Recomputing after the teleport disables the button once this location is the
                // active one.
                SetInteractable();
            });
        }

        private void SetBuyButton()
        {
            priceText.text =
                NumberNotationManager.Instance.FormatNumber(upgradeItem.GetItemPrice(1), format: "N0")
                ;
            buyButtonSpriteStack.ShowStack(upgradeItem.CurrencyIcon);

            multiClickBuyButton.AddAnyClickListener(_ =>
            {
                // The balance is checked again at click time because it may have changed since
                // interactable was last set; if it is short, the click does nothing.
                var currencyAmount = currencyManager.GetCurrencyContainer(upgradeItem.CurrencyId).CurrencyAmount;
                var itemPrice = upgradeItem.GetItemPrice(1d);

                if (currencyAmount < itemPrice)
                {
                    return;
                }

                // The price of one level is deducted before Purchase, then the row is redrawn so
                // the price, button state and possible teleport mode match the new level; a
                // balance of 1,000 with a price of 400 leaves 600.
                currencyManager.GetCurrencyContainer(upgradeItem.CurrencyId).CurrencyAmount -= itemPrice;
                upgradeItem.Purchase(1, null);
                SetLocation(upgradeItem);
            });
        }

        private void SetInteractable()
        {
            // At max level the button is enabled only when this location is not the active one;
            // below max it is enabled only when the balance covers the next level, so a balance of
            // 300 against a price of 400 disables it.
            buyButton.interactable = upgradeItem.IsMaxLevel
                ? locationManager.ActiveLocation !=
                  locationId
                : currencyManager.GetCurrencyContainer(upgradeItem.CurrencyId).CurrencyAmount >=
                  upgradeItem.GetItemPrice(1);
        }
    }
}
