/*
 * Runs the app's text screen inside the test process once for the whole class, through the App
 * fixture, against a game server whose log is kept for checks. The fixture sets the data directory
 * and server address in environment variables before TextScreen.Start, then passes the wizard and
 * creates the profile shopper, so every test shares one logged-in app and its state. Each test's
 * constructor goes back three times and must land on MainPage, and a purchase succeeds only after
 * InAppBillingImplementation.SetPaidForTest names its product.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DeviceStandIn;
using Plugin.InAppBilling;
using Xunit;

namespace Ixlevel.Tests
{
    /// <summary>
    /// The shop runs in this process (the device stand-in's text screen, started once for the class), so that
    /// a test's own InAppBillingImplementation.SetPaidForTest call pays for a purchase the app then makes.
    /// </summary>
    public class ShopTests : IClassFixture<ShopTests.App>
    {
        public class App : IDisposable
        {
            /// <summary>
            /// Appends from the server and reads through Received both take this lock.
            /// </summary>
            public readonly List<string> ServerLog = new List<string>();
            readonly GameServer.Server server;

            public App()
            {
                server = new GameServer.Server { Log = line => { lock (ServerLog) ServerLog.Add(line); } };
                server.Start(0, 0);
                // Both are set before TextScreen.Start, so the app starts on a new data directory
                // and this server's address.
                Environment.SetEnvironmentVariable("IXLEVEL_DATA_DIR", Path.Combine(Path.GetTempPath(), "ixlevel-test-" + Guid.NewGuid().ToString("N")));
                Environment.SetEnvironmentVariable("IXLEVEL_SERVER", "127.0.0.1:" + server.Port);
                TextScreen.Start();
                Run("tap Okay, continue", "tap Okay, continue", "tap Create new profile", "type Enter your name=Shopper", "type Enter your username=shopper",
                    "type Enter your password=secret1", "type Enter your email=shop@test.dk", "type Repeat email=shop@test.dk", "tap New profile");
                // Polls up to 20 half-second waits for MainPage after the profile is created; the
                // loop body is empty and the condition runs each wait.
                for (int i = 0; i < 20 && !Run("wait 0.5").StartsWith("== page: MainPage"); i++) ;
            }

            public bool Received(string command)
            {
                // Matches "IN  << " plus the package name and a space, so a longer package name
                // that only begins with the same text does not count.
                lock (ServerLog) return ServerLog.Any(l => l.StartsWith("IN  << " + command + " "));
            }

            public void Dispose() => server.Stop();
        }

        readonly App app;

        public ShopTests(App app)
        {
            this.app = app;
            // Three backs from wherever the previous test left the app must reach MainPage.
            Assert.StartsWith("== page: MainPage", Run("back", "back", "back"));
        }

        static string Run(params string[] commands)
        {
            // Returns the screen after the last command, or null when no command is given.
            string screen = null;
            foreach (string command in commands)
                screen = TextScreen.Execute(command);
            return screen;
        }

        static string RunUntil(string text, params string[] commands)
        {
            string screen = Run(commands);
            // Waits up to 20 half-second steps for the text and returns the last screen either
            // way, so the caller's assertion reports a miss.
            for (int i = 0; i < 20 && !screen.Contains(text); i++)
                screen = Run("wait 0.5");
            return screen;
        }

        /// <summary>
        /// Reads the number on the label right under the Shop button: "button: Shop\nlabel: 35"
        /// gives 35.
        /// </summary>
        static int MainPageTokens() => int.Parse(Regex.Match(Run("screen"), @"button: Shop\nlabel: (\d+)").Groups[1].Value);

        [Fact]
        public void ProductsShowTokenPacksAndPlusWithPrices()
        {
            string shop = Run("tap Shop");
            Assert.Contains("label: 10 Tokens\nlabel: 9,00\u00A0kr.\nbutton: Buy", shop);
            Assert.Contains("label: 250 Tokens\nlabel: 69,00\u00A0kr.", shop);
            Assert.Contains("label: Plus\nlabel: Plus\nlabel: 25,00\u00A0kr.\nbutton: Buy", shop);
            Assert.Contains("button: Restore purchases", shop);
        }

        [Fact]
        public void BuyTokensIsRefusedUnpaidAndCreditsThePackWhenPaid()
        {
            int before = MainPageTokens();
            // Without SetPaidForTest the first Buy fails, the token count stays the same and the
            // server never receives TokenAddGoogle.
            Assert.Contains("The purchase did not go through.", Run("tap Shop", "tap Buy"));
            Run("tap Okay", "back");
            Assert.Equal(before, MainPageTokens());
            Assert.False(app.Received("TokenAddGoogle"));

            // Marks that product as paid; Buy#2 is the Buy button the test expects to add 25
            // tokens.
            InAppBillingImplementation.SetPaidForTest("lifelines0025");
            Assert.Contains("The tokens have been added.", RunUntil("The tokens have been added.", "tap Shop", "tap Buy#2"));
            Run("tap Okay", "wait 1", "back");
            // The count on MainPage must now be the starting count plus 25.
            Assert.Equal(before + 25, MainPageTokens());
        }

        [Fact]
        public void BuyPlusMakesTheUserAdFree()
        {
            InAppBillingImplementation.SetPaidForTest("noads");
            // Buy#8 buys Plus; the server then receives NoAdsAddGoogle and Settings shows ad free
            // as Yes.
            Assert.Contains("Thank you. The app is now ad free.", RunUntil("Thank you. The app is now ad free.", "tap Shop", "tap Buy#8"));
            Run("tap Okay", "back");
            Assert.True(app.Received("NoAdsAddGoogle"));
            Assert.Contains("label: Ad free [tap]\nlabel: Yes [tap]", Run("tap Settings"));
        }

        [Fact]
        public void RestoreFindsAnOwnedPlusOrSaysItCouldNot()
        {
            // Restore with nothing paid fails, and once noads is marked paid it finds Plus.
            Assert.Contains("The purchases could not be restored.", Run("tap Shop", "tap Restore purchases"));
            InAppBillingImplementation.SetPaidForTest("noads");
            Assert.Contains("Thank you. The app is now ad free.", RunUntil("Thank you. The app is now ad free.", "tap Okay", "back", "tap Shop", "tap Restore purchases"));
            Run("tap Okay");
        }

        [Fact]
        public void CloseButtonReturnsToTheOpener()
        {
            // The shop opened from Settings must close back to SettingsPage, not to MainPage.
            Assert.StartsWith("== page: ShopPage", Run("tap Settings", "tap Buy ad free and lifelines"));
            Assert.StartsWith("== page: SettingsPage", Run("tap Close window"));
        }
    }
}
