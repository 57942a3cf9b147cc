// Menu prefabs of locations and managers: the location shop (rows with their dust and manager mini cards),
// the manager menu (hire, slots, location slots, owned cards) and the merge menu.
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Managers.UI;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.Menus.LocationsMenu;
using _Project.Scripts.UIScripts.SpriteUtil;
using UnityEngine;
using UnityEngine.UI;

namespace IdleGame.Example
{
    internal static partial class Menus
    {
        /// <summary>
        /// These are properties, so each read calls Resources.Load again; nothing is loaded until a
        /// card builder runs, and every card built reads all three.
        /// </summary>
        static Sprite GoldStar => Resources.Load<Sprite>("Managers/GoldStar");
        static Sprite WhiteStar => Resources.Load<Sprite>("Managers/WhiteStar");
        static Sprite Face => Resources.Load<Sprite>("Managers/FaceSilhouette");

        /// <summary>
        /// Each caller gets its own "Stars" node under the given parent.
        /// </summary>
        static List<Image> Stars(GameObject parent)
        {
            var stars = Kit.Node("Stars", parent);
            // Range(1, 6) gives 1 through 6, so the list holds Star1..Star6 in that order, index 0
            // being Star1.
            return Enumerable.Range(1, 6).Select(i => Kit.Image(stars.transform, "Star" + i)).ToList();
        }

        static void LocationShop(GameObject root)
        {
            Kit.Text(root, "Title", "Locations");
            var menu = root.AddComponent<LocationsMenuController>();
            // The row prefab is built once per Build and shared by every location row the menu
            // creates.
            menu.rowPrefab = LocationRow();
            menu.content = Content(root);
        }

        /// <summary>A location: icon, name, its dust, two manager slots, and a buy (later teleport) button.</summary>
        static GameObject LocationRow()
        {
            var row = Kit.Prefab("LocationRow");
            // The location icon is a SpriteStack nested two levels deep, under ImageContainer.
            Kit.Node("SpriteStack", Kit.Node("ImageContainer", row)).AddComponent<SpriteStack>();
            var info = Kit.Node("InformationVGroup", row);
            Kit.Text(info, "Title");
            Kit.Text(info, "Description");
            Kit.Node("LocationHighlights", row);
            // The buy button is built by hand: a vertical layout with AmountText on top and an
            // HGroup below holding the price and a currency sprite stack.
            var buy = Kit.Node("BuyButton", row);
            buy.AddComponent<Image>();
            buy.AddComponent<Button>();
            buy.AddComponent<MultiClickButton>();
            buy.AddComponent<VerticalLayoutGroup>();
            Kit.Text(buy, "AmountText", "Buy");
            var group = Kit.Node("HGroup", buy);
            Kit.Text(group, "PriceText");
            Kit.Node("SpriteStack", group).AddComponent<SpriteStack>();
            // The row's stack prefab is the SpriteStack component of Prefabs.SpriteStackItem, and
            // MiniCard builds the row's two manager slots, numbered 1 and 2.
            row.AddComponent<LocationsRowController>()
                .Set("spriteStackPf", Prefabs.SpriteStackItem.GetComponent<SpriteStack>())
                .Set("singleLineHoverPanelPf", Prefabs.SingleLineHoverPanel)
                .Set("managerMiniCardController1", MiniCard(row, 1))
                .Set("managerMiniCardController2", MiniCard(row, 2));
            return row;
        }

        static ManagerMiniCardController MiniCard(GameObject row, int slot)
        {
            // The slot number becomes part of the node name and is also stored on the card below.
            var go = Kit.Node("ManagerSlot" + slot, row);
            go.AddComponent<Image>();
            var hover = go.AddComponent<HoverPanelInstantiator>();
            hover.panelPrefab = Prefabs.HoverPanel;
            // The locked overlay is a child of the slot, drawn over it and handed to the card as
            // lockedOverlay.
            var locked = Kit.Node("Locked", go);
            Kit.Text(locked, "Text", "Locked");
            var card = go.AddComponent<ManagerMiniCardController>().Set("icon", Kit.Image(go.transform, "Icon"))
                .Set("goldStar", GoldStar).Set("whiteStar", WhiteStar).Set("faceSilhouette", Face)
                .Set("hoverPanelInstantiator", hover).Set("stars", Stars(go)).Set("slot", slot).Set("lockedOverlay", locked);
            // A click passes the ManagerShop menu data to the card's OnClick.
            go.AddComponent<Button>().OnClick<MenuSO>(card.OnClick, Data.Menu("ManagerShop"));
            return card;
        }

