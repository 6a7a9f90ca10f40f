using System;
using System.IO;
using System.Linq;
using System.Threading;
using IxlevelShared;
using Xunit;

namespace Ixlevel.Tests
{
    public class AndroidTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };

        public AndroidTests() => server.Start(0, 0);

        public void Dispose() => server.Stop();

        /// <summary>
        /// Polls up to 100 times with a 100 ms sleep after each miss, about ten seconds in all, for
        /// a device whose token differs from notToken, then throws; with notToken null any device
        /// with a non-null token matches. ToArray takes a copy of the list before searching it.
        /// </summary>
        bssRegisterDevice RegisteredDevice(string notToken)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
            {
                var device = server.Devices.ToArray().FirstOrDefault(d => d.DeviceToken != notToken);
                if (device != null)
                    return device;
            }
            throw new Exception("No device registered");
        }

        [Fact]
        public void StartRegistersThePushTokenAndARefreshRegistersTheNewOne()
        {
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port))
            {
                var first = RegisteredDevice(null);
                Assert.Contains("Storing PushToken in local persisted property : " + first.DeviceToken, device.Log);
                Assert.Equal((int)bssPlatform.AndroidApp, first.PushType);

                // The push token command makes the device register again with a new token; the
                // same DeviceId and a single entry show the server updated the old registration
                // rather than adding one.
                device.Send("push token");
                var second = RegisteredDevice(first.DeviceToken);
                Assert.Equal(first.DeviceId, second.DeviceId);
                Assert.Single(server.Devices);
            }
        }

        [Fact]
        public void PushIntentReachesTheRunningActivityAndAGidThatIsNoNumberThrows()
        {
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port))
            {
                // rd=c alone sets RedirectToChat without invoking the push handler; gid=x7 does
                // not parse as a number, so MainActivity.OnNewIntent throws FormatException into
                // the log, while gid=7 reaches OnPushRecieved.
                device.Send("push rd=c");
                Assert.Contains("[PUSH] Session.Current.RedirectToChat = true", device.Log);
                Assert.DoesNotContain("[PUSH] Invoking", device.Log);
                device.Send("push gid=x7");
                Assert.Contains("FormatException", device.Log);
                Assert.Contains("at Ixlevel.Forms.Droid.MainActivity.OnNewIntent", device.Log);
                device.Send("push gid=7");
                Assert.Contains("[PUSH] Invoking Session.Current.OnPushRecieved", device.Log);
            }
        }

        [Fact]
        public void InterstitialLoadedAtStartShowsOnceAndCloses()
        {
            using (var device = DeviceProcess.LogInNewUser(server.Port, "anna"))
            {
                Assert.Contains("Interstitial loaded: YOUR_ADMOB_INTERSTITIAL_AD_ID_ANDROID", device.Log);
                device.Send("tap \\uF188");
                // The first Interstitial tap opens the Ad modal; once it is closed, a second tap
                // opens nothing, so the ad shows only once.
                Assert.Contains("== modal: Ad", device.Send("tap Interstitial"));
                Assert.DoesNotContain("== modal: Ad", device.Send("tap Close ad"));
                Assert.DoesNotContain("== modal: Ad", device.Send("tap Interstitial"));
            }
        }

        [Fact]
        public void FacebookSignInCompletesWithTheRedirectToTheCallbackActivity()
        {
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port))
            {
                device.WaitFor("Okay, continue");
                device.Send("tap Okay, continue");
                device.Send("tap Okay, continue");
                device.Send("signin quizmoapp://#id=4711&access_token=t1&name=Ann+Berg&email=ann%40test.dk");
                device.Send("tap Facebook");
                Assert.StartsWith("== page: MainPage", device.WaitFor("== page: MainPage"));
                Assert.Contains("\"ProviderUserId\":\"4711\",\"Name\":\"Ann Berg\",\"Email\":\"ann@test.dk\"", device.Log);
            }
        }

        [Fact]
        public void OldSettingsLoginSkipsTheWelcomeAndLogsInByItself()
        {
            DeviceProcess.LogInNewUser(server.Port, "olduser").Dispose();
            string dataDir = Path.Combine(Path.GetTempPath(), "ixlevel-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            File.WriteAllText(Path.Combine(dataDir, "preferences.json"), "{ \"Username\": \"olduser\", \"Password\": \"secret\" }");
            using (var device = new DeviceProcess("127.0.0.1:" + server.Port, dataDir))
            {
                Assert.DoesNotContain("Welcome to the quiz", device.WaitFor("Okay, continue"));
                device.Send("tap Okay, continue");
                Assert.StartsWith("== page: MainPage", device.WaitFor("== page: MainPage"));
            }
            // Once the device is closed, the plain password must be gone from the stored
            // preferences.
            Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(dataDir, "preferences.json")));
        }

        [Fact]
        public void WithTheScreenReaderOnAQuestionCardGivesHalfAsMuchTimeAgain()
        {
            // bob logs in first so he is the other player when anna starts a random game.
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var anna = DeviceProcess.LogInNewUser(server.Port, "anna"))
            {
                MainPageTests.NewRandomGame(anna);
                anna.Send("tap bob");
                anna.Send("reader on");
                // The pattern accepts 00:40 to 00:45: a limit of 45, half as much again as 30,
                // read after up to five seconds have passed.
                Assert.Matches("label: 00:4[0-5]", anna.Send("tap 100"));
            }
        }
    }
}
