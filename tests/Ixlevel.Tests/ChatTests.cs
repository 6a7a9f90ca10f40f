/*
 * Each test logs two new users in on separate devices against its own GameServer, opens the chat
 * of their game from both sides and checks what each screen and log shows as lines, typing
 * notices, unread counts and photos pass between them. xUnit builds a new instance for every test,
 * so the server started in the constructor and stopped in Dispose is never shared. The photo tests
 * point the picker at a file on disk and the upload at the server through settings passed to
 * LogInNewUser, then read the uploaded JPEG back over HTTP.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Ixlevel.Tests
{
    /// <summary>
    /// The chat of a game between two new users, each on a phone of their own, opened from the game page.
    /// </summary>
    public class ChatTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };

        public ChatTests()
        {
            server.Start(0, 0);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Alice starts a game against a random opponent (bob, the only other user); both open its chat.
        /// </summary>
        static void OpenChats(DeviceProcess alice, DeviceProcess bob)
        {
            MainPageTests.NewRandomGame(alice);
            // Alice's side runs first, then bob's; each tap waits for its target to show, and a
            // side counts as done only when its Chat page is up.
            foreach (var (device, opponent) in new[] { (alice, "bob |"), (bob, "alice |") })
            {
                device.WaitFor("row: " + opponent);
                device.Send("tap " + opponent);
                device.WaitFor("button: Chat");
                device.Send("tap Chat");
                device.WaitFor("== page: Chat:");
            }
        }

        /// <summary>
        /// Escaping makes the text match literally and the matches do not overlap, so Count("a.b
        /// a.b", "a.b") is 2 and Count("axb", "a.b") is 0.
        /// </summary>
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        [Fact]
        public void HistoryIsLoadedOnceOnReopeningAndTheCloseButtonClosesTheChat()
        {
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenChats(alice, bob);
                alice.Send("type 1=First line");
                alice.Send("enter 1");
                bob.WaitFor("First line");
                bob.Send("type 1=Second line");
                bob.Send("enter 1");
                alice.WaitFor("Second line");

                alice.Send("tap Close window");
                Assert.StartsWith("== page: GamePlayPage", alice.WaitFor("== page: GamePlayPage"));
                alice.Send("tap Chat");
                string chat = alice.WaitFor("Second line");
                // After reopening, only the first row carries the Today at hh:mm stamp, and each
                // line counts once, so the history is not listed twice.
                Assert.Matches("row: Today at \\d\\d:\\d\\d \\| First line\nrow: Second line\n", chat);
                Assert.Equal(1, Count(chat, "First line"));
                Assert.Equal(1, Count(chat, "Second line"));

                // Alice leaves chat and game, gives up the game against bob and hides it from her
                // lost games, confirming each with Yes; bob then closes his still-open chat and
                // reopens it on the finished game.
                foreach (string command in new[] { "tap Close window", "back", "context bob=Give up", "tap Yes", "context Lost=Hide", "tap Yes" })
                    alice.Send(command);
                alice.WaitFor("Lost", false);
                bob.Send("tap Close window");
                bob.Send("tap Chat");
                Assert.Contains("== popup: PopupAlert\nlabel: Game finished\nlabel: This game is finished.", bob.WaitFor("This game is finished."));
            }
        }

        [Fact]
        public void ALineSentShowsAtOnceAndArrivesOnTheOtherPhoneAfterTheTypingBar()
        {
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenChats(alice, bob);
                alice.Send("type 1=Hello bob");
                // The typing notice reaches bob while the line itself has not yet been sent to
                // him.
                Assert.Contains("label: alice is typing ...", bob.WaitFor("alice is typing"));
                Assert.DoesNotContain("Hello bob", bob.Screen);

                // The sent line shows on alice's own screen at once and the entry is left empty
                // with its placeholder.
                Assert.Contains("| Hello bob\n", alice.Send("enter 1"));
                Assert.Contains("entry 1: Skriv en besked ... = \n", alice.Screen);
                Assert.DoesNotContain("is typing", bob.WaitFor("Hello bob"));
                // Reading the line with the chat open makes bob's device send ChatRead.
                Assert.Contains("OUT >> ChatRead", bob.Log);

                // Typing without sending raises the notice again; after the wait 11 command it has
                // gone.
                alice.Send("type 1=And");
                bob.WaitFor("alice is typing");
                Assert.DoesNotContain("is typing", bob.Send("wait 11"));
            }
        }

        [Fact]
        public void UnreadLinesCountOnTheGameUntilTheOtherPlayerReadsThem()
        {
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice"))
            {
                OpenChats(alice, bob);
                // Two backs take bob off the chat and the game page, so the lines arrive unread.
                bob.Send("back");
                bob.Send("back");
                alice.Send("type 1=One");
                alice.Send("enter 1");
                alice.Send("type 1=Two");
                alice.Send("enter 1");
                bob.Send("refresh");
                // Two unsent-to-bob... rather two lines alice sent while bob was away give the
                // count 2 at the front of his game row.
                Assert.Contains("row: 2 | alice |", bob.WaitFor("row: 2 | alice"));

                bob.Send("tap alice |");
                bob.Send("tap Chat");
                bob.WaitFor("Two");
                bob.Send("back");
                bob.Send("back");
                bob.Send("refresh");
                // Once bob has read the lines in the chat, the refreshed row shows no count.
                Assert.Contains("row: alice |", bob.WaitFor("busy...", false));
            }
        }

        [Fact]
        public async Task APhotoFromDiskIsResizedUploadedAndArrivesAsAPhotoLine()
        {
            string photo = Path.Combine(Path.GetTempPath(), "ixlevel-chat-" + Guid.NewGuid().ToString("N") + ".bmp");
            // 1600 by 1200 pixels, so the upload must shrink it to a width of 1024.
            File.WriteAllBytes(photo, Bitmap(1600, 1200));
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice", "IXLEVEL_PICK_PHOTO=" + photo, "IXLEVEL_UPLOAD_URL=" + server.HttpUrl))
            {
                OpenChats(alice, bob);
                alice.Send("tap \\uF030");
                alice.Send("tap Choose an existing photo");
                // The photo line's URL is taken from alice's own screen and must appear unchanged
                // on bob's.
                string url = Regex.Match(alice.WaitFor("/photos/chat_"), "image: (http://\\S+/photos/chat_\\S+) \\[tap\\]").Groups[1].Value;

                Assert.Contains("image: " + url + " [tap]", bob.WaitFor(url));
                byte[] jpeg = await new HttpClient().GetByteArrayAsync(url);
                // A JPEG starts with the bytes FF D8.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg[..2]);
                // Latin1 maps each byte to one character, so the match index is the byte offset of
                // the first FF C0 or FF C2 frame header; after its two marker bytes come a
                // two-byte length, one precision byte, two bytes of height and then, at offsets 7
                // and 8, the big-endian width, 1024 here.
                int sof = Regex.Match(System.Text.Encoding.Latin1.GetString(jpeg), "\xFF[\xC0\xC2]").Index;
                Assert.Equal(1024, jpeg[sof + 7] << 8 | jpeg[sof + 8]);

                bob.Send("tap " + url);
                // Tapping the photo line on bob's device opens the photo popup.
                Assert.Contains("== popup: PopupPhoto", bob.Screen);
            }
        }

        [Fact]
        public void APickedFileThatIsNoPhotoShowsTheUploadError()
        {
            string file = Path.Combine(Path.GetTempPath(), "ixlevel-chat-" + Guid.NewGuid().ToString("N") + ".jpg");
            // A text file with a .jpg name is picked, so the upload must fail and show the error
            // popup.
            File.WriteAllText(file, "not a photo");
            using (var bob = DeviceProcess.LogInNewUser(server.Port, "bob"))
            using (var alice = DeviceProcess.LogInNewUser(server.Port, "alice", "IXLEVEL_PICK_PHOTO=" + file, "IXLEVEL_UPLOAD_URL=" + server.HttpUrl))
            {
                OpenChats(alice, bob);
                alice.Send("tap \\uF030");
                alice.Send("tap Choose an existing photo");
                Assert.Contains("== popup: PopupAlert\nlabel: Upload failed\nlabel: The photo could not be uploaded.", alice.WaitFor("PopupSpinner", false));
            }
        }

        /// <summary>
        /// A plain 24-bit BMP of the given size.
        /// </summary>
        static byte[] Bitmap(int width, int height)
        {
            // 14 header bytes and 40 info bytes make 54, then 3 bytes a pixel with no row padding,
            // which BMP requires to 4 bytes, so width times 3 must divide by 4: 1600 times 3 is
            // 4800, giving 54 + 5,760,000 = 5,760,054 bytes.
            int size = 54 + width * height * 3;
            var bmp = new byte[size];
            // BitConverter writes in the machine's byte order, and BMP fields are little-endian.
            void Int(int at, int value) => BitConverter.GetBytes(value).CopyTo(bmp, at);
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            Int(2, size);
            Int(10, 54);
            Int(14, 40);
            Int(18, width);
            Int(22, height);
            // Writes the two 2-byte fields at 26 and 28 in one int: 1 plane and 24 bits a pixel;
            // the compression and image-size fields stay 0.
            Int(26, 1 | 24 << 16);
            // Fills the pixels with varying byte values (i times 7, truncated to a byte) rather
            // than one flat colour.
            for (int i = 54; i < size; i++)
                bmp[i] = (byte)(i * 7);
            return bmp;
        }
    }
}
