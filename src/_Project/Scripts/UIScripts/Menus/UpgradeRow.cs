/*
 * Drives one row of a Unity shop menu for a single shop item, showing its icon, a title with its
 * level or quantity, a description, a buy button with amount and price, and a consume button for
 * consumables. Awake finds the child widgets by fixed paths and looks up scene managers.
 * SetUpgrade must run before the row can work: it binds the item, picks the item's currency
 * container, wires the click listeners and sets initialized. After that, a change in the chosen
 * quantity, a change in that currency's amount, or a purchase of this item refreshes the row. A
 * buy subtracts the QuantityManager's price from the container.
 */
using System;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Dust;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Statistics;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus
{
    public class UpgradeRow : MonoBehaviour
    {
        public SpriteStack iconSpriteStack;
        private DustManager dustManager;
        private TextMeshProUGUI descriptionText;
        private Button buyButton;
        private BuyButton buyButtonScript;
        private MultiClickButton multiClickBuyButton;
        private TextMeshProUGUI priceText;
        private TextMeshProUGUI titleText;
        private TextMeshProUGUI amountText;
        private SpriteStack buyButtonSpriteStack;
        private Button consumeButton;
        private QuantityManager quantityManager;
        private DustSO dustType;
        private CurrencyManager currencyManager;
        private ICurrencyContainer currencyContainer;
        protected ShopItem shopItem;
        private GameStats gameStats;
        private GlobalStatisticsManager globalStatisticsManager;
        private TutorialManager tutorialManager;
        private LocationManager locationManager;
        private GameplaySettingsManager gameplaySettingsManager;
        /// <summary>
        /// False until the first SetUpgrade finishes. It gates one-time setup (icon, currency icon
        /// and tint) and whether OnEnable can touch currencyContainer.
        /// </summary>
        private bool initialized;
        private bool hasBulkBuy;

        protected virtual void Awake()
        {
            dustManager = FindObjectOfType<DustManager>();
            iconSpriteStack = transform.Find("ImageContainer/SpriteStack").GetComponent<SpriteStack>();
            descriptionText = transform.Find("InformationVGroup/Description").GetComponent<TextMeshProUGUI>();
            buyButton = transform.Find("BuyButton").GetComponent<Button>();
            buyButtonScript = transform.Find("BuyButton").GetComponent<BuyButton>();
            multiClickBuyButton = transform.Find("BuyButton").GetComponent<MultiClickButton>();
            priceText = transform.Find("BuyButton/Content/HGroup/PriceText").GetComponent<TextMeshProUGUI>();
            titleText = transform.Find("InformationVGroup/Title").GetComponent<TextMeshProUGUI>();
            amountText = transform.Find("BuyButton/Content/AmountText").GetComponent<TextMeshProUGUI>();
            buyButtonSpriteStack = transform.Find("BuyButton/Content/HGroup/SpriteStack").GetComponent<SpriteStack>();
            consumeButton = transform.Find("ConsumeButton").GetComponent<Button>();
            quantityManager = FindObjectOfType<QuantityManager>();
            currencyManager = FindObjectOfType<CurrencyManager>();
            gameStats = FindObjectOfType<GameStats>();
            globalStatisticsManager = FindObjectOfType<GlobalStatisticsManager>();
            tutorialManager = FindObjectOfType<TutorialManager>();
            locationManager = FindObjectOfType<LocationManager>();
            gameplaySettingsManager = FindObjectOfType<GameplaySettingsManager>();

            // True when a BulkBuyMenu component exists on this object or a parent, through Unity's
            // implicit object-to-bool check.
            hasBulkBuy = GetComponentInParent<BulkBuyMenu>();
        }

        /// <summary>
        /// On the first enable SetUpgrade has not yet run, so the currency subscription is left to
        /// Start. Later enables subscribe here and refresh the row to catch up on changes made
        /// while it was disabled.
        /// </summary>
        protected virtual void OnEnable()
        {
            quantityManager.OnQuantityChanged += OnQuantityChanged;

            if (initialized)
            {
                currencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
                UpdateRowInfo();
            }

            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        /// <summary>
        /// Relies on SetUpgrade having set currencyContainer between Awake and Start.
        /// </summary>
        protected virtual void Start()
        {
            currencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
        }

        protected virtual void OnDisable()
        {
            quantityManager.OnQuantityChanged -= OnQuantityChanged;
            currencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged;
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        /// <summary>
        /// ShopItem.OnItemPurchased is static and fires for every item, so only a matching id
        /// refreshes this row.
        /// </summary>
        private void OnItemPurchased(System.Enum id, ShopItem item, int levels)
        {
            if (shopItem != null && id.Equals(shopItem.ShopItemId))
            {
                UpdateRowInfo();
            }
        }

        private void OnCurrencyAmountChanged(double changedBy, double currency)
        {
            SetBuyButtonInformation();
        }

        public void OnQuantityChanged()
        {
            SetBuyButtonInformation();
        }

        private void UpdateBuyButtonInteractable()
        {
            buyButton.interactable = CanBuy();
        }

        /// <summary>
        /// Requires that the priced quantity be close enough to the request, unless partial
        /// quantities are allowed. For example, with 10 requested, a priced quantity of 9.6 passes
        /// (difference under 1). So does 3 when the upgrade has exactly 3 remaining levels. A
        /// priced quantity of 4 with 6 levels left needs a percentage quantity or the
        /// PartialQuantities setting.
        /// </summary>
        private bool CanBuy()
        {
            QuantityManager.PriceInfo priceInfo = GetPriceInfo();

            bool isPercentage = quantityManager.CurrentQuantity.isPercentage;
            bool havePartial = Math.Abs(quantityManager.CurrentQuantity.quantity - priceInfo.quantity) < 1 ||
                               ((shopItem as UpgradeItem)?.RemainingLevels == (int)Math.Round(priceInfo.quantity));
            bool partialQuantities =
                havePartial || isPercentage || gameplaySettingsManager.GetSettingState(SettingId.PartialQuantities);

            // Affordability, availability and unlock state must also hold, whatever the quantity
            // rule decides.
            return partialQuantities && priceInfo.canBuy && shopItem.IsAvailable && shopItem.Unlocked();
        }

        private QuantityManager.PriceInfo GetPriceInfo()
        {
            // The price is always computed against the amount currently in this item's currency
            // container.
            return quantityManager.GetPriceInfo(shopItem, currencyContainer.CurrencyAmount);
        }

        /// <summary>
        /// Sets dustType first so that SetIcon and the buy button tint in the shared overload can
        /// use it.
        /// </summary>
        public void SetUpgrade(ShopItem upgrade, DustSO dustSo)
        {
            dustType = dustSo;
            SetUpgrade(upgrade);
        }

        public void SetUpgrade(ShopItem upgrade)
        {
            shopItem = upgrade;
            currencyContainer = currencyManager.GetCurrencyContainer(shopItem.CurrencyId);

            SetIcon();

            buyButtonScript.SetShopItem(shopItem);

            // The check is repeated at click time because the currency or quantity may have
            // changed since the button state was last refreshed.
            multiClickBuyButton.AddAnyClickListener(_ =>
            {
                if (!CanBuy()) return;

                var priceInfo = GetPriceInfo();
                // The quantity is cast to int, so 9.6 levels buys 9. Game stats update through the
                // purchase callback.
                upgrade.Purchase((int)priceInfo.quantity, () => { gameStats.UpdateGameStats(); });
                // The row deducts the price itself, after calling Purchase.
                currencyContainer.CurrencyAmount -= priceInfo.price;
            });

            // The cast assumes a ConsumableItem. SetConsumeButtonVisibility shows this button only
            // for that type with Level above 0.
            consumeButton.onClick.AddListener(() =>
            {
                ((ConsumableItem)shopItem).Consume();
                UpdateRowInfo();
            });

            UpdateRowInfo();
            // Set after the first UpdateRowInfo, so that call still performs the one-time currency
            // icon and tint setup.
            initialized = true;
        }

        private void UpdateRowInfo()
        {
            UpdateTitle();
            descriptionText.text = shopItem.Description;
            SetBuyButtonInformation();
            SetConsumeButtonVisibility();
        }

        private void UpdateTitle()
        {
            // For an UpgradeItem at level 3 of max 10, the title becomes "Title  Lvl. 3/10". With
            // no max it reads "Lvl. 3", and a single purchase adds nothing. Other items show
            // "Qty." with their level.
            string levelsString = shopItem is UpgradeItem upgradeItem ?
                upgradeItem.IsSinglePurchase ? ""
                : !upgradeItem.HasMaxLevel ? $"Lvl. {upgradeItem.Level}" : $"Lvl. {upgradeItem.Level}/{upgradeItem.MaxLevel}"
                : $"Qty. {shopItem.Level}";

            titleText.text = $"{shopItem.Title}  {levelsString}";
        }

        private void SetConsumeButtonVisibility()
        {
            bool shouldBeVisible = shopItem is ConsumableItem && shopItem.Level > 0;
            consumeButton.transform.gameObject.SetActive(shouldBeVisible);
        }

        private void SetIcon()
        {
            // Only the first bound item sets the icon, so later calls keep it.
            if (initialized) return;
            iconSpriteStack.sprites = shopItem.Sprites;

            if (dustType != null)
            {
                // An UnlockNextDust item is tinted with the dust it unlocks, looked up by
                // unlocksDustTypeId, rather than with the row's own dust.
                iconSpriteStack.UpdateColors(!shopItem.IsID(DustShopItemId.UnlockNextDust)
                    ? dustType
                    : dustManager.GetDustSOById(dustType.unlocksDustTypeId));
            }
            else
            {
                iconSpriteStack.ShowStack(null);
            }
        }

        private void UpdatePrice()
        {
            bool isMaxLevel = (shopItem as UpgradeItem)?.IsMaxLevel == true;
            // At max level the price is replaced by "MAX", so no price is formatted.
            priceText.text = isMaxLevel
                ? "MAX"
                : NumberNotationManager.Instance.FormatNumber(GetPriceInfo().price, "N0");
        }

        private void SetBuyButtonInformation()
        {
            bool isMaxLevel = (shopItem as UpgradeItem)?.IsMaxLevel == true;
            
            amountText.text = isMaxLevel
                ? "Max Level"
                : "Buy " + NumberNotationManager.Instance.FormatNumber(GetPriceInfo().quantity, "N0");

            UpdatePrice();

            // The currency icon and dust tint are applied only during the first refresh inside
            // SetUpgrade. Later quantity or currency updates skip them.
            if (!initialized && shopItem.CurrencyIcon?.Length > 0)
            {
                buyButtonSpriteStack.ShowStack(shopItem.CurrencyIcon);
            }

            if (!initialized && dustType != null)
            {
                buyButtonSpriteStack.UpdateColors(dustType);
            }

            // This runs last, after the texts are updated, so the interactable state and the
            // required overlay reflect the current price.
            UpdateBuyButtonInteractable();
            buyButtonScript.UpdateRequiredOverlay();
        }
    }
}
