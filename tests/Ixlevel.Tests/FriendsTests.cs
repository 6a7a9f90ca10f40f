/*
 * Drives phones of newly created users, each a DeviceProcess, against a game server that the
 * constructor starts and Dispose stops; xUnit builds a new instance for every test, so each test
 * gets its own server and its own users. A test signs up the users it needs, reaches another
 * user's profile through OpenProfileFromSearch, then taps and types through the screens and
 * asserts on the printed screen text. A phone that is only needed as a searchable user stays open
 * in a using without a variable until the test ends.
 */
using System;
using Xunit;

namespace Ixlevel.Tests
{
    /// <summary>
    /// Friends, search, profiles and blocks, on two phones of new users against one game server.
    /// </summary>
    public class FriendsTests : IDisposable
    {
        /// <summary>
        /// Log is given a handler that drops every line, so the server prints nothing while the
        /// tests run.
        /// </summary>
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };

        public FriendsTests()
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
        static void OpenProfileFromSearch(DeviceProcess device, string name)
        {
            // Each Send returns only once the next screen is printed, so these steps run strictly
            // in order; the two WaitFor calls cover the search reply and the profile load, which
            // come from the server later.
            device.Send("tap Settings");
            device.Send("tap See friends");
            device.Send("tap Add friend");
            device.Send("type 1=" + name);
            device.Send("enter 1");
            device.WaitFor("row: " + name);
            device.Send("tap " + name);
            // "Block profile" serves as the sign that the found user's profile page is up.
            device.WaitFor("Block profile");
        }

        [Fact]
        public void FriendsListShowsTheFriendOpensTheProfileAndRemovesFromTheContextMenu()
        {
            // bob only has to exist as a user for alice's search, so his phone gets no name and is
            // just kept open until the block ends.
            using (DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenProfileFromSearch(alice, "bob");
                alice.Send("tap Add friend");
                // Adding turns the button into "Remove friend"; waiting for it lets the server
                // store the friendship before the friends list is opened.
                alice.WaitFor("Remove friend");
                alice.Send("back");
                alice.Send("tap Close window");
                // The friends list puts bob under the letter label "B", and his row carries a
                // Remove context action.
                Assert.Contains("label: B\nrow: bob  [context: Remove]", alice.WaitFor("row: bob"));

                alice.Send("tap bob");
                Assert.StartsWith("== page: FriendShowPage", alice.WaitFor("Remove friend"));
                alice.Send("back");
                // "context bob=Remove" runs the Remove action of bob's row; the list then falls
                // back to its empty text.
                alice.Send("context bob=Remove");
                Assert.DoesNotContain("row: bob", alice.WaitFor("You have no friends yet."));
            }
        }

        [Fact]
        public void SearchNeedsThreeLettersAndListsTheUsersWhoseNameHoldsTheText()
        {
            using (DeviceProcess.LogInNewUser(server.Port, "bobby"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                alice.Send("tap Settings");
                alice.Send("tap See friends");
                alice.Send("tap Add friend");
                alice.Send("type 1=bo");
                // Two letters give an alert instead of results; Okay closes it before the next
                // try.
                Assert.Contains("Type at least 3 letters to search.", alice.Send("enter 1"));
                alice.Send("tap Okay");
                // "BBY" finds "bobby" even though the case differs, and the list holds only users
                // whose name contains the text, so alice is not listed.
                alice.Send("type 1=BBY");
                alice.Send("enter 1");
                Assert.Contains("row: bobby", alice.WaitFor("row: bobby"));
                Assert.DoesNotContain("row: alice", alice.Screen);
            }
        }

        [Fact]
        public void ProfileShowsTheStatsTheDuelRecordAndTheAchievementsAndOpensThePhotos()
        {
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                // alice's random game can only go to bob, the one other user here; bob gives it up
                // from his games list, so alice wins and bob has one lost game.
                MainPageTests.NewRandomGame(alice);
                bob.WaitFor("row: alice |");
                bob.Send("context alice=Give up");
                bob.Send("tap Yes");
                alice.WaitFor("Won");

                OpenProfileFromSearch(alice, "bob");
                // On bob's profile, seen by alice: 0 of 1 games won overall, and in their duel
                // record one game, won by alice at 100%, with no line for ties.
                Assert.Contains("label: Games won\nlabel: 0 of 1\n", alice.Screen);
                Assert.Contains("label: Games against bob\nlabel: 1\nlabel: Games won\nlabel: 100%\n", alice.Screen);
                Assert.DoesNotContain("tied", alice.Screen);
                // bob has the First game achievement, tappable, but not First win, as he lost his
                // only game.
                Assert.Contains("label: First game [tap]\nlabel: Achievements\n", alice.Screen);
                Assert.DoesNotContain("First win", alice.Screen);

                alice.Send("tap First game");
                Assert.Contains("== popup: PopupAchievement", alice.Screen);
                alice.Send("back");
                // Tapping the ProfileFull image opens the photo popup.
                alice.Send("tap ProfileFull");
                Assert.Contains("== popup: PopupPhoto", alice.Screen);
            }
        }

