/*
 * Drives the idle game through its scenes as a player would, using the shared IdlePlay helpers
 * (NewGame, Click, Text, Currency, Key) together with the Host's console, clock and mouse, and
 * then checks the game's managers and UI objects directly. Several tests first prestige through
 * the console and buy a prestige-shop entry, "Managers" or "Shop Bots", with console-granted
 * tokens before using that feature. Each test starts a new game and advances simulated time with
 * Host.Run wherever the game needs frames to act. Most tests end by asserting that the host logged
 * no errors. The restart test passes one save folder to two NewGame calls and edits the saved JSON
 * between them.
 */
using System;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Features.Managers.UI;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Statistics;
using IngameDebugConsole;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Idle.IdlePlay;
using Object = UnityEngine.Object;

namespace Tests.Idle
{
    /// <summary>
    /// Issue 9 jobs through the example's scenes, as typed runs play them: managers, chests, the premium shop and its
    /// time capsule, shop bots, offline rewards after a restart.
    /// </summary>
    public class JobsManagersChestsTests
    {
        /// <summary>
        /// Sends one typed debug-console command through the host, so a test reads like a console
        /// session.
        /// </summary>
        private static void Console(string line) => Host.Console(line);

        /// <summary>`click NAME#N/BuyButton` for the open shop's row whose title starts with title.</summary>
        private static void BuyRow(string rowName, string title, string button = "BuyButton")
        {
            // Takes the parent of the first object named rowName as the list and keeps only its
            // active children, so positions are counted among rows in the live hierarchy. First
            // throws when no such object exists, so a shop that did not open fails here.
            var rows = Object.FindObjectsOfType<Transform>().Where(t => t.name == rowName).Select(t => t.parent).First()
                .Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).ToList();
            // Rows match by the prefix of their InformationVGroup/Title text, and the earliest
            // match wins.
            var index = rows.FindIndex(r => r.Find("InformationVGroup/Title").GetComponent<TMP_Text>().text.StartsWith(title));
            Assert.True(index >= 0, "no row " + title);
            // The click path is 1-based: a match at index 2 clicks, for example,
            // UpgradeRow(Clone)#3/BuyButton.
            Click($"{rowName}#{index + 1}/{button}");
        }

        /// <summary>Prestige from the console, then the prestige shop item bought with tokens given by the console.</summary>
        private static void PrestigeAndBuy(string prestigeItem, int tokens)
        {
            Console("Prestige");
            // Three simulated seconds let the prestige finish before the console grants tokens and
            // the prestige shop is opened.
            Host.Run(3f);
            Console("addCurrency CompressedDustTokens " + tokens);
            Click("PrestigeShopButton");
            BuyRow("UpgradeRow(Clone)", prestigeItem);
        }

        /// <summary>
        /// Looked up again on every use, so it returns the instance loaded by the latest NewGame.
        /// </summary>
        private static ManagersManager Managers => Object.FindObjectOfType<ManagersManager>();

