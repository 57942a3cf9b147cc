/*
 * Drives one card in the vacuum shop. Awake finds the card's child widgets by path and the scene
 * managers; PopulateCard stores the vacuum id, its UpgradeItem and the required DustSO, wires the
 * buy and equip clicks, fills the card through SetupMeta and spawns the vacuum model. SetupMeta
 * reruns on each equip and each re-enable, while currency changes refresh only the buy button. At
 * max level the card swaps its buy button for an equip button.
 */
using System;
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.UIScripts.SpriteUtil;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.VacuumShop
{
    public class VacuumShopCard : MonoBehaviour
    {
        public GameObject buyButtonGO;
        public GameObject equipButtonGO;
        public HoverPanelInstantiator hoverPanelInstantiator;
        
        private Transform vacuumPrefabHolder;
        private SpriteStack requiredDustSpriteStack;

        private TextMeshProUGUI title;
        private TextMeshProUGUI description;
        /// <summary>
        /// Filled in hierarchy order; ShowVacuumMetaData writes indexes 0 to 3, so InfoVGroup needs
        /// at least four text children.
        /// </summary>
        private TextMeshProUGUI[] infoTexts;
        private MultiClickButton buyButton;
        private BuyButton buyButtonScript;
        private TextMeshProUGUI price;
        private TextMeshProUGUI buyButtonTitle;
        private MultiClickButton equipButton;
        private TextMeshProUGUI equipButtonTitle;

        private VacuumManager vacuumManager;
        private CurrencyManager currencyManager;
        private ICurrencyContainer currencyContainer;
        private DustManager dustManager;

        /// <summary>
        /// Null until PopulateCard assigns it, along with vacuumId and requiredDustSO.
        /// </summary>
        private UpgradeItem upgradeItem;
        private VacuumId vacuumId;
        private DustSO requiredDustSO;

        private void Awake()
        {
            vacuumPrefabHolder = transform.Find("VacuumPrefabHolder/Prefab");
            requiredDustSpriteStack = transform.Find("VacuumPrefabHolder/RequiredDustContainer/DustDisplay")
                .GetComponent<SpriteStack>();

            title = transform.Find("ShopMeta/Title").GetComponent<TextMeshProUGUI>();
            description = transform.Find("ShopMeta/Description").GetComponent<TextMeshProUGUI>();
            infoTexts = transform.Find("ShopMeta/InfoVGroup").GetComponentsInChildren<TextMeshProUGUI>();

            buyButton = buyButtonGO.GetComponent<MultiClickButton>();
            buyButtonScript = buyButtonGO.GetComponent<BuyButton>();
            buyButtonTitle = buyButtonGO.transform.Find("Content/AmountText").GetComponent<TextMeshProUGUI>();
            price = buyButton.transform.Find("Content/HGroup/PriceText").GetComponent<TextMeshProUGUI>();

            equipButton = equipButtonGO.GetComponent<MultiClickButton>();
            equipButtonTitle = equipButtonGO.transform.Find("Title").GetComponent<TextMeshProUGUI>();

            vacuumManager = FindObjectOfType<VacuumManager>();
            currencyManager = FindObjectOfType<CurrencyManager>();
            dustManager = FindObjectOfType<DustManager>();
        }

        private void OnEnable()
        {
            vacuumManager.OnVacuumEquipped += OnVacuumEquipped;
            hoverPanelInstantiator.OnHoverPanelInstantiated += OnHoverPanelInstantiated;
            
            // When OnEnable runs before PopulateCard the container is still null; Start then makes
            // the first subscription, and later re-enables subscribe and refresh here.
            if (currencyContainer != null)
            {
                currencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
                SetupMeta();
            }
        }

        private void OnHoverPanelInstantiated(GameObject panel)
        {
            // If the previous dust is unlocked, the required dust is unlocked or the item is
            // maxed, the dust is named when it is in the game and given a fallback text otherwise;
            // if none of these hold, it is reported as never seen.
            var description = HasRequiredPreviousDustUnlocked() || requiredDustSO.unlocked || upgradeItem.IsMaxLevel
                ? DustManager.AllDustTypesOrderedInGame.Contains(requiredDustSO.dustTypeId) 
                    ? "This vacuum requires you to unlock " + requiredDustSO.Name + "."
                    : "Not even the developer knows what this dust is."
                : "You have never seen the dust that this vacuum requires.";

            panel.GetComponentInChildren<TextMeshProUGUI>().text = description;
        }

        private bool HasRequiredPreviousDustUnlocked()
        {
            // Reached only for dust other than CommonDust because of the short circuit; it takes
            // the dust one place before the required one in AllDustTypesOrdered.
            DustTypeId PreviousRequiredDustId() => DustManager.AllDustTypesOrdered[DustManager.AllDustTypesOrdered.IndexOf(requiredDustSO.dustTypeId) - 1];
            return requiredDustSO.dustTypeId == DustTypeId.CommonDust || dustManager.GetDustSOById(PreviousRequiredDustId()).unlocked;
        }

        private void Start()
        {
            currencyContainer.OnCurrencyAmountChanged += OnCurrencyAmountChanged;
        }

        private void OnDisable()
        {
            vacuumManager.OnVacuumEquipped -= OnVacuumEquipped;
            hoverPanelInstantiator.OnHoverPanelInstantiated -= OnHoverPanelInstantiated;
            currencyContainer.OnCurrencyAmountChanged -= OnCurrencyAmountChanged;
        }

        private void OnCurrencyAmountChanged(double changedBy, double amount)
        {
            // The buy button is hidden while the card shows the equip button, so there is nothing
            // to refresh.
            if (IsEquipButton()) return;
            SetupBuyButton();
        }

        public void PopulateCard(VacuumId id, DustTypeId requiredDustId, UpgradeItem upgradeItem, GameObject prefab)
        {
            vacuumId = id;
            this.upgradeItem = upgradeItem;
            requiredDustSO = dustManager.GetDustSOById(requiredDustId);
            
            buyButtonScript.SetShopItem(this.upgradeItem);
            
            currencyContainer = currencyManager.GetCurrencyContainer(this.upgradeItem.CurrencyId);
            title.text = this.upgradeItem.Title;
            buyButton.AddAnyClickListener(_ =>
            {
                // Read before Purchase, so the amount deducted below is the one-level price at the
                // moment of the click.
                var cost = this.upgradeItem.GetItemPrice(1);
                var isAffordable = currencyContainer.CurrencyAmount >= cost;
                
                // Stops when the item is still locked though everything else allows buying, or
                // when the player can't pay.
                if (IsLockedButOtherwiseBuyable() || !isAffordable) return;
                if (!this.upgradeItem.Purchase(1, null)) return;
                
                vacuumManager.EquipVacuum(vacuumId);
                currencyContainer.CurrencyAmount -= cost;
            });
            
            equipButton.AddAnyClickListener(_ => vacuumManager.EquipVacuum(vacuumId));

            SetupMeta();
            CreateVacuumPrefab(prefab);
        }

        private void SetRequiredDust()
        {
            // The dust must be in the game and one of the three unlock conditions must hold; a
            // dust in the game but locked, with a locked predecessor and the item not maxed, shows
            // black.
            var hasRequiredDust = DustManager.AllDustTypesOrderedInGame.Contains(requiredDustSO.dustTypeId) 
                                  && (HasRequiredPreviousDustUnlocked() || requiredDustSO.unlocked || upgradeItem.IsMaxLevel);

            requiredDustSpriteStack.sprites = requiredDustSO.sprites;

            if (hasRequiredDust)
            {
                requiredDustSpriteStack.UpdateColors(requiredDustSO);
            }
            else
            {
                requiredDustSpriteStack.UpdateColors(Color.black);
            }
        }

        private void OnVacuumEquipped(VacuumSO vacuum)
        {
            SetupMeta();
        }

        private void SetupMeta()
        {
            ShowVacuumMetaData();
            // Exactly one of the two buttons is active, switched by whether the item is at max
            // level.
            buyButtonGO.SetActive(!IsEquipButton());
            equipButtonGO.SetActive(IsEquipButton());
            SetupBuyButton();
            SetupEquipButton();
            SetRequiredDust();
            buyButtonScript.UpdateRequiredOverlay();
        }

        private void ShowVacuumMetaData()
        {
            // Description and stats show as ??? or ? until the item is unlocked or maxed.
            var meetsRequirements = upgradeItem.Unlocked() || upgradeItem.IsMaxLevel;
            description.text = meetsRequirements ? upgradeItem.Description : "???";

            var vacuum = vacuumManager.GetVacuumById(vacuumId);
            infoTexts[0].text = "Power: " + (meetsRequirements ? vacuum.attractForce.ToString() : "?");
            infoTexts[1].text = "Radius: " + (meetsRequirements ? vacuum.attractRadius.ToString() : "?");
            infoTexts[2].text = "Angle: " + (meetsRequirements ? vacuum.angle + "°" : "?");
            infoTexts[3].text = "Width: " + (meetsRequirements ? vacuum.width.ToString() : "?");
        }

        private void SetupBuyButton()
        {
            var meetsRequirements = upgradeItem.Unlocked();

            price.text = meetsRequirements
                ? NumberNotationManager.Instance.FormatNumber(upgradeItem.BasePrice, "N0")
                : "???";

            var affordable = currencyManager.GetCurrencyContainer(upgradeItem.CurrencyId).CurrencyAmount >= upgradeItem.GetItemPrice(1);
            var available = meetsRequirements && upgradeItem.IsAvailable;

            buyButton.UnityButton.interactable = available && affordable;
            // Availability comes before price: a locked or unavailable vacuum reads Requires
            // previous vacuum even when affordable, and the button is clickable only when
            // available and affordable.
            buyButtonTitle.text = !available ? "Requires previous vacuum" : affordable ? "Buy" : "You can't afford this";
        }

        private void SetupEquipButton()
        {
            var equipped = vacuumManager.EquippedVacuumId == vacuumId;
            equipButtonTitle.text = equipped ? "Equipped" : "Equip";
            // The equipped vacuum's button is disabled so it cannot be equipped again.
            equipButton.UnityButton.interactable = !equipped;
        }

        private void CreateVacuumPrefab(GameObject prefab)
        {
            // A card with no model prefab shows no vacuum.
            if (prefab == null) return;

            var go = Instantiate(prefab, vacuumPrefabHolder);
            go.transform.SetParent(vacuumPrefabHolder);
        }

        private bool IsEquipButton()
        {
            return upgradeItem.IsMaxLevel;
        }

        private bool IsLockedButOtherwiseBuyable()
        {
            // True for an item not yet unlocked that is otherwise available and affordable and
            // whose required dust is unlocked; the buy click then does nothing.
            return !upgradeItem.Unlocked.Invoke() 
                   && upgradeItem.IsAvailable 
                   && currencyContainer.CurrencyAmount >= upgradeItem.GetItemPrice(1) 
                   && requiredDustSO.unlocked;
        }
    }
}
