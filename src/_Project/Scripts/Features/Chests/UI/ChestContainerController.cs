/*
 * Drives one chest panel for the ChestId set in the inspector. It shows the stored and maximum
 * counts, opens a stored chest, and buys a chest for a fixed vacuum-token price per type. The
 * buttons are refreshed after its own actions, when a chest is collected, when any chest shop item
 * is bought, and when the panel is re-enabled. Hovering the panel fills a tooltip with each loot
 * entry's chance taken from ChestRewards.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Chests.UI
{
    public class ChestContainerController : MonoBehaviour
    {
        /// <summary>
        /// Both prices are in vacuum tokens.
        /// </summary>
        public const int CommonChestPrice = 10;
        public const int GoldenChestPrice = 100;

        [Header("Chest Info")] [SerializeField]
        private ChestId chestId;

        [SerializeField] private Sprite chestSprite;

        [Header("UI")] [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI storedCount;
        [SerializeField] private Image chestImage;
        [SerializeField] private Button openButton;
        [SerializeField] private Button buyButton;
        [SerializeField] private TextMeshProUGUI buyButtonPrice;

        [SerializeField] private HoverPanelInstantiator hoverPanelInstantiator;

        private ChestManager chestManager;
        private ChestRewards chestRewards;
        private ICurrencyContainer vacuumTokensCurrencyContainer;

        private void Awake()
        {
            // An unset id, a missing sprite, or an id that Price does not handle all throw here,
            // so a misconfigured panel fails when it loads.
            if (chestId == ChestId.Unknown) throw new Exception("ChestId is Unknown");
            if (chestSprite == null) throw new Exception("ChestSprite is null");

            try
            {
                Price();
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new Exception("ChestId is Unknown");
            }
        }

        private void OnEnable()
        {
            // The first OnEnable runs before Start has found ChestManager, so the first refresh is
            // left to Start.
            if (chestManager == null) return;
            UpdateButtonMeta();
        }

        private void Start()
        {
            chestManager = FindObjectOfType<ChestManager>();
            chestRewards = FindObjectOfType<ChestRewards>();
            chestManager.OnChestCollected += OnChestCollected;
            vacuumTokensCurrencyContainer = FindObjectOfType<CurrencyManager>()
                .GetCurrencyContainer(CurrencyId.VacuumTokens);
            openButton.onClick.AddListener(OnOpenChest);
            buyButton.onClick.AddListener(OnBuyChest);

            UpdateButtonMeta();

            // ShopItem.OnItemPurchased is static, so OnDestroy must remove this handler for the
            // subscription to end with the component.
            ShopItem.OnItemPurchased += OnItemPurchased;
            hoverPanelInstantiator.OnHoverPanelInstantiated += OnHoverPanelInstantiated;
        }

        private void OnDestroy()
        {
            chestManager.OnChestCollected -= OnChestCollected;
            openButton.onClick.RemoveListener(OnOpenChest);
            buyButton.onClick.RemoveListener(OnBuyChest);
            ShopItem.OnItemPurchased -= OnItemPurchased;
            hoverPanelInstantiator.OnHoverPanelInstantiated -= OnHoverPanelInstantiated;
        }

        private void OnHoverPanelInstantiated(GameObject hoverPanel)
        {
            // The tooltip text goes into the first TextMeshProUGUI under the hover panel.
            var tooltipText = hoverPanel.GetComponentInChildren<TextMeshProUGUI>();
            var lootTable = chestRewards.LootTables[chestId];

            var tooltip = "";
            foreach (var lootTableEntry in lootTable)
            {
                // Percentage is a fraction of the total weight, so it is multiplied by 100 for
                // display, e.g. 0.1 becomes 10.
                tooltip += $"{lootTableEntry.Name}: {lootTableEntry.Percentage * 100}%\n";
            }

            tooltipText.text = tooltip;
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            if (id is not ChestShopItemId) return;

            UpdateButtonMeta();
        }

        private void UpdateButtonMeta()
        {
            storedCount.text =
                $"Stored {chestManager.GetStoredChestCount(chestId)} / {chestManager.GetMaxChestCount(chestId)}";

            // Open is enabled only while at least one chest is stored.
            openButton.interactable = chestManager.GetStoredChestCount(chestId) > 0;
            // Buy is enabled only when the balance covers the price; the storage maximum shown
            // above is not part of this check.
            buyButton.interactable = vacuumTokensCurrencyContainer.CurrencyAmount >= Price();
        }

        private void OnOpenChest()
        {
            // The stored count is checked again at click time rather than relying on the button
            // state.
            if (chestManager.GetStoredChestCount(chestId) <= 0) return;

            chestManager.OpenChest(chestId);


            UpdateButtonMeta();
        }

        private void OnChestCollected(ChestId chestId)
        {
            // Update the button state when a chest is collected
            UpdateButtonMeta();
        }

        private void OnBuyChest()
        {
            // For example, a golden chest needs 100 tokens, so with 99 the click does nothing.
            // AddChest raises OnChestCollected, which refreshes the buttons before the tokens are
            // taken, so the final refresh is the one that shows the new balance.
            if (vacuumTokensCurrencyContainer.CurrencyAmount < Price()) return;

            chestManager.AddChest(chestId);
            vacuumTokensCurrencyContainer.CurrencyAmount -= Price();

            UpdateButtonMeta();
        }

        /// <summary>
        /// Throws for any id other than Common or Golden, and Awake turns that into its own error.
        /// </summary>
        private int Price()
        {
            return chestId switch
            {
                ChestId.Common => CommonChestPrice,
                ChestId.Golden => GoldenChestPrice,
                ChestId.Unknown => throw new ArgumentOutOfRangeException(),
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// Gives an editor preview of the title, sprite and price. For Unknown it shows ??? so that
        /// Price is not called and does not throw.
        /// </summary>
        private void OnValidate()
        {
            title.text = chestId.PrettyString() + " Chest";
            chestImage.sprite = chestSprite;
            buyButtonPrice.text = chestId == ChestId.Unknown ? "???" : $"{Price()}";
        }
    }
}