        [Fact]
        public void ManagersAreHiredAssignedUnassignedAndASlotIsBought()
        {
            NewGame(welcomeWait: 0.3f);
            PrestigeAndBuy("Managers", 20);
            Console("addCurrency VacuumTokens 100");
            Click("ManagerShopButton");
            // A new game holds three free School hires, shown as Free(3) in place of a price.
            Assert.Equal("Free(3)", Text("HireSchoolButton/Price"));

            // Four hires are one more than the free ones, so exactly one paid hire follows, and
            // the price label then shows the paid cost.
            for (var i = 0; i < 4; i++) Click("HireSchoolButton");
            Assert.Equal(4, Managers.OwnedManagers.Count);
            Assert.Equal(75, Currency(CurrencyId.VacuumTokens));   // three vouchers, then 25 tokens
            Assert.Equal("25", Text("HireSchoolButton/Price"));

            // Clicking an unassigned card places its manager in slot 1 of the Home location, which
            // the slot card and the count then show.
            Click("ManagerCard(Clone)#1");
            var assigned = Managers.GetManagerAtLocation(LocationId.Home, 1);
            Assert.NotNull(assigned);
            Assert.Equal(assigned.Manager.ManagerName, Text("Slot1Card/Name"));
            Assert.Equal("Slots: 1/5", Text("SlotsCount"));
            // Clicking the filled slot card returns its manager to LocationId.Undefined and frees
            // the slot.
            Click("Slot1Card");
            Assert.Equal(LocationId.Undefined, assigned.LocationId);
            Assert.Equal("Slots: 0/5", Text("SlotsCount"));

            // A slot costs 10 tokens at this point (75 - 10 = 65), the count goes from 5 to 6, and
            // the next slot is priced at 20.
            Click("BuySlotButton");
            Assert.Equal(6, Managers.Slots);
            Assert.Equal(65, Currency(CurrencyId.VacuumTokens));
            Assert.Equal("Slots: 0/6", Text("SlotsCount"));
            Assert.Equal("20", Text("SlotCost"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ThreeManagersOfTheSameStarsMergeIntoOneWithAStarMoreAndOneIsDeleted()
        {
            NewGame(welcomeWait: 0.3f);
            PrestigeAndBuy("Managers", 20);
            // Adds six School vouchers, so together with the three a new game holds, all nine
            // hires below can be free.
            Console("freeManagers School 6");
            Click("ManagerShopButton");
            for (var i = 0; i < 9; i++) Click("HireSchoolButton");   // 9 managers of 1-3 stars: three share their stars
            // With nine managers spread over three star values, at least one value must be held by
            // three or more managers, so First always finds a group.
            var stars = Managers.OwnedManagers.Values.GroupBy(m => m.Manager.Stars).First(g => g.Count() >= 3).Key;
            // Card order is read before the merge, so first is the position of the primary's card
            // in the shop.
            var cards = GameObject.Find("Cards").GetComponentsInChildren<ManagerCard>().ToList();
            var first = cards.FindIndex(c => c.ManagerModel.Manager.Stars == stars);

            Click($"ManagerCard(Clone)#{first + 1}/UpgradeManagerButton");
            var merge = GameObject.Find("ManagerMergeMenu(Clone)");
            Assert.NotNull(merge);
            var listed = GameObject.Find("ManagerMergeMenu(Clone)/Cards").GetComponentsInChildren<ManagerCard>().ToList();
            Assert.All(listed, c => Assert.Equal(stars, c.ManagerModel.Manager.Stars));
            var primary = cards[first].ManagerModel.Guid;
            // Takes the first two listed cards that are not the primary and keeps their positions
            // in the merge menu for the 1-based click path.
            var others = listed.Select((c, i) => (c, i)).Where(p => p.c.ManagerModel.Guid != primary).Take(2).ToList();
            foreach (var (_, i) in others) Click($"ManagerCard(Clone)#{i + 1}");
            Assert.True(GameObject.Find("MergeButton").GetComponent<Button>().interactable);
            // A copy of the owned set taken before merging lets the new manager be found as the
            // only guid absent from it.
            var before = Managers.OwnedManagers.ToDictionary(p => p.Key, p => p.Value);
            Click("MergeButton");
            Click("ConfirmButton");

            // Nine managers, minus the three merged, plus the one created, gives 7.
            Assert.Equal(7, Managers.OwnedManagers.Count);
            Assert.DoesNotContain(primary, Managers.OwnedManagers.Keys);
            // The new manager, a star more, takes the primary's place and effect; a secondary effect from three stars.
            var merged = Managers.OwnedManagers.Values.Single(m => !before.ContainsKey(m.Guid));
            Assert.Equal(stars + 1, merged.Manager.Stars);
            Assert.Equal((before[primary].LocationId, before[primary].Slot, before[primary].PrimaryEffect),
                (merged.LocationId, merged.Slot, merged.PrimaryEffect));
            // A secondary effect exists exactly when the merged manager has at least 3 stars. For
            // example, two-star managers merging into three stars gain one, while one-star
            // managers merging into two stars get None.
            Assert.Equal(merged.Manager.Stars < 3, merged.SecondaryEffect == ManagerSecondaryEffectType.None);
            // The manager shop stays open after the merge.
            Assert.NotNull(GameObject.Find("ManagerShop(Clone)"));

            // Deleting the first card asks for confirmation and then drops the count from 7 to 6,
            // both in the data and in the shop's cards.
            Click("ManagerCard(Clone)#1/DeleteManagerButton");
            Assert.Equal("Are you sure you want to delete this manager?", Text("ConfirmationDialog(Clone)/Description"));
            Click("ConfirmButton");
            Assert.Equal(6, Managers.OwnedManagers.Count);
            Assert.Equal(6, GameObject.Find("Cards").GetComponentsInChildren<ManagerCard>().Length);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ThreeSixStarManagersHaveNoStarMoreToMergeIntoAndAreKept()
        {
            NewGame(welcomeWait: 0.3f);
            // Takes a six-star entry from the full manager catalogue. Copies of it are added
            // straight into the owned dictionary under the keys a, b and c.
            var sixStars = Managers.AllManagers.First(m => m.Stars == 6);
            foreach (var guid in new[] { "a", "b", "c" })   // as a save holding three six-star managers loads them
                Managers.OwnedManagers.Add(guid, new ManagerModel { Guid = guid, ManagerId = sixStars.ManagerId, Manager = sixStars });
            // The M hotkey opens the manager menu, whose merge button leads to a selection of
            // cards.
            Key(KeyCode.M);
            Click("MergeManagersButton");
            for (var i = 1; i <= 3; i++) Click($"ManagerCard(Clone)#{i}");
            Click("MergeButton");
            Click("ConfirmButton");

            // All three keys remain: with no higher star count, the merge removes nothing.
            Assert.Equal(new[] { "a", "b", "c" }, Managers.OwnedManagers.Keys.OrderBy(k => k));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AChestOnTheFloorIsCollectedByTheVacuumThenOpenedAndAnotherIsBought()
        {
            NewGame(welcomeWait: 0.3f);
            Console("Prestige");   // a prestige completes the initial tutorial, which starts the chest spawner
            Host.Run(3f);
            Console("spawn chest");
            // The spawned chest is the first child of the spawner holder; its world position is
            // the vacuum's target.
            var chest = GameObject.Find("ChestSpawnerHolder").transform.GetChild(0).position;
            // The vacuum goes to the side away from the chest, then runs at it (its head leads).
            Host.MousePosition = Camera.main.WorldToScreenPoint(new Vector3(chest.x > 0 ? -6f : 6f, chest.y, 0f));
            // 1.5 s to reach the far side, then 3 s aimed at the chest, which is enough time to
            // collect it.
            Host.Run(1.5f);
            Host.MousePosition = Camera.main.WorldToScreenPoint(chest);
            Host.Run(3f);
            var chests = Object.FindObjectOfType<ChestManager>();
            // A collected chest is counted both in the ChestManager's store and in the all-time
            // collected statistic.
            Assert.Equal(1, chests.GetStoredChestCount(ChestId.Common));
            Assert.Equal(1, Object.FindObjectOfType<GlobalStatisticsManager>().CollectedChests[ChestId.Common]);

            Click("ChestShopButton");
            Assert.Equal("Stored 1 / 5", Text("CommonChest/StoredCount"));
            // Opening a chest moves it out of the store and into the opened statistic.
            Click("CommonChest/OpenChestButton");
            Assert.Equal(0, chests.GetStoredChestCount(ChestId.Common));
            Assert.Equal("Stored 0 / 5", Text("CommonChest/StoredCount"));
            Assert.Equal(1, Object.FindObjectOfType<GlobalStatisticsManager>().OpenedChests[ChestId.Common]);

            Console("addCurrency VacuumTokens 10");
            var tokens = Currency(CurrencyId.VacuumTokens);   // the chest may have given some too
            Click("ChestShopButton");   // closed and opened again: the buy button reads the tokens
            Click("ChestShopButton");
            // Buying costs 10 tokens and adds one chest to the store.
            Click("CommonChest/BuyChestButton");
            Assert.Equal(1, chests.GetStoredChestCount(ChestId.Common));
            Assert.Equal(tokens - 10, Currency(CurrencyId.VacuumTokens));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PremiumShopSellsUpgradesAndACapsuleThatSkipsTime()
        {
            NewGame(welcomeWait: 0.3f);
            Console("addCurrency VacuumTokens 1000");
            Click("PremiumShopButton");
            BuyRow("UpgradeRow(Clone)", "Extra Manager Slot");
            // One purchase is enough to bring the extra-slot upgrade to its maximum level.
            Assert.True(Object.FindObjectOfType<ShopManager>().GetUpgradeItem(PremiumShopItemId.ExtraManagerSlot).IsMaxLevel);
            BuyRow("UpgradeRow(Clone)", "Infinity Capsule 30m");
            // The two purchases together cost 1000 - 820 = 180 tokens.
            Assert.Equal(820, Currency(CurrencyId.VacuumTokens));

            var dust = Object.FindObjectOfType<DustManager>().GetDustSOById(DustTypeId.CommonDust);
            var before = dust.StoredLumps;
            // The capsule row's ConsumeButton uses the bought capsule, which opens the
            // offline-rewards screen for a 30-minute absence and adds dust.
            BuyRow("UpgradeRow(Clone)", "Infinity Capsule 30m", "ConsumeButton");
            Assert.NotNull(GameObject.Find("OfflineRewards(Clone)"));
            Assert.StartsWith("You were away for 0h 30m", Text("OfflineRewards(Clone)/TimeAway"));
            Assert.True(dust.StoredLumps > before);
            // The capsule's level returns to 0 once the single bought capsule is used.
            Assert.Equal(0, Object.FindObjectOfType<ShopManager>().GetShopItem<ConsumableItem>(PremiumShopItemId.InfinityCapsule1).Level);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AShopBotBuysDustUpgradesUntilItIsSwitchedOff()
        {
            NewGame(welcomeWait: 0.3f);
            // A prestige plus 1000 tokens buys the Shop Bots entry; the console dust below gives
            // the bot something to spend.
            PrestigeAndBuy("Shop Bots", 1000);
            Console("addDust CommonDust 2000");
            Click("ShopAutomationShopButton");
            BuyRow("ShopBotRow(Clone)", "Common Dust Shop Bot");
            // A newly bought bot starts with its toggle on.
            Assert.True(GameObject.Find("ShopBotToggle").GetComponent<Toggle>().isOn);

            var shop = Object.FindObjectOfType<ShopManager>().GetShop(DustTypeId.CommonDust);
            // Sums the levels of every upgrade item in the Common Dust shop, so each level the bot
            // buys raises it by one.
            int Levels() => shop.ShopItems.Values.OfType<UpgradeItem>().Sum(item => item.Level);
            var dust = Object.FindObjectOfType<DustManager>().GetDustSOById(DustTypeId.CommonDust);
            var lumps = dust.StoredLumps;
            // Ten simulated seconds of running bot: at least three levels bought, paid for with
            // stored lumps.
            Host.Run(10f);
            Assert.True(Levels() >= 3, "levels bought: " + Levels());
            Assert.True(dust.StoredLumps < lumps);

            // With the toggle off, seven more seconds pass and the level sum must stay the same.
            Click("ShopBotToggle");
            var levels = Levels();
            Host.Run(7f);
            Assert.Equal(levels, Levels());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AfterARestartTheTimeAwaySinceTheLastSaveBringsDust()
        {
            // NewGame returns the save folder; the second start reuses it.
            var folder = NewGame(welcomeWait: 0.3f);
            Click("SettingsButton");
            // Saving through the settings menu writes the file that is edited below.
            Click("SaveButton");
            // Two hours pass before the next start: the saved logout time is moved back by that much.
            var data = SaveFileIO.Load();
            var local = data[SaveLocation.Local];
            // Path of the logout time inside the local save's JSON; the assert fails if the save
            // layout moves it.
            var time = local.SelectToken("Instances.Main.Time.LastLogoutTime");
            Assert.NotNull(time);
            time.Replace(DateTime.UtcNow.AddHours(-2));
            // Writes back only the local entry, holding the edited time.
            SaveFileIO.Save(new() { { SaveLocation.Local, local } }, true);

            // Restarting from the same folder reads the edited save and shows offline rewards for
            // the two hours.
            NewGame(folder, welcomeWait: 0.3f);
            Assert.NotNull(GameObject.Find("OfflineRewards(Clone)"));
            Assert.StartsWith("You were away for 2h 0m", Text("OfflineRewards(Clone)/TimeAway"));
            Assert.StartsWith("Common Dust: ", Text("OfflineRewards(Clone)/Rewards"));
            Assert.True(Object.FindObjectOfType<DustManager>().GetDustSOById(DustTypeId.CommonDust).StoredLumps > 0);
            Assert.Empty(Host.Errors);
        }
    }
}
