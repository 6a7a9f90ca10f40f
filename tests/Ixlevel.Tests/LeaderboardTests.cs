/*
 * Builds one leaderboard setup for each test: a new server, anna logged in on a phone, and bodil
 * and cyril created directly over TCP through Call, which also sets up their friendship and three
 * games. The constructor then opens Leaderboards and waits for the first rows, so every test
 * starts on the friends board. Dispose closes the phone before it stops the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using IxlevelShared;
using Newtonsoft.Json;
using Xunit;

namespace Ixlevel.Tests
{
    /// <summary>
    /// anna (the phone, user 1, no games) has bodil as a friend; bodil beat cyril twice and lost to him once. The phone shows the leaderboards.
    /// </summary>
    public class LeaderboardTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };
        readonly DeviceProcess phone;

        public LeaderboardTests()
        {
            server.Start(0, 0);
            phone = DeviceProcess.LogInNewUser(server.Port, "anna");
            long bodil = NewUser(server.Port, "bodil"), cyril = NewUser(server.Port, "cyril");
            // anna, the first user on the new server, has id 1, so this makes bodil her friend.
            Call(server.Port, "FriendAdd", new bssFriendAdd(1, bodil));
            // Each game is created by bodil against cyril and given up by the listed loser: cyril
            // twice and bodil once, so bodil wins two and cyril wins one.
            foreach (long loser in new[] { cyril, cyril, bodil })
            {
                var game = JsonConvert.DeserializeObject<bssGame>(Call(server.Port, "GameCreate", new bssGameCreate { UserId = bodil, OpponentId = cyril, LanguageId = 2 }));
                Call(server.Port, "GameGiveUp", new bssUserRequest(loser, game.GameId));
            }
            phone.Send("tap Leaderboards");
            phone.WaitFor("row:");
        }

        public void Dispose()
        {
            phone.Dispose();
            server.Stop();
        }

        /// <summary>
        /// Sends one command to the game server as another phone would, and returns the reply's json.
        /// </summary>
        internal static string Call(int port, string command, object payload)
        {
            using var tcp = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 };
            var stream = tcp.GetStream();
            byte[] frame = new bssCommandPackage(4, command, payload).GetBytesCompressed();
            stream.Write(frame, 0, frame.Length);
            var received = new List<byte>();
            var buffer = new byte[4096];
            // Reads until the data ends with "<EOF>", drops those 5 bytes and unpacks the rest as
            // "command|json".
            while (!Encoding.ASCII.GetString(received.ToArray()).EndsWith("<EOF>"))
                received.AddRange(buffer.Take(stream.Read(buffer, 0, buffer.Length)));
            string reply = received.Take(received.Count - 5).ToArray().ToUncompressedString();
            return reply.Substring(reply.IndexOf('|') + 1);
        }

        internal static long NewUser(int port, string name)
        {
            var user = new bssUserCreate { Username = name, Password = "secret", Email = name + "@test.dk", Name = name, AppLanguageId = 2 };
            return JsonConvert.DeserializeObject<bssBooleanResponse>(Call(port, "UserCreate", user)).Value;
        }

        [Fact]
        public void FriendsBoardRanksTheUserAndFriends()
        {
            // bodil's two wins show as 20.00 and anna, who has no games, as 0.00; cyril is not
            // anna's friend and stays off this board.
            Assert.Contains("row: 1. | bodil | Games: 3, won: 2 | 20.00", phone.Screen);
            Assert.Contains("row: 2. | anna | Games: 0, won: 0 | 0.00", phone.Screen);
            Assert.DoesNotContain("cyril", phone.Screen);
        }

        [Fact]
        public void WeekAndGlobalBoardsAreFetchedOnceThenShownFromTheStore()
        {
            // Visits the 30 days board twice; each tap waits until the spinner popup is gone.
            foreach (string tab in new[] { "Last 30 days", "All", "Friends", "Last 30 days" })
            {
                phone.Send("tap " + tab);
                phone.WaitFor("PopupSpinner", false);
            }
            string week = phone.WaitFor("cyril");
            Assert.Contains("row: 1. | bodil | Games: 3, won: 2 | 20.00", week);
            Assert.Contains("row: 2. | cyril | Games: 3, won: 1 | 10.00", week);
            Assert.DoesNotContain("anna", week);
            // Each board request goes out only once, since the second 30 days visit is served from
            // the store; the trailing "\n" keeps a board name from matching a longer command name.
            foreach (string board in new[] { "Friends", "Week", "Global" })
                Assert.Single(Regex.Matches(phone.Log, "OUT >> Leaderboard" + board + "\n"));
        }

        [Fact]
        public void FindMeShowsNotFoundOnlyOnABoardWithoutTheUser()
        {
            // anna is on the friends board, so Find shows no popup; on the All board, which lacks
            // her, it shows the not found text.
            Assert.DoesNotContain("== popup", phone.Send("tap Find yourself in the list"));
            phone.Send("tap All");
            phone.WaitFor("cyril");
            Assert.Contains("You are not on this list.", phone.Send("tap Find yourself in the list"));
        }

        [Fact]
        public void TappingARowOpensThatPlayersProfile()
        {
            phone.Send("tap bodil");
            string profile = phone.WaitFor("== page: FriendShowPage");
            // The profile page opens on bodil's name.
            Assert.StartsWith("== page: FriendShowPage\nlabel: bodil", profile);
        }

        [Fact]
        public void CloseGoesBackToTheMainPage()
        {
            Assert.StartsWith("== page: MainPage", phone.Send("tap Close window"));
        }
    }
}
