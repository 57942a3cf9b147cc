// Menu prefabs of the gravity well (prestige), statistics, characters, achievements, the supporter shop and
// its benefits, the offline rewards and the daily reward.
using System.Collections.Generic;
using _Project.Scripts.Features.Achievements.UI;
using _Project.Scripts.Features.DailyReward;
using _Project.Scripts.Features.OfflineRewards;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.Menus.CharacterMenu;
using _Project.Scripts.UIScripts.Menus.InGamePurchases.IGPBenefitsMenu;
using _Project.Scripts.UIScripts.Menus.InGamePurchases.IGPShop;
using _Project.Scripts.UIScripts.Menus.PrestigeMenu;
using _Project.Scripts.UIScripts.Menus.StatisticsMenu;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace IdleGame.Example
{
    internal static partial class Menus
    {
        /// <summary>
        /// The prefab's AnimatedWellEntity is pointed at its own child Image showing the given
        /// sprite; the gravity well uses it for both its lumps and its tokens.
        /// </summary>
        static GameObject WellEntity(string name, string sprite)
        {
            var entity = Kit.Prefab(name);
            entity.AddComponent<AnimatedWellEntity>().Set("image", Kit.Image(entity.transform, "Image", sprite));
            return entity;
        }

        /// <summary>The gravity well: how many tokens a prestige gives, and the prestige button with its animation.</summary>
        static void GravityWell(GameObject root)
        {
            Kit.Text(root, "Title", "Gravity Well");
            // The money sprite is loaded once and handed to both the prestige controller and the
            // animation controller.
            var money = Resources.Load<Sprite>("Currencies/Money");
            var overlay = Kit.Node("PrestigeOverlay", root);
            Kit.Image(overlay.transform, "Shade");
            var animator = overlay.AddComponent<Animator>();
            // The overlay is saved inactive, so each instance starts with the shade and its
            // Animator hidden; no animator controller is assigned here.
            overlay.SetActive(false);
            var menu = root.AddComponent<PrestigeMenuController>();
            menu.Set("prestigeText", Kit.Text(root, "PrestigeText")).Set("prestigeNextTokenText", Kit.Text(root, "NextTokenText"))
                .Set("gravityWellImage", Kit.Image(root.transform, "GravityWellImage", "GravityWell/Well"))
                .Set("gravityWellAnimationImage", Kit.Image(root.transform, "GravityWellAnimation", "GravityWell/Animation"))
                .Set("overlay", overlay).Set("animator", animator)
                .Set("dustLumpPrefab", WellEntity("WellLump", "GravityWell/Lump"))
                .Set("tokenPrefab", WellEntity("WellToken", "Currencies/CompressedDustTokens"))
                .Set("prefabHolder", Kit.Node("WellEntities", root).transform).Set("moneySprite", money);
            // Set returns the animation controller, so animationHolder is assigned on that same
            // component.
            root.AddComponent<GravityWellUIAnimationController>().Set("moneySprite", money)
                .animationHolder = Kit.Node("WellAnimation", root).transform;
            Kit.Button(root, "PrestigeButton", "Prestige", menu.OnPrestigeButtonPressed);
        }

        static void Statistics(GameObject root)
        {
            Kit.Text(root, "Title", "Statistics");
            // The spacer prefab only carries a LayoutElement and is handed to the statistics menu
            // with its content node.
            var spacer = Kit.Prefab("Spacer");
            spacer.AddComponent<LayoutElement>();
            var menu = root.AddComponent<StatisticsMenuController>();
            menu.statisticsContainer = Content(root);
            menu.spacer = spacer;
        }

        static void Skins(GameObject root)
        {
            Kit.Text(root, "Title", "Characters");
            var row = Kit.Prefab("CharacterRow");
            // The row component is added by type name, which here matches the prefab's name.
            var character = row.Add("CharacterRow");
            character.Set("spriteStack", Kit.Node("SpriteStack", row).AddComponent<SpriteStack>()).Set("title", Kit.Text(row, "Title"))
                .Set("useButton", Kit.Button(row, "UseButton", "Use", Kit.Call(character, "OnClick")));
            var menu = root.AddComponent<CharacterMenuController>();
            menu.content = Content(root);
            menu.rowPrefab = row;
        }

        /// <summary>The achievements: rows of entries; a click on an entry claims its tokens, hovering shows details.</summary>
        static void Achievements(GameObject root)
        {
            Kit.Text(root, "Title", "Achievements");
            var hover = Kit.Prefab("AchievementHoverPanel");
            // The hover panel gets its own Canvas, so it is a separate canvas wherever it is
            // spawned.
            hover.AddComponent<Canvas>();
            var panel = hover.AddComponent<AchievementHoverPanelController>();
            // The claim button inside the panel calls the panel's own handler; its label text is
            // added as a child below.
            var claim = Kit.Button(hover, "ClaimButton", null, panel.OnClaimButtonClicked);
            panel.Set("title", Kit.Text(hover, "Title")).Set("description", Kit.Text(hover, "Description"))
                .Set("levelInfo", Kit.Text(hover, "LevelInfo")).Set("slider", Kit.Slider(hover.transform, "Progress"))
                .Set("claimText", Kit.Text(claim.transform, "ClaimText")).Set("claimButton", claim);

            var entry = Kit.Prefab("AchievementEntry");
            // The entry's Image is kept as background, which the controller switches between the
            // golden and the normal sprite set just below.
            var background = entry.AddComponent<Image>();
            var entryHover = entry.AddComponent<HoverPanelInstantiator>();
            entryHover.panelPrefab = hover;
            var controller = entry.AddComponent<AchievementMenuEntryController>();
            controller.Set("icon", Kit.Image(entry.transform, "Icon")).Set("slider", Kit.Slider(entry.transform, "Progress"))
                .Set("hoverPanelInstantiator", entryHover).Set("background", background)
                .Set("goldenBackground", Resources.Load<Sprite>("Achievements/GoldenBackground"))
                .Set("normalBackground", Resources.Load<Sprite>("Achievements/Background"))
                .Set("tokenIcon", Kit.Image(entry.transform, "TokenIcon", "Currencies/VacuumTokens").gameObject);
            entry.AddComponent<Button>().OnClick(controller.OnClicked);

            var menu = root.AddComponent<AchievementMenuController>();
            menu.content = Content(root);
            // The row prefab is empty; rows only hold entries built from entryPrefab.
            menu.rowPrefab = Kit.Prefab("AchievementRow");
            menu.entryPrefab = entry;
        }

        /// <summary>The supporter shop: the two DLC packs (buy, check) and the four token packs.</summary>
        static void IGPShop(GameObject root)
        {
            Kit.Text(root, "Title", "Supporter Shop");
            var shop = root.AddComponent<IGPShopController>();
            // Two pack cards, one per (shop item id, node name) pair; each card's Buy and Check
            // buttons call that card's own handlers.
            foreach (var (id, name) in new[] { (IGPShopItemId.VacuumEnthusiast, "EnthusiastPack"), (IGPShopItemId.VacuumExpert, "ExpertPack") })
            {
                var card = Kit.Node(name, root);
                var pack = card.AddComponent<IGPPackCardController>();
                pack.Set("packId", id)
                    .Set("buyButton", Kit.Button(card, "BuyPackButton", "Buy", pack.OnBuyButtonClicked))
                    .Set("checkButton", Kit.Button(card, "CheckPackButton", "Check", pack.OnCheckButtonClicked));
            }
            for (var i = 1; i <= 4; i++)
            {
                var card = Kit.Node("TokenPack" + i, root);
                Kit.Text(card, "Title");
                // The item id is parsed from the name "VacuumTokens" + i, giving VacuumTokens1 to
                // VacuumTokens4; Enum.Parse throws ArgumentException if any of those names is
                // absent from IGPShopItemId.
                var tokens = card.AddComponent<VacuumTokenCard>().Set("shopItemId", (IGPShopItemId)System.Enum.Parse(typeof(IGPShopItemId), "VacuumTokens" + i));
                Kit.Button(card, "BuyTokensButton", "Buy", tokens.OnButtonClickedHandler);
            }
            // Benefits opens the benefits menu, and that menu's Packs button returns here, so the
            // two menus point at each other.
            Kit.Button(root, "BenefitsButton", "Benefits").OnClick<MenuSO>(shop.OnBenefitsButtonClicked, Data.Menu("IGPBenefits"));
        }

        static void IGPBenefits(GameObject root)
        {
            Kit.Text(root, "Title", "Supporter Benefits");
            var row = Kit.Prefab("BenefitRow");
            Kit.Node("SpriteStack", Kit.Node("IconContainer", row)).AddComponent<SpriteStack>();
            Kit.Text(row, "Title");
            Kit.Text(row, "Description");
            var pack = Kit.Node("PackTypeContainer", row);
            Kit.Node("SpriteStack", pack).AddComponent<SpriteStack>();
            // The hover sits under the pack container, so the pack panel opens from the pack icon.
            var packHover = Kit.Node("PackHover", pack).AddComponent<HoverPanelInstantiator>();
            packHover.panelPrefab = Prefabs.HoverPanel;
            Kit.Text(row, "UnlockedIndicator");
            var benefitRow = row.AddComponent<IGPBenefitRowController>();
            // Both pack ids map to the same hover panel prefab.
            benefitRow.hoverPanelPrefabs = new List<IdObject<IGPShopItemId, GameObject>>
            {
                new(IGPShopItemId.VacuumEnthusiast, Prefabs.HoverPanel), new(IGPShopItemId.VacuumExpert, Prefabs.HoverPanel)
            };
            var menu = root.AddComponent<IGPBenefitMenuController>();
            // The benefit row prefab is assigned directly, under rowPf rather than rowPrefab.
            menu.rowPf = row;
            menu.contentContainer = Content(root);
            Kit.Button(root, "PacksButton", "Packs").OnClick<MenuSO>(menu.OnPacksButtonClicked, Data.Menu("IGPShop"));
        }

        static void OfflineRewards(GameObject root)
        {
            Kit.Text(root, "Title", "Welcome back!");
            // Only two text fields are wired; the controller fills the time away and the rewards.
            root.AddComponent<OfflineRewardsMenuController>().Set("timeAwayText", Kit.Text(root, "TimeAway"))
                .Set("rewardsText", Kit.Text(root, "Rewards"));
        }

        static void DailyReward(GameObject root)
        {
            Kit.Text(root, "Title", "Daily Reward");
            // Set returns the controller, so its claim handler can be wired straight after.
            var menu = root.AddComponent<DailyRewardMenuController>().Set("tokenAmountText", Kit.Text(root, "TokenAmount"));
            Kit.Button(root, "ClaimRewardButton", "Claim", menu.OnClaimButtonClicked);
        }
    }
}
