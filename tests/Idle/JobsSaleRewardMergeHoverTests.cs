/*
 * Drives the idle example through its own buttons, keys and hovering to check four jobs: selling
 * stored lumps for Money, claiming the daily reward across a save and restart, the merge menu's
 * state after a merge, and hover panels replacing one another. Each test starts with NewGame and
 * sets lumps or currencies directly where earning them by play would be slow. It then clicks named
 * UI paths and asserts on shown text, currency totals and manager state.
 */
using System.Linq;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Managers.UI;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Statistics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Idle.IdlePlay;

namespace Tests.Idle
{
    /// <summary>
    /// Issue 13 jobs through the example's scenes, as typed runs play them: selling dust for Money, the daily reward,
    /// the merge menu after a merge, hover panels.
    /// </summary>
    public class JobsSaleRewardMergeHoverTests
    {
        [Fact]
        public void ThreeDustUpgradesBringTheTruckWhoseSellButtonTurnsLumpsIntoMoney()
        {
            NewGame();
            var dust = Dust(DustTypeId.CommonDust);
            // Twenty lumps pay for the three dust upgrades clicked below.
            dust.StoredLumps += 20;
            Click("DustMenuButton");
            Click("UpgradeRow(Clone)#2/BuyButton");
            Click("UpgradeRow(Clone)#3/BuyButton");
            // After two of the three upgrades the truck's shop button must not exist yet; only the
            // third brings it.
            Assert.Null(GameObject.Find("DustDepositShopButton"));
            Click("UpgradeRow(Clone)#4/BuyButton");
            // Assigned rather than added, so whatever the upgrades left is replaced by a known
            // stock: 7 lumps sell for 7 Money, which the row text, the balance and the
            // earned-money statistic all check.
            dust.StoredLumps = 7;

            Click("DustDepositShopButton");
            Assert.Equal("Common Dust: 7 lumps, worth 7 <sprite name=\"MoneySimple\">", Text("DustDepositRow(Clone)/Text"));
            Click("DustDepositRow(Clone)/SellButton");
            Click("DustDepositRow(Clone)/SellButton");   // no lumps left: nothing more
            Assert.Equal(0, dust.StoredLumps);
            Assert.Equal(7, Currency(CurrencyId.Money));
            Assert.Equal(7, Find<GlobalStatisticsManager>().MoneyEarned);
            Assert.NotNull(GameObject.Find("VacuumShopButton"));
        }

        [Fact]
        public void TheDailyRewardIsClaimedOnceAndStaysClaimedAfterARestart()
        {
            var folder = NewGame();
            // Ten Money buys the second vacuum card; the 60-second run then passes before the
            // reward button is clicked.
            CurrencyContainer(CurrencyId.Money).CurrencyAmount += 10;
            Click("VacuumShopButton");
            Click("VacuumCard(Clone)#2/BuyVacuumButton");   // a second vacuum ends the initial tutorial
            Key(KeyCode.Escape);
            Host.Run(60f);
            Click("DailyRewardButton");
            Assert.Equal("10 <sprite name=\"VacuumToken\">", Text("TokenAmount"));
            Click("ClaimRewardButton");
            Assert.Equal(10, Currency(CurrencyId.VacuumTokens));
            // The claim removes the button at once; the rest of the test checks that a restart
            // keeps both the tokens and the claimed state.
            Assert.Null(GameObject.Find("DailyRewardButton"));

            // Save and exit through the O menu, then NewGame on the same folder loads that save
            // rather than a fresh one.
            Key(KeyCode.O);
            Click("SaveAndExitButton");
            Click("ConfirmButton");
            NewGame(folder);
            Assert.Equal(10, Currency(CurrencyId.VacuumTokens));
            Assert.Null(GameObject.Find("DailyRewardButton"));
        }

        [Fact]
        public void AfterAMergeTheMergeMenuOpensWithNothingPicked()
        {
            NewGame(welcomeWait: 0.3f);
            Host.Console("freeManagers School 9");
            Key(KeyCode.M);
            for (var i = 0; i < 9; i++) Click("HireSchoolButton");   // 9 managers of 1-3 stars: three share their stars
            // Nine managers spread over three star values means at least one value has three or
            // more; that value decides which cards get picked.
            var stars = Find<ManagersManager>().OwnedManagers.Values.GroupBy(m => m.Manager.Stars).First(g => g.Count() >= 3).Key;
            Click("MergeManagersButton");
            ManagerCard[] Cards() => GameObject.Find("ManagerMergeMenu(Clone)/Cards").GetComponentsInChildren<ManagerCard>();
            // FindIndex is 0-based while the '#' suffix in the clicked path is 1-based, hence
            // first + 1.
            var first = Cards().ToList().FindIndex(c => c.ManagerModel.Manager.Stars == stars);
            var primary = Cards()[first].ManagerModel.Guid;
            Click($"ManagerCard(Clone)#{first + 1}");   // the list then holds the primary's stars only
            // Of the first three cards, the two that are not the primary are picked, making a
            // three-card merge: 9 managers minus the 3 merged plus the 1 result leaves 7.
            foreach (var i in Enumerable.Range(0, 3).Where(i => Cards()[i].ManagerModel.Guid != primary).Take(2).ToList())
                Click($"ManagerCard(Clone)#{i + 1}");
            Click("MergeButton");
            Click("ConfirmButton");
            Assert.Equal(7, Find<ManagersManager>().OwnedManagers.Count);

            Click("MergeManagersButton");
            // Reopening the menu starts with no pick: the merge button is disabled and all 7
            // managers are listed again, not one star group.
            Assert.False(GameObject.Find("MergeButton").GetComponent<Button>().interactable);
            Assert.Equal(7, Cards().Length);
        }

        [Fact]
        public void HoveringAnAchievementThenAChestShowsTheirPanelsAndTheNextHoverClosesThePrevious()
        {
            NewGame();
            Key(KeyCode.H);
            // Hover must succeed, and one Step is taken before the panel's text is read.
            Assert.True(Host.Hover("AchievementEntry(Clone)#1"));
            Host.Step();
            Assert.Equal("Unlock Dust!", Text("AchievementHoverPanel(Clone)/Title"));
            // Escape closes the achievements before C opens the chests.
            Key(KeyCode.Escape);
            Key(KeyCode.C);
            Assert.True(Host.Hover("CommonChest/LootInfo"));
            Host.Step();
            Assert.StartsWith("<sprite name=\"CommonDustFontIcon\"> Dust: ", Text("CommonChest/LootInfo/HoverPanel(Clone)/Text"));
            Assert.True(Host.Hover("GoldenChest/LootInfo"));
            Host.Step();
            // Hovering the golden chest's loot info removes the common chest's panel, so only one
            // hover panel exists at a time.
            Assert.Null(GameObject.Find("CommonChest/LootInfo/HoverPanel(Clone)"));
            Assert.NotNull(GameObject.Find("GoldenChest/LootInfo/HoverPanel(Clone)"));
        }
    }
}
