/*
 * Exercises the settings area of a logged-in app against a new game server for each test: row
 * navigation, the sound switch, deleting and editing a profile with photo upload, support tickets,
 * help, the about page with its hidden debug rows, the log viewer and the debug popup gallery. The
 * Settings helper creates a profile, opens SettingsPage and passes extra environment entries to
 * the device process, which the photo tests use to point uploads at the server's HTTP port and to
 * choose the file the picker returns. Some tests switch server state such as RefuseTickets or read
 * server.Tickets to see what reached the server.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IxlevelShared;
using SkiaSharp;
using Xunit;

namespace Ixlevel.Tests
{
    public class SettingsTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };

        public SettingsTests()
        {
            server.Start(0, 0);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// A fresh phone logged in with a new profile, on SettingsPage.
        /// </summary>
        DeviceProcess Settings(string name, params string[] env)
        {
            // Each env entry is passed to the device process as a NAME=value string.
            var device = DeviceProcess.LogInNewUser(server.Port, name, env);
            // Fails at once if the Settings tap does not land on SettingsPage.
            Assert.StartsWith("== page: SettingsPage", device.Send("tap Settings"));
            return device;
        }

        [Fact]
        public void RowsOpenTheirPagesAndTheSoundSwitchIsKept()
        {
            string dataDir;
            using (var device = Settings("rows"))
            {
                // A new profile shows the ad free row as No.
                Assert.Contains("label: Ad free [tap]\nlabel: No [tap]", device.Screen);
                // Each row must open its page, checked on the first screen line only, and back
                // must return to SettingsPage before the next row.
                foreach (var (row, page) in new[] { ("About", "AboutPage"), ("Help", "HelpPage"), ("Contact", "ContactPage"), ("Edit profile", "ProfileEditPage"),
                    ("Your profile", "FriendShowPage"), ("See friends", "FriendsPage"), ("See blocked profiles", "BlockedPage"), ("Ad free", "ShopPage"), ("Buy ad free and lifelines", "ShopPage") })
                {
                    Assert.Contains(page, device.Send("tap " + row).Split('\n')[0]);
                    Assert.StartsWith("== page: SettingsPage", device.Send("back"));
                }
                // One toggle turns sound off, and it is still off after leaving and reopening
                // Settings.
                Assert.Contains("switch 1: Use sound = off", device.Send("toggle Use sound"));
                device.Send("back");
                Assert.Contains("switch 1: Use sound = off", device.Send("tap Settings"));
                dataDir = device.DataDir;
            }
            // Restarting with sound off must skip preloading the sounds.
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
            {
                device.WaitFor("== page: MainPage");
                Assert.DoesNotContain("Sounds preloaded", device.Log);
            }
        }

        [Fact]
        public void DeleteProfileLogsOutAndItsLoginFailsAfter()
        {
            using (var device = Settings("gone"))
            {
                device.Send("tap Delete profile");
                device.Send("tap Yes");
                // After the deletion the app is on the login page with the notice, and logging in
                // again with the old name and the password secret is refused.
                Assert.StartsWith("== page: UserLoginPage", device.WaitFor("Your profile has been deleted."));
                foreach (string command in new[] { "tap Okay", "type 1=gone", "type 2=secret", "tap Log in" })
                    device.Send(command);
                Assert.Contains("The username or password is wrong.", device.WaitFor("== popup"));
            }
        }

        [Fact]
        public void EditProfileChangesTheShownNameOrShowsTheServersPopupAndUploadsOrRemovesThePhoto()
        {
            // Creates the profile taken so that renaming the editor to that username is refused.
            Settings("taken").Dispose();
            string photo = Path.Combine(Path.GetTempPath(), "ixlevel-test-" + Guid.NewGuid().ToString("N") + ".png");
            // Writes a 40x30 PNG with SkiaSharp for the photo picker to return.
            using (var image = SKImage.Create(new SKImageInfo(40, 30)))
            using (var file = File.Create(photo))
                image.Encode(SKEncodedImageFormat.Png, 100).SaveTo(file);
            // Uploads go to the server's HTTP port and the picker returns the PNG written above.
            using (var device = Settings("editor", "IXLEVEL_UPLOAD_URL=http://127.0.0.1:" + server.HttpPort + "/", "IXLEVEL_PICK_PHOTO=" + photo))
            {
                device.Send("tap Edit profile");
                device.Send("type Enter your name=Eddie Editor");
                device.Send("tap Save");
                device.WaitFor("Your profile has been saved.");
                device.Send("tap Okay");
                device.Send("back");
                Assert.Contains("label: Eddie Editor", device.Send("tap Your profile"));
                device.Send("back");
                device.Send("tap Edit profile");
                device.Send("type Enter your username=taken");
                device.Send("tap Save");
                Assert.Contains("This username is already taken.", device.WaitFor("== popup"));
                device.Send("tap Okay");
                // Each choice decides whether the menu offers removal next time: choosing or
                // taking a photo uploads it and adds Remove the photo, while removing asks for Yes
                // and drops that option.
                foreach (var (choice, removable) in new[] { ("Choose an existing photo", true), ("Remove the photo", false), ("Take a new photo", true) })
                {
                    Assert.Contains("button: " + choice, device.Send("tap Upload or remove photo"));
                    device.Send("tap " + choice);
                    if (!removable)
                        device.Send("tap Yes");
                    // Gives the upload or the removal a second before the menu is checked.
                    device.Send("wait 1");
                    Assert.Equal(removable, device.Send("tap Upload or remove photo").Contains("button: Remove the photo"));
                    device.Send("back");
                }
                // Only the two uploads, choose and take, log a name of 32 hex digits ending in
                // .jpg, so removing the photo uploads nothing.
                Assert.Equal(2, Regex.Matches(device.Log, "Image upload response : [0-9a-f]{32}.jpg").Count);
            }
        }

        [Fact]
        public void APickedFileThatIsNoPhotoShowsTheUploadError()
        {
            string file = Path.Combine(Path.GetTempPath(), "ixlevel-test-" + Guid.NewGuid().ToString("N") + ".jpg");
            // Plain text under a .jpg name is handed to the app as the picked photo.
            File.WriteAllText(file, "not a photo");
            using (var device = Settings("painter", "IXLEVEL_UPLOAD_URL=http://127.0.0.1:" + server.HttpPort + "/", "IXLEVEL_PICK_PHOTO=" + file))
            {
                device.Send("tap Edit profile");
                device.Send("tap Upload or remove photo");
                device.Send("tap Choose an existing photo");
                // Waits until the spinner is gone, then expects the alert with the failure text.
                Assert.Contains("== popup: PopupAlert\nlabel: Upload failed\nlabel: The photo could not be uploaded.", device.WaitFor("PopupSpinner", false));
            }
        }

        [Fact]
        public void SupportTicketIsCheckedSentAndStored()
        {
            using (var device = Settings("helpme"))
            {
                device.Send("tap Contact");
                // Sending with empty fields is refused with the same message the server refusal
                // shows later.
                Assert.Contains("Your message could not be sent.", device.Send("tap Send"));
                foreach (string command in new[] { "tap Okay", "type Your name=Helen", "type What is it about=Crash", "type Describe the issue=It crashed" })
                    device.Send(command);
                // With RefuseTickets set the server rejects the filled ticket, and the form must
                // keep what was typed, such as Crash in entry 3.
                server.RefuseTickets = true;
                device.Send("tap Send");
                string refused = device.WaitFor("== popup: PopupAlert");
                Assert.Contains("Your message could not be sent.", refused);
                Assert.Contains("entry 3: What is it about? = Crash\n", refused);
                // With refusal off the same form is sent again; after success the subject entry is
                // empty.
                server.RefuseTickets = false;
                foreach (string command in new[] { "tap Okay", "tap Send" })
                    device.Send(command);
                Assert.Contains("entry 3: What is it about? = \n", device.WaitFor("Thank you. We will answer as soon as we can."));
                var ticket = Assert.Single(server.Tickets);
                // Exactly one ticket is stored, holding the typed fields, status Created and three
                // log lines.
                Assert.Equal(("Crash", "It crashed", "Helen", TicketStatus.Created, 3), (ticket.Subject, ticket.Message, ticket.Name, ticket.Status, ticket.LogLines.Count));
            }
        }

        [Fact]
        public void HelpAsksForTheDocumentAndShowsTheHelpPageOfTheLanguage()
        {
            using (var device = Settings("reader"))
            {
                // Help opens a web page whose language parameter follows the app language.
                Assert.Contains("web: https://help.example/app/help/default.aspx?language=English", device.Send("tap Help"));
                // Polls up to 40 half-second waits for the help document answer from the server.
                for (int i = 0; i < 40 && !device.Log.Contains("Package IN  << GetHelpDocumentResponse"); i++)
                    device.Send("wait 0.5");
                Assert.Contains("Package IN  << GetHelpDocumentResponse", device.Log);
                // Five taps on the title show the debug rows, tap da switches the app language to
                // Dansk, and Help then opens the Danish page.
                foreach (string command in new[] { "back", "tap About", "tap Ixlevel", "tap Ixlevel", "tap Ixlevel", "tap Ixlevel", "tap Ixlevel", "tap da", "back" })
                    device.Send(command);
                Assert.Contains("web: https://help.example/app/help/default.aspx?language=Dansk", device.Send("tap Help"));
            }
        }

        [Fact]
        public void AboutShowsTheRowsAndFiveTapsTheDebugRowsLanguagesAndClearPreferences()
        {
            using (var device = Settings("curious"))
            {
                // Turns sound off so the later Clear can be seen restoring it to on.
                device.Send("toggle Use sound");
                string about = device.Send("tap About");
                // The about page shows the server address with the test port and the connected
                // state; device details stay hidden until the title has been tapped five times.
                Assert.Contains("label: Server address\nlabel: 127.0.0.1:" + server.Port + "\nlabel: Connection state\nlabel: Connected", about);
                Assert.DoesNotContain("Device information", about);
                for (int i = 0; i < 5; i++)
                    about = device.Send("tap Ixlevel");
                Assert.Contains("label: Device\nlabel: Stand-in Virtual Phone", about);
                // da sets AppLanguage to Dansk and None sets it back to English.
                Assert.Contains("label: AppLanguage\nlabel: Dansk", device.Send("tap da"));
                Assert.Contains("label: AppLanguage\nlabel: English", device.Send("tap None"));
                // Revoke all signs out of the social providers and confirms it in an alert.
                string revoked = device.Send("tap Revoke all");
                Assert.Contains("GoogleIsLoggedIn   : False", revoked);
                Assert.Contains("== alert: Clear social logins\nlabel: All social logins have been revoked!\nbutton: Okay", revoked);
                device.Send("tap Okay");
                Assert.StartsWith("== page: DebuggerPage", device.Send("tap Show loglines"));
                device.Send("back");
                // Clear asks through an alert, and no alert may remain after Okay and the two
                // backs.
                Assert.Contains("== alert: Clear preferences", device.Send("tap Clear"));
                foreach (string command in new[] { "tap Okay", "back", "back" })
                    Assert.DoesNotContain("== alert:", device.Send(command));
                // The cleared preferences bring the sound switch back to on.
                Assert.Contains("switch 1: Use sound = on", device.Send("tap Settings"));
            }
        }

        [Fact]
        public void LogViewerListsTheLogAndFiltersIt()
        {
            using (var device = Settings("debugger"))
            {
                foreach (string command in new[] { "tap About", "tap Ixlevel", "tap Ixlevel", "tap Ixlevel", "tap Ixlevel", "tap Ixlevel" })
                    device.Send(command);
                // Takes the last label line of the log viewer; it has to be at least 26 characters
                // long for the substring below.
                string line = device.Send("tap Show loglines").Split('\n').Last(l => l.StartsWith("label: "));
                // Six characters from index 20 of that line are typed as the filter, so the line
                // must stay listed, while a filter that matches nothing hides it.
                device.Send("type 1=" + line.Substring(20, 6));
                Assert.Contains(line, device.Send("enter 1"));
                device.Send("type 1=no such line");
                Assert.DoesNotContain(line, device.Send("enter 1"));
            }
        }

        [Fact]
        public void DebugGalleryShowsEachPopupKindAndOpensTheGame()
        {
            // A second user stays logged in for the whole test while gallery starts a random game.
            using (DeviceProcess.LogInNewUser(server.Port, "rival"))
            using (var device = DeviceProcess.LogInNewUser(server.Port, "gallery"))
            {
                MainPageTests.NewRandomGame(device);
                // The escaped glyph label opens the debug StylesPage.
                Assert.StartsWith("== page: StylesPage", device.Send("tap \\uF188"));
                // Each row names a gallery button, text it shows and the command that dismisses
                // it, and that text must be gone after the command. An empty button means the text
                // is already on screen from the previous row's answer: tapping Harold Robbins on
                // the game card shows the correct-answer label, which tap SCORE then dismisses.
                foreach (var (button, shown, answer) in new[] { ("Alert", "label: Min titel", "tap button 1"), ("Action sheet", "button: [btn1]", "tap btn1"),
                    ("Notification", "label: Test message", "tap Test message"), ("Spinner", "label: Tester fester", "wait 6"), ("Game card", "label: Biologi til 400", "tap Harold Robbins"),
                    ("", "label: Your answer is correct.", "tap SCORE"), ("Popup alert", "label: The friend could not be removed.", "tap Okay"),
                    ("Popup action sheet", "button: Take a new photo", "tap Choose an existing photo"), ("Popup game card", "label: Tester til 100", "back"), ("Interstitial", "== modal: Ad", "back") })
                {
                    Assert.Contains(shown, button == "" ? device.Screen : device.Send("tap " + button));
                    Assert.DoesNotContain(shown, device.Send(answer));
                }
                // Game page timing opens a page whose title holds GamePlayPage2.
                Assert.Contains("(GamePlayPage2)", device.Send("tap Game page timing"));
                device.Send("back");
                // Another escaped glyph label closes the gallery back to MainPage.
                Assert.StartsWith("== page: MainPage", device.Send("tap \\uF00D"));
            }
        }
    }
}
