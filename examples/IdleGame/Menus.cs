// The menu prefabs (MenuSO.Prefab, at Resources "Menus/Prefabs/<menu id>"): all registered first, empty, so
// that menu data naming them can be read while their contents are built; each menu's content has its own
// builder. Shop menus are here; the others are in Menus*.cs.
using System.Collections.Generic;
using _Project.Scripts.Features.Chests.UI;
using _Project.Scripts.Features.ShopAutomation.UI;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.UIScripts.Menus.DustDepositShop;
using _Project.Scripts.UIScripts.Menus.UpgradeMenus;
using _Project.Scripts.UIScripts.Menus.VacuumShop;
using _Project.Scripts.UIScripts.SpriteUtil;
using UnityEngine;
using UnityEngine.UI;

namespace IdleGame.Example
{
    internal static partial class Menus
    {
        /// <summary>
        /// Every id here gets an empty root in Build's first pass, and Build's second pass reads
        /// each root back through the indexer, so an id used there but missing here throws
        /// KeyNotFoundException; an id listed here but never built stays an empty panel.
        /// </summary>
        static readonly string[] Ids =
        {
            "DustMenu", "VacuumShop", "AVAShop", "GravityWell", "PrestigeShop", "LocationShop", "ManagerShop",
            "ManagerMergeMenu", "ChestShop", "ShopAutomationShop", "PremiumShop", "IGPShop", "IGPBenefits",
            "Settings", "Statistics", "Skins", "Achievements", "OfflineRewards", "DustDepositShop", "DailyReward"
        };

        /// <summary>
        /// Roots of the current Build run, keyed by menu id; it is static, so it outlives the call.
        /// </summary>
        static readonly Dictionary<string, GameObject> roots = new();

        public static void Build()
        {
            // Starting from an empty map means every entry the builders below read was created by
            // this run's Root calls.
            roots.Clear();
            // All roots exist before any content is built, so a builder may point at another
            // menu's data before that menu is filled: LocationShop (run before ManagerShop)
            // already wires its mini cards to Data.Menu("ManagerShop").
            foreach (var id in Ids) roots[id] = Root(id);
            DustMenu(roots["DustMenu"]);
            AVAShop(roots["AVAShop"]);
            PremiumShop(roots["PremiumShop"]);
            PrestigeShop(roots["PrestigeShop"]);
            ChestShop(roots["ChestShop"]);
            ShopAutomationShop(roots["ShopAutomationShop"]);
            VacuumShop(roots["VacuumShop"]);
            LocationShop(roots["LocationShop"]);
            // ManagerShop must stay ahead of ManagerMergeMenu: it assigns the static cardPrefab
            // and cardRowPrefab that the merge menu hands on, and in the other order the merge
            // menu would read them before this run sets them.
            ManagerShop(roots["ManagerShop"]);
            ManagerMergeMenu(roots["ManagerMergeMenu"]);
            GravityWell(roots["GravityWell"]);
            Statistics(roots["Statistics"]);
            Skins(roots["Skins"]);
            Achievements(roots["Achievements"]);
            IGPShop(roots["IGPShop"]);
            IGPBenefits(roots["IGPBenefits"]);
            OfflineRewards(roots["OfflineRewards"]);
            DustDepositShop(roots["DustDepositShop"]);
            DailyReward(roots["DailyReward"]);
            Settings(roots["Settings"]);
        }

        /// <summary>A menu panel: closes on Escape and on a click outside it.</summary>
        static GameObject Root(string id)
        {
            // The Image makes the panel a UI Graphic, which by default receives raycasts over its
            // whole area.
            var root = Kit.Prefab(id, Data.MenuPrefabPath(id));
            root.AddComponent<Image>();
            root.AddComponent<EscapeClose>();
            root.AddComponent<CloseOnContextLoss>();
            return root;
        }

        /// <summary>
        /// Each call adds a new child node, so building two contents under one root needs distinct
        /// names; every caller here keeps the default "Content".
        /// </summary>
        static Transform Content(GameObject root, string name = "Content") => Kit.Node(name, root).transform;

        // ---- shop menus: UpgradeMenu<TRow> with a row prefab and a content to fill ----

        static void UpgradeMenu<T>(T menu, GameObject root, GameObject rowPrefab) where T : Component
        {
            // The row prefab and content are set by field name, so any menu type passed in must
            // declare serialized fields called "rowPrefab" and "content"; this is what lets
            // unrelated controllers (dust, AVA, premium, prestige, chest, shop bots) share it.
            menu.Set("rowPrefab", rowPrefab).Set("content", Content(root));
        }

