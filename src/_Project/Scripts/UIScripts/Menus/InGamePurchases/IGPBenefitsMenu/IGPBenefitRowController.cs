/*
 * Shows one benefit in the benefits menu. Awake locates its child widgets by fixed child names and
 * finds the scene's IGPShopManager, and SetBenefit fills them from a BenefitModel, deciding locked
 * or unlocked from which pack the player owns. Enabling the row again re-applies the stored model,
 * so the lock state follows purchases made in the meantime. The menu controller also reads and
 * sets the title width to align columns across rows.
 */
using System.Collections.Generic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.InGamePurchases.IGPBenefitsMenu
{
    public class IGPBenefitRowController : MonoBehaviour
    {
        public List<IdSpriteWrapper<IGPShopItemId>> packIcons;
        public List<IdObject<IGPShopItemId, GameObject>> hoverPanelPrefabs;

        private SpriteStack iconSpriteStack;
        private Transform titleTransform;
        private TextMeshProUGUI title;
        private TextMeshProUGUI description;
        private SpriteStack packTypeSpriteStack;
        private TextMeshProUGUI unlockedIndicator;
        private HoverPanelInstantiator packTypeHover;
        private IGPShopManager igpShopManager;

        private BenefitModel benefit;

        private void Awake()
        {
            iconSpriteStack = transform.Find("IconContainer").GetComponentInChildren<SpriteStack>();
            titleTransform = transform.Find("Title");
            title = titleTransform.GetComponent<TextMeshProUGUI>();
            description = transform.Find("Description").GetComponent<TextMeshProUGUI>();
            Transform packTypeContainer = transform.Find("PackTypeContainer");
            packTypeSpriteStack = packTypeContainer.GetComponentInChildren<SpriteStack>();
            packTypeHover = packTypeContainer.GetComponentInChildren<HoverPanelInstantiator>();
            unlockedIndicator = transform.Find("UnlockedIndicator").GetComponent<TextMeshProUGUI>();

            igpShopManager = FindObjectOfType<IGPShopManager>();
        }

        private void OnEnable()
        {
            SetBenefit(benefit);
        }

        public void SetBenefit(BenefitModel benefit)
        {
            this.benefit = benefit;
            // Unlocked is written back into the shared model: it is true only for a
            // VacuumEnthusiast benefit when the enthusiast pack is owned, or a VacuumExpert
            // benefit when the expert pack is owned, so owning only the expert pack leaves
            // enthusiast benefits locked.
            benefit.Unlocked = (benefit.PackId == IGPShopItemId.VacuumEnthusiast && igpShopManager.HasEnthusiastPack) ||
                               (benefit.PackId == IGPShopItemId.VacuumExpert && igpShopManager.HasExpertPack);
            
            title.text = benefit.Title;
            description.text = benefit.Description;
            unlockedIndicator.text = benefit.Unlocked ? "Unlocked" : "Locked";
            unlockedIndicator.color = benefit.Unlocked ? Color.green : Color.red;

            iconSpriteStack.sprites = benefit.Icon;
            iconSpriteStack.ShowStack();

            // Any pack id other than VacuumEnthusiast is treated as VacuumExpert when picking the
            // pack icon and hover panel; a missing entry leaves the sprites or prefab null.
            var isEnthusiastPack = benefit.PackId == IGPShopItemId.VacuumEnthusiast;
            packTypeSpriteStack.sprites = packIcons.Find(idSpriteWrapper =>
                    idSpriteWrapper.id == (isEnthusiastPack ? IGPShopItemId.VacuumEnthusiast : IGPShopItemId.VacuumExpert))
                ?.sprites;
            packTypeSpriteStack.ShowStack();

            packTypeHover.panelPrefab = hoverPanelPrefabs.Find(idObject =>
                    idObject.id == (isEnthusiastPack ? IGPShopItemId.VacuumEnthusiast : IGPShopItemId.VacuumExpert))
                ?.obj;
        }

        public float GetTitleWidth()
        {
            return titleTransform.GetComponent<RectTransform>().rect.width;
        }

        public void SetTitleWidth(float width)
        {
            // A fixed preferred width with no flexible width makes the parent layout give this
            // title exactly the shared width.
            LayoutElement layoutElement = titleTransform.gameObject.AddComponent<LayoutElement>();
            layoutElement.preferredWidth = width;
            layoutElement.flexibleWidth = 0;
        }
    }
}
