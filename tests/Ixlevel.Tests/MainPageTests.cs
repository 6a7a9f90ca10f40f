using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using IxlevelShared;
using Xunit;

namespace Ixlevel.Tests
{
    /// <summary>
    /// The main page: the games list, tokens, the games' context actions, the doors and the offer banner.
    /// </summary>
    public class MainPageTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };

        public MainPageTests()
        {
            server.Start(0, 0);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// New game, a random opponent (the only other user), and back on the main page.
        /// </summary>
        internal static void NewRandomGame(DeviceProcess device)
        {
            device.Send("tap New game");
            device.Send("tap New quiz against a random opponent");
            device.WaitFor("Invitation sent");
            device.Send("tap Okay");
            device.WaitFor("== modal: GameAddPage", false);
        }

        [Fact]
        public void GamesListShowsTheGamesInTheirGroupsAndRefreshReloadsIt()
        {
            // bob exists before alice starts her game, so he is her only possible opponent.
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                Assert.Contains("label: Start a new game here", alice.Screen);
                NewRandomGame(alice);
                // A new game starts on alice's turn with 15 questions left.
                Assert.Matches("label: Your turn\\s+row: bob \\| Last played 0m \\| Your turn \\| Classic \\| New \\| 15 questions left  \\[context: Give up\\]", alice.Screen);
                Assert.Matches("label: Their turn\\s+row: alice \\|", bob.WaitFor("row: alice"));

                // bob opens the game's chat and sends "Hi". After that, alice's row for bob begins
                // with 1.
                foreach (string command in new[] { "tap alice |", "tap Chat", "type 1=Hi", "enter 1" })
                    bob.Send(command);
                Assert.Contains("row: 1 | bob | Last played", alice.WaitFor("row: 1 | bob"));

                // The refresh must add exactly one GamesGetList to the ones sent so far.
                int loads = Regex.Matches(alice.Log, "OUT >> GamesGetList").Count;
                alice.Send("refresh");
                alice.WaitFor("busy...", false);
                Assert.Equal(loads + 1, Regex.Matches(alice.Log, "OUT >> GamesGetList").Count);
                Assert.Contains("row: 1 | bob", alice.Screen);
            }
        }

        [Fact]
        public void TokensShowTheUsersCountAndFollowAFee()
        {
            using (var device = DeviceProcess.LogInNewUser(server.Port, "anna"))
            {
                // A new profile shows 20 tokens. The weekly quiz fee brings it to 15, a cost of 5.
                Assert.Contains("button: Shop\nlabel: 20\n", device.Screen);
                device.Send("tap \\uF091");
                device.Send("tap Play");
                device.Send("tap Yes");
                device.WaitFor("== page: TourPlayPage");
                // Two backs are needed: one off the play page and one off the tour page.
                device.Send("back");
                device.Send("back");
                Assert.Contains("button: Shop\nlabel: 15\n", device.WaitFor("label: 15"));
            }
        }

        [Fact]
        public void GivingUpHidingAndCleaningUpMoveTheGames()
        {
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                NewRandomGame(alice);
                NewRandomGame(alice);
                // bob waits until both of alice's games are listed, his first row followed by a
                // second alice row.
                bob.WaitFor("row: alice | Last played 0m | Their turn | Classic | New | 15 questions left  [context: Give up]\nrow: alice");
                // This gives up the first row that matches "alice".
                bob.Send("context alice=Give up");
                Assert.Contains("Do you want to give up this game?", bob.Screen);
                bob.Send("tap Yes");
                Assert.Contains("label: Game finished\nbutton: Clean up\nrow: alice | Last played 0m | Lost", bob.WaitFor("Lost"));
                Assert.Contains("label: Game finished\nbutton: Clean up\nrow: bob | Last played 0m | Won", alice.WaitFor("Won"));

                alice.Send("context Won=Hide");
                alice.Send("tap Yes");
                // Hiding her only finished game removes alice's Game finished group entirely.
                Assert.DoesNotContain("Game finished", alice.WaitFor("Won", false));
                bob.Send("tap Clean up");
                Assert.Contains("Do you want to hide all finished games?", bob.Screen);
                bob.Send("tap Yes");
                // After Clean up, bob keeps only the unfinished game under Their turn.
                Assert.Contains("label: Their turn\nrow: alice", bob.WaitFor("Lost", false));
                Assert.DoesNotContain("Game finished", bob.Screen);
            }
        }

        [Fact]
        public void TappingAGameOpensItsBoard()
        {
            using (DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                NewRandomGame(alice);
                alice.Send("tap bob | Last played");
                Assert.StartsWith("== page: GamePlayPage\nlabel: bob\n", alice.WaitFor("== page: GamePlayPage"));
            }
        }

        [Fact]
        public void EachDoorOpensItsPageAndItsCloseButtonComesBack()
        {
            using (var device = DeviceProcess.LogInNewUser(server.Port, "anna"))
            {
                // Each entry gives the door to tap, text on the page it opens, and the button that
                // closes it. The icon labels are matched by their characters.
                foreach (var (door, page, close) in new[] {
                    ("Settings", "SettingsPage", "Close window"), ("\\uF188", "StylesPage", "\\uF00D"), ("Shop", "ShopPage", "Close window"),
                    ("Leaderboards", "LeaderboardsPage", "Close window"), ("\\uF091", "TourPage", "Close window"), ("New game", "modal: GameAddPage", "\\uF00D") })
                {
                    Assert.Contains(page, device.Send("tap " + door));
                    Assert.StartsWith("== page: MainPage", device.Send("tap " + close));
                    Assert.DoesNotContain("== modal", device.Screen);
                }
                // Back on the main page must leave it where it is.
                device.Send("back");
                Assert.StartsWith("== page: MainPage", device.Screen);
                Assert.DoesNotContain("xception", device.Log);
            }
        }

        [Fact]
        public void APushOpensItsGameAndWithRdCItsChat()
        {
            using (DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                NewRandomGame(alice);
                alice.Send("tap Settings");
                // Game id 1 is the first game on this fresh server. The push opens it even from
                // Settings.
                alice.Send("push gid=1");
                Assert.StartsWith("== page: GamePlayPage\nlabel: bob", alice.WaitFor("== page: GamePlayPage"));
                // rd=c opens the game's chat instead of its board, and going back passes through
                // the game page.
                alice.Send("push gid=1 rd=c");
                Assert.StartsWith("== page: ChatPage\nlabel: Chat: bob", alice.WaitFor("== page: ChatPage"));
                Assert.StartsWith("== page: GamePlayPage", alice.Send("back"));
                Assert.StartsWith("== page: MainPage", alice.Send("back"));
            }
        }

        [Fact]
        public void OfferBannerShowsForAnOlderProfileCountsDownAndClosesForGood()
        {
            string dataDir;
            using (var device = DeviceProcess.LogInNewUser(server.Port, "olga"))
            {
                Assert.DoesNotContain("Special offer", device.Screen);
                dataDir = device.DataDir;
            }
            // The private users list is reached by reflection to backdate the profile. users[0] is
            // olga, the only user.
            var users = (List<bssUser>)typeof(GameServer.Server).GetField("users", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            // With Created three days back, the banner shows on the next start. Its countdown
            // begins just under three days, at 2d 23:59.
            users[0].Created = DateTime.Now.AddDays(-3);

            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
            {
                string countdown = Regex.Match(device.WaitFor("Special offer"), "label: The offer ends in\nlabel: (.*)\n").Groups[1].Value;
                Assert.StartsWith("2d 23:59:", countdown);
                // Six seconds later the countdown text has changed.
                device.Send("wait 6");
                Assert.DoesNotContain("label: " + countdown + "\n", device.Screen);

                // The purchase is not paid in this setup, and the banner must survive the failure.
                device.Send("tap Buy");
                device.WaitFor("== popup", false);
                Assert.Contains("Special offer", device.Screen);
                Assert.Contains("was not paid", device.Log);

                device.Send("tap X");
                Assert.Contains("Do you want to close this offer?", device.Screen);
                device.Send("tap Yes");
                Assert.DoesNotContain("Special offer", device.Screen);
            }
            // A closed offer stays closed after a restart with the same data.
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
            {
                Assert.DoesNotContain("Special offer", device.WaitFor("== page: MainPage"));
            }
        }

        [Fact]
        public void AFailedOfferPurchaseTakesNoLaterTokenReply()
        {
            string dataDir;
            using (var device = DeviceProcess.LogInNewUser(server.Port, "olga"))
                dataDir = device.DataDir;
            var users = (List<bssUser>)typeof(GameServer.Server).GetField("users", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            users[0].Created = DateTime.Now.AddDays(-3);

            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
            {
                device.WaitFor("Special offer");
                device.Send("tap Buy");
                device.WaitFor("The purchase did not go through.");
                device.Send("tap Okay");
                device.Send("tap \\uF091");
                device.WaitFor("Weekly quiz");
                device.Send("tap Play");
                device.Send("tap Yes");
                device.WaitFor("== page: TourPlayPage");
                Assert.DoesNotContain("== popup", device.Send("wait 2"));
                device.Send("back");
                // The banner is still there after the unrelated token change.
                Assert.Contains("Special offer", device.Send("back"));
            }
        }
    }
}