        static void DustMenu(GameObject root)
        {
            Kit.Text(root, "Title", "Dust Shop");
            var menu = root.AddComponent<DustUpgradeMenu>();
            UpgradeMenu(menu, root, Prefabs.UpgradeRow);
            // The tab prefab is built fresh for each Build and handed to the menu, which owns
            // making one tab per dust.
            menu.dustTabItemPrefab = DustTab();
            menu.tabs = Kit.Node("Tabs", root).transform;
            // Percentages is switched on for this shop's bulk buying; PremiumShop's BulkBuyMenu
            // leaves the field at its default.
            root.AddComponent<BulkBuyMenu>().Set("Percentages", true);
        }

        /// <summary>One tab of the dust shop per unlocked dust (tinted stack, key label, a click opens that dust).</summary>
        static GameObject DustTab()
        {
            // Unlike Root, this prefab gets no resource path, only a name.
            var tab = Kit.Prefab("DustTab");
            tab.AddComponent<Image>();
            tab.AddComponent<Button>();
            // The tab's stack takes its sprites from the lump stack asset at Data.DustLumpStack;
            // the tint mentioned above is not set here.
            Kit.Node("SpriteStack", tab).AddComponent<SpriteStack>().sprites = Kit.Load<_Project.Scripts.ScriptableObjects.SpriteStackSO>(Data.DustLumpStack).sprites;
            Prefabs.HotkeyLabel(tab.transform);
            return tab;
        }

        static void AVAShop(GameObject root)
        {
            Kit.Text(root, "Title", "AVA Shop");
            // The component is added by its type name rather than a type reference; since
            // UpgradeMenu requires a Component, whatever Add returns is passed straight on.
            UpgradeMenu(root.Add("AVAUpgradeMenu"), root, Prefabs.UpgradeRow);
            root.AddComponent<BulkBuyMenu>().Set("Percentages", true);
        }

        static void PremiumShop(GameObject root)
        {
            Kit.Text(root, "Title", "Golden Vacuum Shop");
            UpgradeMenu(root.AddComponent<PremiumShopController>(), root, Prefabs.UpgradeRow);
            // No Percentages here, unlike the dust, AVA and prestige shops.
            root.AddComponent<BulkBuyMenu>();
        }

        static void PrestigeShop(GameObject root)
        {
            Kit.Text(root, "Title", "Prestige Shop");
            UpgradeMenu(root.AddComponent<PrestigeShopController>(), root, Prefabs.UpgradeRow);
            root.AddComponent<BulkBuyMenu>().Set("Percentages", true);
        }

        static void ChestShop(GameObject root)
        {
            Kit.Text(root, "Title", "Chests");
            // Two chest containers, one per (id, node name) pair; adding a chest kind here needs a
            // matching price branch below and a sprite under "Chests/".
            foreach (var (id, name) in new[] { (ChestId.Common, "CommonChest"), (ChestId.Golden, "GoldenChest") })
            {
                var go = Kit.Node(name, root);
                var container = go.AddComponent<ChestContainerController>();
                var hover = Kit.Node("LootInfo", go).AddComponent<HoverPanelInstantiator>();
                hover.panelPrefab = Prefabs.HoverPanel;
                var buy = Kit.Button(go, "BuyChestButton", "Buy");
                // The same "Chests/" + id path feeds both the chestSprite field and the visible
                // ChestImage; the price label is filled once here from the static price for the
                // chest's kind, so it shows that constant as it is when the prefab is built.
                container.Set("chestId", id).Set("chestSprite", Resources.Load<Sprite>("Chests/" + id))
                    .Set("title", Kit.Text(go, "Title", id + " Chest")).Set("storedCount", Kit.Text(go, "StoredCount"))
                    .Set("chestImage", Kit.Image(go.transform, "ChestImage", "Chests/" + id))
                    .Set("openButton", Kit.Button(go, "OpenChestButton", "Open")).Set("buyButton", buy)
                    .Set("buyButtonPrice", Kit.Text(buy.transform, "Price",
                        (id == ChestId.Common ? ChestContainerController.CommonChestPrice : ChestContainerController.GoldenChestPrice).ToString()))
                    .Set("hoverPanelInstantiator", hover);
            }
            // The upgrade list's Content node is created after both chest containers, below them
            // in the hierarchy.
            UpgradeMenu(root.AddComponent<ChestUpgradeMenu>(), root, Prefabs.UpgradeRow);
        }

