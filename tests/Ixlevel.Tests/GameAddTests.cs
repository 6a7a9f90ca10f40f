/*
 * Checks the new game page on phones of newly created users against a game server that each test
 * instance starts and stops. The tests set difficulty and categories and check that both are kept
 * when the page is opened again. They then challenge opponents in each offered way: a random user,
 * a friend from the picker, the preset opponent of a profile and a recent opponent, and finally
 * one who has blocked the player. Created games are counted as rows on the main page once every
 * modal has closed.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Ixlevel.Tests
{
    /// <summary>
    /// The new game page: its settings and the ways to challenge an opponent.
    /// </summary>
    public class GameAddTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };

        public GameAddTests()
        {
            server.Start(0, 0);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Settings, See friends, Add friend, a search for the name, and the found user's profile.
        /// </summary>
        static void OpenProfile(DeviceProcess device, string name)
        {
            // The same steps as the friends tests' search helper, sent as one list; the waits
            // cover the server's search reply and the profile load.
            foreach (string command in new[] { "tap Settings", "tap See friends", "tap Add friend", "type 1=" + name, "enter 1" })
                device.Send(command);
            device.WaitFor("row: " + name);
            device.Send("tap " + name);
            device.WaitFor("Block profile");
        }

        [Fact]
        public void SettingsAreKeptAndShownInTheSectionHeaders()
        {
            using (var device = DeviceProcess.LogInNewUser(server.Port, "anna"))
            {
                device.Send("tap New game");
                device.Send("tap Difficulty");
                // Choosing Hard makes the Difficulty section header show "Hard".
                Assert.Contains("label: Hard [tap]", device.Send("tap Hard"));
                device.Send("tap Categories");
                // After the Geography tap the random opponent button is disabled; after the taps
                // on the other four categories the header lists all five, and the button line ends
                // right after its text, with no [disabled].
                Assert.Contains("button: New quiz against a random opponent [disabled]", device.Send("tap Geography ("));
                foreach (string category in new[] { "History", "Music", "Science", "Sports" })
                    device.Send("tap " + category + " (");
                Assert.Contains("label: Geography, History, Music, Science, Sports [tap]", device.Screen);
                Assert.Contains("button: New quiz against a random opponent\n", device.Screen);

                device.Send("tap \\uF00D");
                string page = device.Send("tap New game");
                Assert.Contains("label: Difficulty [tap]\nlabel: Hard [tap]", page);
                Assert.Contains("label: Geography, History, Music, Science, Sports [tap]", page);
            }
        }

        [Fact]
        public void ARandomOpponentIsChallengedOrNoneIsFound()
        {
            using (var anna = DeviceProcess.LogInNewUser(server.Port, "anna"))
            {
                anna.Send("tap New game");
                anna.Send("tap New quiz against a random opponent");
                // With anna the only user, the random search ends in the "No opponent found"
                // popup.
                Assert.Contains("label: No opponent found\nlabel: No opponent could be found.", anna.WaitFor("No opponent found"));
                anna.Send("tap Okay");
                anna.Send("tap \\uF00D");

                using (DeviceProcess.LogInNewUser(server.Port, "bob"))
                {
                    // Once bob is logged in he is the only possible opponent, and the new game is
                    // listed with anna to move.
                    MainPageTests.NewRandomGame(anna);
                    Assert.Contains("label: Your turn\nrow: bob | Last played 0m | Your turn", anna.Screen);
                }
            }
        }

        [Fact]
        public void AFriendFromThePickerAndThePresetOpponentOfAProfileAreChallenged()
        {
            using (DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenProfile(alice, "bob");
                alice.Send("tap Add friend");
                alice.Send("tap Start new quiz");
                alice.Send("tap New quiz against bob");
                alice.WaitFor("Invitation sent");
                alice.Send("tap Okay");
                // Backs out of the popup, modal and profile screens to the main page, then opens
                // the friend picker on the new game page.
                foreach (string command in new[] { "back", "tap Close window", "back", "tap Close window", "tap New game", "tap Choose from your friends" })
                    alice.Send(command);
                alice.WaitFor("row: bob");
                alice.Send("tap bob");
                alice.WaitFor("Invitation sent");
                alice.Send("tap Okay");
                // WaitFor with shown false waits until no "== modal" line is left; the main page
                // must then list two games against bob, one for each invitation, both with anna to
                // move.
                Assert.Equal(2, Regex.Matches(alice.WaitFor("== modal", false), "row: bob \\| Last played 0m \\| Your turn").Count);
            }
        }

        [Fact]
        public void ARecentOpponentIsChallengedAgainUntilHeBlocks()
        {
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                MainPageTests.NewRandomGame(alice);
                alice.Send("tap New game");
                // After one game with bob he is offered under Recent opponents as a one-tap
                // challenge; challenging him again adds a second bob row.
                Assert.Contains("label: Recent opponents\nbutton: bob (New quiz against bob)", alice.Screen);
                alice.Send("tap bob (New quiz against bob)");
                alice.WaitFor("Invitation sent");
                alice.Send("tap Okay");
                Assert.Equal(2, Regex.Matches(alice.WaitFor("== modal", false), "row: bob").Count);

                OpenProfile(bob, "alice");
                bob.Send("tap Block profile");
                bob.WaitFor("The profile is now blocked.");
                alice.Send("tap New game");
                alice.Send("tap bob (New quiz against bob)");
                // Once bob has blocked alice, the same button ends in a Blocked notice instead of
                // an invitation.
                Assert.Contains("label: Blocked\nlabel: You cannot start a game with this profile.", alice.WaitFor("label: Blocked"));
            }
        }
    }
}
