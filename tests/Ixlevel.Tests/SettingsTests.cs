using System;
using System.Linq;
using IxlevelShared;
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

        static string Wait(DeviceProcess device, string text)
        {
            for (int i = 0; i < 40 && !device.Screen.Contains(text); i++)
                device.Send("wait 0.5");
            return device.Screen;
        }

        /// <summary>
        /// A fresh phone with a new profile (name, username and password all <paramref name="name"/>), on SettingsPage.
        /// </summary>
        DeviceProcess Settings(string name)
        {
            var device = new DeviceProcess("127.0.0.1:" + server.Port);
            Wait(device, "Okay, continue");
            foreach (string command in new[] { "tap Okay, continue", "tap Okay, continue", "tap Create new profile", "type 1=" + name, "type 2=" + name,
                "type 3=" + name, "type 4=" + name + "@test.dk", "type 5=" + name + "@test.dk", "tap New profile" })
                device.Send(command);
            Wait(device, "== page: MainPage");
            Assert.StartsWith("== page: SettingsPage", device.Send("tap Settings"));
            return device;
        }

        [Fact]
        public void RowsOpenTheirPagesAndTheSoundSwitchIsKept()
        {
            using (var device = Settings("rows"))
            {
                Assert.Contains("label: Ad free [tap]\nlabel: No [tap]", device.Screen);
                foreach (var (row, page) in new[] { ("About", "AboutPage"), ("Help", "HelpPage"), ("Contact", "ContactPage"), ("Edit profile", "ProfileEditPage"),
                    ("Your profile", "FriendShowPage"), ("See friends", "FriendsPage"), ("See blocked profiles", "BlockedPage"), ("Ad free", "ShopPage"), ("Buy ad free and lifelines", "ShopPage") })
                {
                    Assert.Contains(page, device.Send("tap " + row).Split('\n')[0]);
                    Assert.StartsWith("== page: SettingsPage", device.Send("back"));
                }
                Assert.Contains("switch 1: Use sound = off", device.Send("toggle Use sound"));
                device.Send("back");
                Assert.Contains("switch 1: Use sound = off", device.Send("tap Settings"));
            }
        }

        [Fact]
        public void LogOutReturnsToTheLoginPage()
        {
            using (var device = Settings("leaver"))
            {
                Assert.Contains("Do you want to log out?", device.Send("tap Log out"));
                device.Send("tap Yes");
                Assert.StartsWith("== page: UserLoginPage", Wait(device, "== page: UserLoginPage"));
                Assert.Contains("Package IN  << UserLogoutResponse", device.Log);
            }
        }

        [Fact]
        public void DeleteProfileLogsOutAndItsLoginFailsAfter()
        {
            using (var device = Settings("gone"))
            {
                device.Send("tap Delete profile");
                device.Send("tap Yes");
                Assert.StartsWith("== page: UserLoginPage", Wait(device, "Your profile has been deleted."));
                foreach (string command in new[] { "tap Okay", "type 1=gone", "type 2=gone", "tap Log in" })
                    device.Send(command);
                Assert.Contains("The username or password is wrong.", Wait(device, "== popup"));
            }
        }

        [Fact]
        public void EditProfileChangesTheShownNameOrShowsTheServersPopup()
        {
            Settings("taken").Dispose();
            using (var device = Settings("editor"))
            {
                device.Send("tap Edit profile");
                device.Send("type Enter your name=Eddie Editor");
                device.Send("tap Save");
                Wait(device, "Your profile has been saved.");
                device.Send("tap Okay");
                device.Send("back");
                Assert.Contains("label: Eddie Editor", device.Send("tap Your profile"));
                device.Send("back");
                device.Send("tap Edit profile");
                device.Send("type Enter your username=taken");
                device.Send("tap Save");
                Assert.Contains("This username is already taken.", Wait(device, "== popup"));
            }
        }

        [Fact]
        public void SupportTicketIsCheckedSentAndStored()
        {
            using (var device = Settings("helpme"))
            {
                device.Send("tap Contact");
                Assert.Contains("Your message could not be sent.", device.Send("tap Send"));
                foreach (string command in new[] { "tap Okay", "type Your name=Helen", "type What is it about=Crash", "type Describe the issue=It crashed", "tap Send" })
                    device.Send(command);
                Assert.Contains("entry 3: What is it about? = \n", Wait(device, "Thank you. We will answer as soon as we can."));
                var ticket = Assert.Single(server.Tickets);
                Assert.Equal(("Crash", "It crashed", "Helen", TicketStatus.Created, 3), (ticket.Subject, ticket.Message, ticket.Name, ticket.Status, ticket.LogLines.Count));
            }
        }

        [Fact]
        public void HelpAsksForTheDocumentAndShowsTheHelpPageOfTheLanguage()
        {
            using (var device = Settings("reader"))
            {
                Assert.Contains("web: https://help.example/app/help/default.aspx?language=English", device.Send("tap Help"));
                Assert.Contains("Package IN  << GetHelpDocumentResponse", device.Log);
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
                device.Send("toggle Use sound");
                string about = device.Send("tap About");
                Assert.Contains("label: Server address\nlabel: 127.0.0.1:" + server.Port + "\nlabel: Connection state\nlabel: Connected", about);
                Assert.DoesNotContain("Device information", about);
                for (int i = 0; i < 5; i++)
                    about = device.Send("tap Ixlevel");
                Assert.Contains("label: Device\nlabel: Stand-in Virtual Phone", about);
                Assert.Contains("label: AppLanguage\nlabel: Dansk", device.Send("tap da"));
                Assert.Contains("label: AppLanguage\nlabel: English", device.Send("tap None"));
                Assert.Contains("GoogleIsLoggedIn   : False", device.Send("tap Revoke all"));
                Assert.StartsWith("== page: DebuggerPage", device.Send("tap Show loglines"));
                foreach (string command in new[] { "back", "tap Clear", "back", "back" })
                    device.Send(command);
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
                string line = device.Send("tap Show loglines").Split('\n').Last(l => l.StartsWith("label: "));
                device.Send("type 1=" + line.Substring(20, 6));
                Assert.Contains(line, device.Send("enter 1"));
                device.Send("type 1=no such line");
                Assert.DoesNotContain(line, device.Send("enter 1"));
            }
        }
    }
}
