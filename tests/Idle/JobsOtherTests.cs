/*
 * Plays the remaining features from a new game through buttons, hotkeys and the debug console, and
 * checks both the UI text and the managers behind it. Tests that reach the web API start a local
 * Server and point IDLE_API_URL at it with ApiAt before NewGame. They then wait on the server's
 * Received event and run a few frames so the game can handle the reply. The using declarations
 * dispose in reverse order: the variable is cleared first, then the listener closes. Steam overlay
 * calls show up as lines on Host.Out, and a payment answer is raised through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Achievements;
using _Project.Scripts.Features.Achievements.UI;
using _Project.Scripts.Features.Hotkeys;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Spawner.Chests;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.Menus.UpgradeMenus;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Idle.IdlePlay;

namespace Tests.Idle.JobsOther
{
    /// <summary>
    /// Issue 9's jobs of achievements, tutorial, statistics, skins, supporter packs, error report, console and
    /// hotkeys, each played from the start's scenes (examples/IdleGame) through the game's own buttons and keys.
    /// </summary>
    public class JobsOtherTests
    {
        /// <summary>
        /// Joins the text of every notification with newlines, so StartsWith checks the first one.
        /// </summary>
        private static string Notifications() =>
            string.Join("\n", GameObject.Find("Notifications").GetComponentsInChildren<TMP_Text>().Select(t => t.text));

        /// <summary>The game's HTTP settings pointed at a local server for one test (the start reads $IDLE_API_URL).</summary>
        private static IDisposable ApiAt(Server server)
        {
            // Must run before NewGame, since the game reads the variable at start; setting it to
            // null afterwards removes it from the process environment.
            Environment.SetEnvironmentVariable("IDLE_API_URL", server.Url);
            return new Undo(() => Environment.SetEnvironmentVariable("IDLE_API_URL", null));
        }

        [Fact]
        public void AnAchievementIsReachedThenClaimedFromTheAchievementMenu()
        {
            NewGame();
            // Adds 100 lumps, then runs half a second so the achievement check and its dropdown
            // can fire.
            Dust(DustTypeId.CommonDust).StoredLumps += 100;
            Host.Run(0.5f);
            Assert.Equal("Collect Common Dust! (1/10)", Text("AchievementDropdown(Clone)/Description"));

            Click("AchievementsButton");
            // Rebuilds the menu's filter: a secret achievement is listed only once its level is
            // not 0, so index matches the order of entries in the menu.
            var shown = Find<AchievementManager>().Achievements.Values.Where(a => !a.AchievementSO.secret || a.Level != 0).ToList();
            var achievement = Find<AchievementManager>().Achievements["CommonDust"];
            var index = shown.IndexOf(achievement);
            // The entry's TokenIcon marks an unclaimed reward; claiming must hide it.
            var tokenIcon = GameObject.Find("Achievements(Clone)/Content").GetComponentsInChildren<AchievementMenuEntryController>()[index]
                .transform.Find("TokenIcon").gameObject;
            Assert.True(tokenIcon.activeSelf);
            Click("AchievementEntry(Clone)#" + (index + 1));

            // Claiming from a new game's 0 tokens leaves 2.
            Assert.Equal(2, Currency(CurrencyId.VacuumTokens));
            Assert.False(achievement.HasUnclaimedRewards());
            Assert.False(tokenIcon.activeSelf);
        }

        [Fact]
        public void TheTutorialWelcomesThenFollowsTheFirstDustUpgradesAndTokens()
        {
            NewGame();
            Assert.Equal("Welcome! <sprite name=\"HeartIcon\">", Text("TutorialPopup(Clone)/Title"));
            Click("CloseTutorialButton");
            Assert.Null(GameObject.Find("TutorialPopup(Clone)"));

            // Three lumps plus just over a second bring the next tutorial step.
            Dust(DustTypeId.CommonDust).StoredLumps += 3;
            Host.Run(1.1f);
            Assert.Equal("Getting the Hang of It!", Text("TutorialPopup(Clone)/Title"));

            Click("DustMenuButton");
            // Buying from the second upgrade row of the dust menu advances the tutorial again.
            Click("UpgradeRow(Clone)#2/BuyButton");
            Assert.Equal("Keep Upgrading!", Text("TutorialPopup(Clone)/Title"));

            // One token added directly and a single frame stepped are enough to show the token
            // step.
            CurrencyContainer(CurrencyId.VacuumTokens).CurrencyAmount += 1;
            Host.Step();
            Assert.Equal("Golden Vacuum Tokens <sprite name=\"VacuumToken\">", Text("TutorialPopup(Clone)/Title"));
        }

        [Fact]
        public void TheStatisticsMenuListsTheThreeProvidersAndRefreshesEachSecond()
        {
            NewGame();
            Click("StatisticsButton");
            // One frame lets the menu fill its content before it is read.
            Host.Step();
            var lines = GameObject.Find("Statistics(Clone)/Content").GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToList();
            // Only the headers end in "Statistics", and they must appear in this order.
            Assert.Equal(new[] { "All Time Statistics", "Prestige Statistics", "Game Statistics" },
                lines.Where(l => l.EndsWith("Statistics")).ToArray());

            Dust(DustTypeId.CommonDust).StoredLumps += 7;
            // 1.1 s passes one refresh of the once-a-second statistics.
            Host.Run(1.1f);
            Assert.StartsWith("Common Dust: 7 ", Text("CommonDustGlobalStatisticsManager"));
            Assert.StartsWith("Common Dust: 7 ", Text("CommonDustPrestigeStatisticsManager"));
        }

        [Fact]
        public void ACharacterSkinIsChosenShownAndKeptBySaveAndLoad()
        {
            var folder = NewGame();
            Click("SkinsButton");
            // Usable(row) reads the 1-based row's UseButton; the button is disabled for the skin
            // in use, so row 1 starts disabled in a new game.
            bool Usable(int row) => GameObject.Find("Skins(Clone)/Content").transform.GetChild(row - 1).Find("UseButton").GetComponent<Button>().interactable;
            Assert.False(Usable(1));
            Click("CharacterRow(Clone)#3/UseButton");

            Assert.Equal(CharacterId.Robot, Find<PlayerCharacter>().SelectedCharacterId);
            Assert.Equal("Robot", GameObject.Find("Player").GetComponent<SpriteRenderer>().sprite.name);
            Assert.False(Usable(3));
            Assert.True(Usable(1));
            // Save(true) reports success as true; the reload from the same folder must keep the
            // Robot choice.
            Assert.True(Find<SaveManager>().Save(true));

            NewGame(folder);
            Assert.Equal(CharacterId.Robot, Find<PlayerCharacter>().SelectedCharacterId);
        }

        [Fact]
        public void PacksGoToSteamAndTheTokenServerAndEndNotOwnedAndNotPaid()
        {
            // Answers every request with success and transaction id 4711.
            using var server = new Server("{\"success\":true,\"transid\":\"4711\"}");
            using var api = ApiAt(server);
            var output = new StringWriter();
            var console = Host.Out;
            NewGame();
            // Captures Host.Out to read the overlay lines; the finally block restores the console
            // even when a click fails.
            Host.Out = output;
            try
            {
                Click("IGPShopButton");
                Click("EnthusiastPack/BuyPackButton");
                Click("ExpertPack/CheckPackButton");
                Click("TokenPack1/BuyTokensButton");
                // Waits up to 10 s because the server answers on another thread, then runs frames
                // so the game handles the reply.
                Assert.True(server.Received.Wait(TimeSpan.FromSeconds(10)));
                Host.Run(3.5f);
            }
            finally { Host.Out = console; }

            // Buying the Enthusiast pack opens the store overlay for app 0.
            Assert.Contains("[steam] overlay: store page of app 0 (k_EOverlayToStoreFlag_AddToCartAndShow)", output.ToString());
            Assert.Contains("Transaction initiated. Id:4711", output.ToString());
            // Exactly one request arrives: only the token pack calls the server, while the pack
            // buttons stop at the overlay.
            var request = Assert.Single(server.Requests);
            Assert.Equal("/InitPurchase", request.Path);
            // The form body carries the item id and token amount of TokenPack1.
            Assert.Contains("itemId=1001&tokenAmount=250", request.Body);
            // No pack is owned and no tokens are granted without an authorization answer, so the
            // Expert pack still reads Buy and can be checked.
            Assert.False(Find<IGPShopManager>().HasEnthusiastPack);
            Assert.False(Find<IGPShopManager>().HasExpertPack);
            Assert.Equal("Buy", Text("ExpertPack/BuyPackButton/Text"));
            Assert.True(GameObject.Find("ExpertPack/CheckPackButton").GetComponent<Button>().interactable);
            Assert.Equal(0, Currency(CurrencyId.VacuumTokens));
        }

        [Fact]
        public void APaymentTheTokenServerDoesNotFinalizeIsReportedAndGrantsNothing()
        {
            // The server refuses every request, so the finalize step fails.
            using var server = new Server("{\"success\":false,\"transid\":\"4711\"}");
            using var api = ApiAt(server);
            NewGame();
            Click("IGPShopButton");
            Click("TokenPack1/BuyTokensButton");
            Assert.True(server.Received.Wait(TimeSpan.FromSeconds(10)));
            Host.Run(0.5f);
            // Reset so the next Wait blocks until the second request arrives.
            server.Received.Reset();
            // The order id the game sent in InitPurchase is parsed from its form body and passed
            // back in the authorization answer.
            var orderId = ulong.Parse(Regex.Match(server.Requests[0].Body, "orderId=([0-9]+)").Groups[1].Value);

            // Steam's answer once the player authorises the payment.
            typeof(Callback<MicroTxnAuthorizationResponse_t>).GetMethod("Raise", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new MicroTxnAuthorizationResponse_t { m_ulOrderID = orderId, m_bAuthorized = 1 } });
            // The authorization makes the game post FinalizePurchase, which the refusing server
            // answers.
            Assert.True(server.Received.Wait(TimeSpan.FromSeconds(10)));
            Host.Run(0.5f);

            Assert.Equal("/FinalizePurchase", server.Requests[1].Path);
            Assert.StartsWith("Something went wrong with your purchase.", Notifications());
            // A failed finalize shows an error notification and grants no tokens.
            Assert.Equal(0, Currency(CurrencyId.VacuumTokens));
        }

        [Fact]
        public void AnErrorOpensTheReportPromptAndItsUploadGoesToTheConfiguredUrl()
        {
            using var server = new Server("OK");
            using var api = ApiAt(server);
            NewGame();
            Assert.Null(GameObject.Find("EncounteredIssue"));
            // The forced error opens the EncounteredIssue prompt right away.
            Host.Console("forceError");
            Assert.NotNull(GameObject.Find("EncounteredIssue"));

            Click("SendLogsButton");
            Assert.True(server.Received.Wait(TimeSpan.FromSeconds(10)));
            Host.Run(0.5f);

            var request = Assert.Single(server.Requests);
            Assert.Equal("/send-log", request.Path);
            // The body is URL-encoded Base64 of UTF-8 text, so it is decoded in reverse order to
            // find the forced error's message.
            Assert.Contains("Forced error", Encoding.UTF8.GetString(Convert.FromBase64String(WebUtility.UrlDecode(request.Body))));
            Assert.Null(GameObject.Find("EncounteredIssue"));
            // After the upload, the prompt closes and a thank-you notification is shown.
            Assert.StartsWith("Thank you for sending the logs!", Notifications());
        }

        [Fact]
        public void DecliningTheReportPromptHidesItAndALaterErrorStillReachesIt()
        {
            NewGame();
            Host.Console("forceError");
            Click("CloseIssueButton");
            // Closing asks for confirmation, and ConfirmButton accepts it.
            Click("ConfirmButton");
            Assert.Null(GameObject.Find("EncounteredIssue"));

            Host.Console("forceError");   // within the cooldown: the prompt stays hidden
            Assert.Null(GameObject.Find("EncounteredIssue"));
            // The second error is logged while the prompt stays hidden, without a null reference.
            Assert.DoesNotContain(Host.Errors, e => e.Contains("NullReferenceException"));
        }

        [Fact]
        public void EveryConsoleCommandDoesItsWork()
        {
            NewGame();
            Host.Console("addDust Dirt 5");
            Host.Console("addCurrency Money 7");
            Host.Console("addAllDust 1");
            Host.Console("addAllCurrency 1");
            // Dirt gets 5 + 1 = 6, Money gets 7 + 1 = 8, and the untouched CommonDust and
            // CompressedDustTokens get 1 each.
            Assert.Equal(6, Dust(DustTypeId.Dirt).StoredLumps);
            Assert.Equal(1, Dust(DustTypeId.CommonDust).StoredLumps);
            Assert.Equal(8, Currency(CurrencyId.Money));
            Assert.Equal(1, Currency(CurrencyId.CompressedDustTokens));

            Host.Console("unlockAllDust");
            Assert.All(Find<DustManager>().DustTypesInGame, dust => Assert.True(dust.unlocked));   // the last too, though it has no unlock item
            Host.Console("freeManagers University 2");
            Assert.Equal(2, Find<ManagersManager>().FreeManagers[ManagerType.University]);
            Host.Console("boost 3");
            Assert.Equal(3, Find<GameStats>().PlayTestBoost);
            Host.Console("spawn chest");
            Host.Console("spawn goldenchest");
            // One common and one golden chest make a spawned count of 2.
            Assert.Equal(2, Find<ChestSpawner>().GetSpawnedCount());
            // These three commands only print information; the empty Host.Errors below is all that
            // is checked for them.
            Host.Console("gameInfo");
            Host.Console("currencies");
            Host.Console("dusts");
            Assert.Empty(Host.Errors);

            // A prestige counts once in the statistics and resets Money to 0.
            Host.Console("Prestige");
            Host.Run(1f);
            Assert.Equal(1, Find<GlobalStatisticsManager>().Prestiges);
            Assert.Equal(0, Currency(CurrencyId.Money));
            Host.Console("forceError");
            // forceError is logged to Host.Errors with its message.
            Assert.Contains(Host.Errors, e => e.Contains("Forced error"));
        }

        [Fact]
        public void HotkeysToggleMenusOpenDustShopsAndEscapeOpensSettings()
        {
            NewGame();
            // S toggles the statistics menu: the first press opens it, the second closes it.
            Key(KeyCode.S);
            Assert.NotNull(GameObject.Find("Statistics(Clone)"));
            Key(KeyCode.S);
            Assert.Null(GameObject.Find("Statistics(Clone)"));

            // Number keys open a dust shop directly: 3 shows SandDust and 1 switches to
            // CommonDust. Pressing 1 again while CommonDust is shown closes the menu.
            Key(KeyCode.Alpha3);
            Assert.Equal(DustTypeId.SandDust, Find<DustUpgradeMenu>().CurrentDustSo.dustTypeId);
            Key(KeyCode.Alpha1);
            Assert.Equal(DustTypeId.CommonDust, Find<DustUpgradeMenu>().CurrentDustSo.dustTypeId);
            Key(KeyCode.Alpha1);
            Assert.Null(GameObject.Find("DustMenu(Clone)"));
            Key(KeyCode.Alpha1, KeyCode.LeftControl);   // MarsDust's default: not in the game, nothing opens
            Assert.Null(GameObject.Find("DustMenu(Clone)"));

            // Escape toggles the settings menu.
            Key(KeyCode.Escape);
            Assert.NotNull(GameObject.Find("Settings(Clone)"));
            Key(KeyCode.Escape);
            Assert.Null(GameObject.Find("Settings(Clone)"));

            // Space disables the vacuum and shows the hint text; F stops the player from following
            // the mouse.
            Key(KeyCode.Space);
            Assert.False(Find<PlayerVacuum>().VacuumEnabled);
            Assert.Equal("Vacuum disabled! Enable it by pressing Space!", Text("VacuumDisabled"));
            Key(KeyCode.F);
            Assert.False(Find<PlayerMouseFollow>().followMouse);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Runs its action on every Dispose call.
        /// </summary>
        private sealed class Undo : IDisposable
        {
            private readonly Action action;
            public Undo(Action action) { this.action = action; }
            public void Dispose() => action();
        }

        /// <summary>A local HTTP server standing for the game's web API: records each POST and answers it with a fixed text.</summary>
        private sealed class Server : IDisposable
        {
            private readonly HttpListener listener = new();
            public readonly string Url;
            public readonly List<(string Path, string Body)> Requests = new();
            /// <summary>
            /// Set after each answered request and never reset by the server, so a test calls Reset
            /// before waiting for a later request.
            /// </summary>
            public readonly System.Threading.ManualResetEventSlim Received = new();

            public Server(string answer)
            {
                // Binding to port 0 makes the system assign a free port, which is read and then
                // released before the HttpListener takes it on localhost.
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = $"http://localhost:{port}/";
                listener.Prefixes.Add(Url);
                listener.Start();
                // A background loop reads each request body and records the path and body under a
                // lock. It writes the fixed answer and closes the response, then sets Received, so
                // Requests already holds the entry when a Wait returns.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    while (listener.IsListening)
                    {
                        var context = await listener.GetContextAsync();
                        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        lock (Requests) Requests.Add((context.Request.Url.AbsolutePath, body));
                        var bytes = Encoding.UTF8.GetBytes(answer);
                        context.Response.OutputStream.Write(bytes);
                        context.Response.Close();
                        Received.Set();
                    }
                });
            }

            /// <summary>
            /// Closing the listener ends IsListening and with it the request loop.
            /// </summary>
            public void Dispose() => listener.Close();
        }
    }
}
