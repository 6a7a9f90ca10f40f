/*
 * Checks the login flows of the app: profile creation, username and password login, automatic
 * login on restart, social sign-ins, the welcome wizard and stored preferences. xUnit makes a new
 * instance for each test, so each test gets its own server, started in the constructor and stopped
 * in Dispose. Tests either create a profile with DeviceProcess.LogInNewUser, start a new process
 * on an existing data directory to act as a restart, or write preferences.json by hand beforehand.
 * Assertions read the screen, the device log and the files in the data directory, for example that
 * neither the password nor social tokens end up in preferences.json.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Ixlevel.Tests
{
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// Log is a no-op, so server log lines are dropped.
        /// </summary>
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };

        public LoginTests()
        {
            server.Start(0, 0);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// A fresh phone past the welcome wizard, on the login page.
        /// </summary>
        DeviceProcess NewPhone()
        {
            var device = new DeviceProcess("127.0.0.1:" + server.Port);
            // Waits for the wizard button before tapping; the two taps pass the welcome page and
            // the update page, as the wizard test further down shows.
            device.WaitFor("Okay, continue");
            device.Send("tap Okay, continue");
            device.Send("tap Okay, continue");
            return device;
        }

        [Fact]
        public void NewProfileIsCreatedAndTheLoginPageLogsItIn()
        {
            using (var device = DeviceProcess.LogInNewUser(server.Port, "anna"))
            {
                Assert.Contains("SocialLoginResponse (IsSuccess: True", device.Log);
                // Matching "xception" catches both "Exception" and "exception" in the log.
                Assert.DoesNotContain("xception", device.Log);
                device.Send("tap Settings");
                // Edit profile must show the name given at creation in its first entry.
                Assert.Contains("entry 1: Enter your name = anna", device.Send("tap Edit profile"));
            }
        }

        [Fact]
        public void ProfileCreateChecksTheFieldsAndShowsTheServersRefusals()
        {
            DeviceProcess.LogInNewUser(server.Port, "taken").Dispose();
            using (var device = NewPhone())
            {
                device.Send("tap Create new profile");
                // The cases run in order on one form, so each row changes only the entries it
                // lists and keeps the rest: the fourth row keeps name Bo Test, username taken and
                // password pw1 and only makes both emails bo-x, and the fifth, with valid matching
                // emails, reaches the server and is refused for the username.
                foreach (var (entries, alert) in new[] {
                    ("1=ab", "The name must have at least 3 letters."),
                    ("1=Bo Test|2=bo|3=pw1", "Username and password must have at least 3 letters."),
                    ("2=taken|4=bo@x.dk|5=bo@y.dk", "The two emails are not the same."),
                    ("4=bo-x|5=bo-x", "The email is not valid."),
                    ("4=bo@x.dk|5=bo@x.dk", "This username is already taken."),
                    ("2=bo1|4=taken@test.dk|5=taken@test.dk", "This email is already used by another profile.") })
                {
                    // Each entry is "index=text" and is typed into the form entry with that
                    // number.
                    foreach (string entry in entries.Split('|'))
                        device.Send("type " + entry);
                    device.Send("tap New profile");
                    Assert.Contains(alert, device.WaitFor(alert));
                    // Dismisses the alert so the next case starts on the form again.
                    device.Send("tap Okay");
                }
                // After every refusal the create form must still be open.
                Assert.Contains("== modal: ProfileCreatePage", device.Screen);
            }
        }

        [Fact]
        public void LogInWithUsernameAndPasswordWrongPasswordOrEmptyFields()
        {
            DeviceProcess.LogInNewUser(server.Port, "carl").Dispose();
            using (var device = NewPhone())
            {
                // With empty fields the login is refused on the device and no SocialLogin package
                // goes out.
                Assert.Contains("Username and password must have at least 3 letters.", device.Send("tap Log in"));
                Assert.DoesNotContain("Package OUT >> SocialLogin", device.Log);
                device.Send("tap Okay");
                device.Send("type 1=carl");
                device.Send("type 2=wrong");
                device.Send("tap Log in");
                // The password typed later, secret, is the one that works; wrong gets the refusal
                // in an alert popup.
                Assert.Contains("The username or password is wrong.", device.WaitFor("== popup: PopupAlert"));
                device.Send("tap Okay");
                device.Send("type 2=secret");
                device.Send("tap Log in");
                Assert.StartsWith("== page: MainPage", device.WaitFor("== page: MainPage"));
            }
        }

        [Fact]
        public void RestartLogsInByItselfButNotAfterLogout()
        {
            // Keeps the data directory of a session that logged in, so later processes start on
            // the same stored state.
            string dataDir = DeviceProcess.LogInNewUser(server.Port, "dora").DataDir;
            Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(dataDir, "preferences.json")));
            // A process started on the same directory must log in by itself and reach MainPage.
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
            {
                Assert.StartsWith("== page: MainPage", device.WaitFor("== page: MainPage"));
                device.Send("tap Settings");
                device.Send("tap Log out");
                device.Send("tap Yes");
                Assert.StartsWith("== page: UserLoginPage", device.WaitFor("== page: UserLoginPage"));
            }
            // After logging out, the next start must stay on the login page and send no
            // SocialLogin; the 2-second wait gives an automatic login time to show up.
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
            {
                device.Send("wait 2");
                Assert.StartsWith("== page: UserLoginPage", device.Screen);
                Assert.DoesNotContain("Package OUT >> SocialLogin", device.Log);
            }
        }

        [Fact]
        public void APasswordKeptInPreferencesByAnEarlierVersionStillLogsInAndMovesOut()
        {
            DeviceProcess.LogInNewUser(server.Port, "elin").Dispose();
            // A fresh directory, written before the app starts, holds preferences with the plain
            // Password key and the ShouldShow flags already set.
            string dataDir = Path.Combine(Path.GetTempPath(), "ixlevel-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            File.WriteAllText(Path.Combine(dataDir, "preferences.json"), "{ \"Username\": \"elin\", \"Password\": \"secret\", \"Autologin\": \"True\", \"AutologinProvider\": \"Ixlevel\", " +
                "\"ShouldShow_Once_Welcome\": \"True\", \"ShouldShow_ByVersion_AppUpdatePage_1.0\": \"True\", \"ShouldShow_Once_LoginConverted\": \"True\" }");
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
                Assert.StartsWith("== page: MainPage", device.WaitFor("== page: MainPage"));
            // After that login the password must have been moved out of preferences.json.
            Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(dataDir, "preferences.json")));
        }

        [Fact]
        public void CancelledSocialSignInsReturnAndACompletedAppleSignInLogsIn()
        {
            using (var device = NewPhone())
            {
                // Before any signin answer is given, each social button fails with its own alert,
                // which is dismissed before the next button.
                foreach (var (button, alert) in new[] { ("Sign in with Apple", "The sign in failed."), ("Log in with Facebook", "The Facebook sign in failed."), ("Log in with Google", "The Google sign in failed.") })
                {
                    Assert.Contains(alert, device.Send("tap " + button));
                    device.Send("tap Okay");
                }
                // The answer to an earlier sign-in (its id_token carries another nonce) fails this one.
                device.Send("signin quizmoapp://#user_id=a7&name=Ann&id_token=" + Base64Url("{\"alg\":\"none\"}") + "." + Base64Url("{\"nonce\":\"earlier\"}") + ".");
                // This attempt must not log in; the app stays on the login page, where Create new
                // profile still opens the create form.
                device.Send("tap Sign in with Apple");
                Assert.Contains("== modal: ProfileCreatePage", device.Send("tap Create new profile"));
                device.Send("tap Close window");
                // A complete answer with user id, name, email and tokens lets the next Apple
                // sign-in finish.
                device.Send("signin quizmoapp://#user_id=a7&name=Ann&email=ann%40test.dk&access_token=at7&refresh_token=rt7");
                device.Send("tap Sign in with Apple");
                Assert.StartsWith("== page: MainPage", device.WaitFor("== page: MainPage"));
                // The login package carries empty username and password plus the provider's user
                // id and name.
                Assert.Contains("\"Provider\":\"Apple\",\"Username\":\"\",\"Password\":\"\",\"ProviderUserId\":\"a7\",\"Name\":\"Ann\"", device.Log);
                string preferences = File.ReadAllText(Path.Combine(device.DataDir, "preferences.json"));
                // The access and refresh tokens stay out of preferences.json, and the refresh
                // token is kept in securestorage.json.
                Assert.DoesNotContain("at7", preferences);
                Assert.DoesNotContain("rt7", preferences);
                Assert.Contains("\"AppleRefreshToken\": \"rt7\"", File.ReadAllText(Path.Combine(device.DataDir, "securestorage.json")));
            }
        }

        /// <summary>
        /// Base64url without padding, as used in token parts: the bytes of "hi" encode to aGk=, and
        /// trimming gives aGk; '+' and '/' become '-' and '_'.
        /// </summary>
        static string Base64Url(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        [Fact]
        public void ContactSupportOpensFromTheTitleAndCloses()
        {
            using (var device = NewPhone())
            {
                Assert.Contains("== modal: ContactPage", device.Send("tap \\uF1CD"));
                // Closing must leave no modal on screen.
                Assert.DoesNotContain("== modal:", device.Send("tap Close window"));
            }
        }

        [Fact]
        public void WelcomeWizardShowsOnceAndAnOldFacebookLoginAsksToSignInAgain()
        {
            string dataDir;
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port))
            {
                dataDir = device.DataDir;
                // A new data directory shows the wizard: the welcome page first, then the update
                // page, and no modal after the second tap.
                Assert.Contains("Welcome to the quiz", device.WaitFor("== modal: PopupWizard"));
                Assert.Contains("The app has been updated", device.Send("tap Okay, continue"));
                Assert.DoesNotContain("== modal:", device.Send("tap Okay, continue"));
            }
            // Starting again on the same directory must show no wizard.
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
                Assert.DoesNotContain("== modal:", device.Send("wait 1"));

            dataDir = Path.Combine(Path.GetTempPath(), "ixlevel-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            // Only a FacebookId is stored, so after the wizard the app must ask for a Facebook
            // login again.
            File.WriteAllText(Path.Combine(dataDir, "preferences.json"), "{ \"FacebookId\": \"42\" }");
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
            {
                device.WaitFor("Okay, continue");
                Assert.Contains("Log in with Facebook again", device.Send("tap Okay, continue"));
                // Tapping the Facebook button must start authentication on the Facebook path of
                // the login portal, as the log shows.
                Assert.Contains("Log in with Facebook again", device.Send("tap \\uF39E  Facebook"));
                Assert.Contains("AuthenticateAsync: https://auth.login-portal.example/mobileauth/Facebook", device.Log);
            }
        }
    }
}