        [Fact]
        public void AddingAndRemovingOnTheProfileShowsInTheFriendsList()
        {
            using (DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenProfileFromSearch(alice, "bob");
                alice.Send("tap Add friend");
                alice.WaitFor("Remove friend");
                alice.Send("back");
                alice.Send("tap Close window");
                alice.WaitFor("row: bob");

                alice.Send("tap bob");
                alice.WaitFor("Remove friend");
                // Removing on the profile flips the button back to "Add friend", and after back
                // the friends list is empty again.
                alice.Send("tap Remove friend");
                Assert.Contains("button: Add friend", alice.WaitFor("button: Add friend"));
                alice.Send("back");
                Assert.DoesNotContain("row: bob", alice.WaitFor("You have no friends yet."));
            }
        }

        [Fact]
        public void BlockingAFriendAsksFirstAndShowsOnBothProfiles()
        {
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenProfileFromSearch(alice, "bob");
                alice.Send("tap Add friend");
                alice.WaitFor("Remove friend");
                // Blocking a friend first shows a warning alert; only after Okay is the block done
                // and confirmed.
                alice.Send("tap Block profile");
                Assert.Contains("Blocking this profile also removes it from your friends.", alice.WaitFor("== popup: PopupAlert"));
                alice.Send("tap Okay");
                alice.WaitFor("The profile is now blocked.");
                alice.Send("tap Okay");
                // While the block stands, alice's view of bob shows Unblock and offers no "Start
                // new quiz".
                Assert.Contains("button: Unblock profile", alice.WaitFor("Unblock profile"));
                Assert.DoesNotContain("Start new quiz", alice.Screen);

                // bob's phone sees the other side: a blocked notice and no Add friend button.
                OpenProfileFromSearch(bob, "alice");
                Assert.Contains("This profile has blocked you", bob.Screen);
                Assert.DoesNotContain("button: Add friend", bob.Screen);

                alice.Send("tap Unblock profile");
                alice.WaitFor("== popup: PopupAlert");
                alice.Send("tap Okay");
                // Unblocking brings back "Start new quiz", and "Add friend" rather than "Remove
                // friend", because the block removed the friendship.
                Assert.Contains("button: Add friend", alice.WaitFor("Start new quiz"));
            }
        }

        [Fact]
        public void BlockedListCountsOpensTheProfileAndUnblocks()
        {
            using (DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenProfileFromSearch(alice, "bob");
                alice.Send("tap Block profile");
                alice.WaitFor("The profile is now blocked.");
                alice.Send("tap Okay");
                // back, Close window and back leave the profile, the search and the friends list,
                // reaching the page that has "See blocked profiles".
                alice.Send("back");
                alice.Send("tap Close window");
                alice.Send("back");

                alice.Send("tap See blocked profiles");
                // The header counts the blocked profiles out of 5; after Remove it reads 0 / 5
                // along with the empty text.
                Assert.Contains("label: Blocked (1 / 5)\nrow: bob  [context: Remove]", alice.WaitFor("row: bob"));
                alice.Send("tap bob");
                Assert.Contains("button: Unblock profile", alice.WaitFor("Unblock profile"));
                alice.Send("back");
                alice.Send("context bob=Remove");
                Assert.Contains("You have not blocked any profiles.", alice.WaitFor("Blocked (0 / 5)"));
            }
        }

        [Fact]
        public void NewGameFromTheProfileAndTheFriendPicker()
        {
            using (DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenProfileFromSearch(alice, "bob");
                alice.Send("tap Add friend");
                alice.WaitFor("Remove friend");
                // From a friend's profile the new game modal opens with bob already set as the
                // opponent.
                alice.Send("tap Start new quiz");
                Assert.Contains("button: New quiz against bob", alice.WaitFor("== modal: GameAddPage"));

                // The friend picker lists bob; choosing him sends the invitation and closes the
                // picker.
                alice.Send("tap Choose from your friends");
                Assert.Contains("row: bob", alice.WaitFor("== modal: FriendsPage"));
                alice.Send("tap bob");
                Assert.DoesNotContain("== modal: FriendsPage", alice.WaitFor("Invitation sent"));
                // The device log must show the GameCreate package going out to the server.
                Assert.Contains("Package OUT >> GameCreate", alice.Log);
            }
        }
    }
}