        /// <summary>
        /// A manager's card: a click assigns or unassigns it; upgrade opens the merge menu; delete asks first (not on the
        /// manager menu's two location slots, whose deletion the menu does not follow).
        /// </summary>
        static ManagerCard ManagerCardParts(GameObject go, bool delete = true)
        {
            // The Image on the card root is the graphic that the Button added at the end draws
            // with and receives clicks through.
            go.AddComponent<Image>();
            var card = go.AddComponent<ManagerCard>();
            var primary = Kit.Text(go, "PrimaryEffect");
            var secondary = Kit.Text(go, "SecondaryEffect");
            // Each effect text carries its own single-line hover instantiator, so the two effects
            // show separate panels.
            var primaryHover = primary.gameObject.AddComponent<SingleLineHoverPanelInstantiator>();
            primaryHover.panelPrefab = Prefabs.SingleLineHoverPanel;
            var secondaryHover = secondary.gameObject.AddComponent<SingleLineHoverPanelInstantiator>();
            secondaryHover.panelPrefab = Prefabs.SingleLineHoverPanel;
            var upgrade = Kit.Button(go, "UpgradeManagerButton", "Merge");
            // The merge button passes the merge menu's data to the card's handler.
            upgrade.OnClick<MenuSO>(card.OnUpgradeButtonClicked, Data.Menu("ManagerMergeMenu"));
            // With delete off the button is never created; the click is wired straight to the card
            // and no field keeps the button.
            if (delete) Kit.Button(go, "DeleteManagerButton", "Delete", card.OnDeleteButtonClicked);
            var selected = Kit.Image(go.transform, "Selected");
            selected.gameObject.SetActive(false);   // shown only for the merge menu's selection
            card.Set("managerName", Kit.Text(go, "Name")).Set("upgradeButton", upgrade)
                .Set("icon", Kit.Image(go.transform, "Icon")).Set("currentLocation", Kit.Image(go.transform, "Location"))
                .Set("stars", Stars(go)).Set("goldStar", GoldStar).Set("whiteStar", WhiteStar).Set("faceSilhouette", Face)
                .Set("primaryEffect", primary).Set("primaryEffectHoverPanel", primaryHover)
                .Set("secondaryEffect", secondary).Set("secondaryEffectHoverPanel", secondaryHover)
                .Set("selectedOverlay", selected);
            // The Button goes on the card root, so a click anywhere on the card not caught by a
            // child button reaches OnCardClicked.
            go.AddComponent<Button>().OnClick(card.OnCardClicked);
            return card;
        }

        /// <summary>
        /// Set by ManagerShop and read by ManagerMergeMenu, so both menus share one card prefab and
        /// one row prefab object; they hold null until ManagerShop first runs.
        /// </summary>
        static ManagerCard cardPrefab;
        static GameObject cardRowPrefab;

        static void ManagerShop(GameObject root)
        {
            Kit.Text(root, "Title", "Managers");
            // The shared card keeps its delete button; only the two location-slot cards below drop
            // it.
            cardPrefab = ManagerCardParts(Kit.Prefab("ManagerCard"));
            cardRowPrefab = Kit.Prefab("ManagerCardRow");
            var menu = root.AddComponent<ManagerMenuController>();
            var location = Kit.Node("Location", root);
            // The second slot's overlay carries a fixed hint; the menu decides when it shows.
            var slot2Locked = Kit.Node("Slot2Locked", root);
            Kit.Text(slot2Locked, "Text", "Buy the Extra Manager Slot in the Golden Vacuum Shop");
            // Two cards per row in this menu; the merge menu shares the same prefabs but lays out
            // four.
            menu.Set("cardContainer", Kit.Node("Cards", root))
                .Set("currentManagerAtLocationCardSlot1", ManagerCardParts(Kit.Node("Slot1Card", root), delete: false))
                .Set("currentManagerAtLocationCardSlot2", ManagerCardParts(Kit.Node("Slot2Card", root), delete: false))
                .Set("slot2LockedOverlay", slot2Locked).Set("cardPrefab", cardPrefab).Set("cardRowPrefab", cardRowPrefab)
                .Set("cardsPerRow", 2)
                .Set("locationName", Kit.Text(location, "LocationName")).Set("locationIcon", Kit.Image(location.transform, "LocationIcon"))
                .Set("slotsCountText", Kit.Text(root, "SlotsCount")).Set("slotCostText", Kit.Text(root, "SlotCost"))
                .Set("schoolManagerPriceText", Kit.Text(Kit.Button(root, "HireSchoolButton", null, menu.OnHireHighSchool).transform, "Price"))
                .Set("universityManagerPriceText", Kit.Text(Kit.Button(root, "HireUniversityButton", null, menu.OnHireUniversity).transform, "Price"))
                .Set("academyManagerPriceText", Kit.Text(Kit.Button(root, "HireAcademyButton", null, menu.OnHireAcademy).transform, "Price"));
            Kit.Button(root, "BuySlotButton", "Buy slot", menu.OnBuySlot);
            Kit.Button(location, "LocationLeftButton", "<", menu.OnLocationScrollLeft);
            Kit.Button(location, "LocationRightButton", ">", menu.OnLocationScrollRight);
            // Opens the merge menu by passing its data to the controller's handler.
            Kit.Button(root, "MergeManagersButton", "Merge").OnClick<MenuSO>(menu.OnMergeButtonClicked, Data.Menu("ManagerMergeMenu"));
        }

        static void ManagerMergeMenu(GameObject root)
        {
            // The title states the merge rule: three managers with the same number of stars.
            Kit.Text(root, "Title", "Merge three managers of the same stars");
            var menu = root.AddComponent<ManagerMergeMenuController>();
            var merge = Kit.Button(root, "MergeButton", "Merge");
            // Merge and Back both pass the ManagerShop menu data, so either one leads back to the
            // manager menu.
            merge.OnClick<MenuSO>(menu.OnMergeButtonClicked, Data.Menu("ManagerShop"));
            Kit.Button(root, "BackButton", "Back").OnClick<MenuSO>(menu.OnBackButtonClicked, Data.Menu("ManagerShop"));
            menu.Set("cardContainer", Kit.Node("Cards", root)).Set("cardPrefab", cardPrefab).Set("cardRowPrefab", cardRowPrefab)
                .Set("cardsPerRow", 4).Set("primaryManager", ManagerCardParts(Kit.Node("PrimaryCard", root)))
                .Set("mergeButton", merge);
        }
    }
}