        static void ShopAutomationShop(GameObject root)
        {
            Kit.Text(root, "Title", "Shop Bots");
            var menu = root.AddComponent<ShopAutomationShopController>();
            // The row type is looked up by its full name in the assembly that holds UpgradeRow,
            // and BuildUpgradeRow receives the resulting Type; Assembly.GetType returns null when
            // no type has that name.
            var row = Prefabs.BuildUpgradeRow("ShopBotRow", typeof(UpgradeRow).Assembly.GetType("_Project.Scripts.Features.ShopAutomation.UI.ShopAutomationUpgradeRow"));
            // The toggle is wired through the row's UpgradeRow component, which must be present on
            // the row BuildUpgradeRow returns, or GetComponent yields null here.
            row.GetComponent<UpgradeRow>().Set("shopBotToggle", Kit.Toggle(row.transform, "ShopBotToggle", true));
            UpgradeMenu(menu, root, row);
            // Both buttons call the same method and differ only in the bool bound at build time:
            // true enables every shop bot, false (next line) disables them.
            Kit.Button(root, "EnableAllBotsButton", "Enable all").OnClick(menu.SetAllShopBotEnabledState, true);
            Kit.Button(root, "DisableAllBotsButton", "Disable all").OnClick(menu.SetAllShopBotEnabledState, false);
        }

        /// <summary>The red truck: a row per unlocked dust (its lumps and their worth, a Sell button).</summary>
        static void DustDepositShop(GameObject root)
        {
            Kit.Text(root, "Title", "Dust Deposit");
            // The deposit row gets only a Text and a SellButton child and no controller of its
            // own.
            var row = Kit.Prefab("DustDepositRow");
            Kit.Text(row, "Text");
            Kit.Button(row, "SellButton", "Sell");
            var menu = root.AddComponent<DustDepositShopController>();
            // Here the fields are plain assignments, not Set by name.
            menu.content = Content(root);
            menu.rowPrefab = row;
        }

        static void VacuumShop(GameObject root)
        {
            Kit.Text(root, "Title", "Vacuum Shop");
            // The placeholder card shown after the real vacuum cards carries only a fixed message.
            var future = Kit.Prefab("FutureVacuumCard");
            Kit.Text(future, "Text", "More vacuums are coming!");
            // Set returns the controller, so the three field assignments chain on one component.
            root.AddComponent<VacuumShopController>().Set("content", Kit.Node("Content", root)).Set("cardPrefab", VacuumCard())
                .Set("futureCardPrefab", future);
        }

        /// <summary>A vacuum's card: its picture, the dust it needs, its stats, and a buy or equip button.</summary>
        static GameObject VacuumCard()
        {
            var card = Kit.Prefab("VacuumCard");
            // The holder keeps the vacuum's own "Prefab" slot and its required dust side by side.
            var holder = Kit.Node("VacuumPrefabHolder", card);
            Kit.Node("Prefab", holder);
            var required = Kit.Node("RequiredDustContainer", holder);
            Kit.Node("DustDisplay", required).AddComponent<SpriteStack>();
            // The hover sits on RequiredDustContainer, so the panel opens while the pointer is
            // over the dust requirement.
            var hover = required.AddComponent<HoverPanelInstantiator>();
            hover.panelPrefab = Prefabs.HoverPanel;
            var meta = Kit.Node("ShopMeta", card);
            Kit.Text(meta, "Title");
            Kit.Text(meta, "Description");
            var info = Kit.Node("InfoVGroup", meta);
            // One text per stat, each node named after its stat.
            foreach (var name in new[] { "Power", "Radius", "Angle", "Width" }) Kit.Text(info, name);
            var buy = Prefabs.BuyButton(card, "BuyVacuumButton");
            var equip = Kit.Node("EquipButton", card);
            equip.AddComponent<Image>();
            equip.AddComponent<Button>();
            // The equip button is assembled by hand with MultiClickButton next to Button; the buy
            // button instead comes from Prefabs.BuyButton.
            equip.AddComponent<MultiClickButton>();
            Kit.Text(equip, "Title");
            var vacuumCard = card.AddComponent<VacuumShopCard>();
            // The card is given the button GameObjects themselves, not their Button components.
            vacuumCard.buyButtonGO = buy;
            vacuumCard.equipButtonGO = equip;
            vacuumCard.hoverPanelInstantiator = hover;
            return card;
        }
    }
}
