/*
 * Plays games between two phones, anna and bob, on a server that Play starts and stops in its
 * finally block. Play signs both users up, has anna challenge a random opponent, who can only be
 * bob, opens the game on both phones and then hands them to the test's delegate. Answer makes one
 * move by finding the shown question in the Answers table read from gamedata.json. One test
 * replaces bob's sign-up with a user created directly on the server through Call and stripped of
 * tokens. No game may leave exception text in either phone's log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using IxlevelShared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixlevel.Tests
{
    /// <summary>
    /// Two phones play a game on its board (GamePlayPage) against the game server stand-in.
    /// </summary>
    public class GamePlayTests
    {
        /// <summary>
        /// Each question of the server's data file: its right answer and a wrong one.
        /// </summary>
        static readonly Dictionary<string, string[]> Answers = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gamedata.json")))["Categories"]
            .SelectMany(c => c["Questions"]).ToDictionary(q => (string)q["Question"], q => new[] { (string)q["Answer" + q["CorrectAnswer"]], (string)q["Answer" + ((int)q["CorrectAnswer"] % 4 + 1)] });

        /// <summary>
        /// Taps the first open tile (unless a card is open), answers the card right or wrong and closes the result; returns the result popup.
        /// </summary>
        static string Answer(DeviceProcess phone, bool right)
        {
            // Tries 100, then 200, then 300, and stops as soon as a card popup is shown; a card
            // that is already open, as after a lifeline, is answered as it is.
            foreach (string points in new[] { "100", "200", "300" })
                if (!phone.Screen.Contains("== popup: PopupGameCard"))
                    phone.Send("tap " + points);
            // The card is matched by its question label in Answers. Index 0 is the right answer
            // and index 1 is the next answer in a 1 to 4 cycle, CorrectAnswer % 4 + 1: a right
            // answer of 2 gives a wrong answer of 3, and a right answer of 4 gives 1.
            string result = phone.Send("tap " + Answers.First(q => phone.Screen.Contains("label: " + q.Key)).Value[right ? 0 : 1]);
            phone.Send("tap " + (right ? "Congratulations!" : "Sorry!"));
            // The result is cut from its popup marker onward, so the caller gets only the popup
            // and not the board beneath it.
            return result.Substring(result.IndexOf("== popup: PopupGameCardResult"));
        }

        /// <summary>
        /// anna starts a game against a random opponent, the only other user bob (given, or a new one), both open its board and play it.
        /// </summary>
        static void Play(Action<DeviceProcess, DeviceProcess> game, Func<int, DeviceProcess> logInBob = null)
        {
            var server = new GameServer.Server { Log = _ => { } };
            server.Start(0, 0);
            // bob logs in before anna, so he is the only other user when anna asks for a random
            // opponent.
            using var bob = (logInBob ?? (port => DeviceProcess.LogInNewUser(port, "bob")))(server.Port);
            using var anna = DeviceProcess.LogInNewUser(server.Port, "anna");
            try
            {
                anna.Send("tap New game");
                anna.Send("tap New quiz against a random opponent");
                anna.WaitFor("button: Okay");
                anna.Send("tap Okay");
                // After Okay closes the popup, each phone opens the game from its row in the games
                // list to reach the board.
                anna.WaitFor("row: bob");
                anna.Send("tap bob");
                bob.WaitFor("row: anna");
                bob.Send("tap anna");
                game(anna, bob);
                // The pattern "xception" matches both "Exception" and "exception".
                Assert.DoesNotContain("xception", anna.Log + bob.Log);
            }
            finally
            {
                // This runs before the two using var devices are disposed at the end of the
                // method, so the server stops first.
                server.Stop();
            }
        }

        [Fact]
        public void TheBoardShowsThePlayersTheirPointsAndStrikesTheTurnAndTheCategoriesTiles() => Play((anna, bob) =>
        {
            foreach (var phone in new[] { anna, bob })
            {
                Assert.StartsWith("== page: GamePlayPage", phone.Screen);
                // Each player's block shows name, points and strikes; "0 : 0" is the score line.
                Assert.Contains("label: anna\nlabel: 0\nlabel: 0\nlabel: Turn\nlabel: 0 : 0\n", phone.Screen);
                Assert.Contains("label: bob\nlabel: 0\nlabel: 0\n", phone.Screen);
                // Splitting on the row ending and subtracting one counts the category rows with
                // all three tiles open: five at the start.
                Assert.Equal(5, phone.Screen.Split("| 100 | 200 | 300\n").Length - 1);
            }
            Assert.Contains("label: Your turn", anna.Screen);
            Assert.Contains("label: Their turn", bob.Screen);
        });

        [Fact]
        public void AnAnswerGoesToTheServerAndBothBoardsShowTheScoreAndTheTurn() => Play((anna, bob) =>
        {
            Assert.Contains("Congratulations!", Answer(anna, true));
            // anna's right answer puts her name after the 100 in a row, brings her score to 100
            // and passes the turn to bob.
            Assert.Matches("row: \\w+ \\| 100 \\| anna \\| 200 \\| 300", anna.Screen);
            Assert.Contains("label: 100 : 0\nlabel: Their turn", anna.Screen);
            Assert.Contains("label: 100 : 0\nlabel: Your turn", bob.WaitFor("label: Your turn"));

            Assert.Contains("Sorry!", Answer(bob, false));
            // bob's wrong answer leaves his points at 0 and gives him one strike, shown on both
            // phones.
            Assert.Contains("label: bob\nlabel: 0\nlabel: 1\n", bob.Screen);
            Assert.Contains("label: bob\nlabel: 0\nlabel: 1\n", anna.WaitFor("label: Your turn"));
            Assert.Equal(4, anna.Screen.Split("| 100 | 200 | 300\n").Length - 1);
        });

        [Fact]
        public void TheLifelineHidesTwoWrongAnswersForATokenAndWithoutTokensOffersTheShop() => Play((anna, bob) =>
        {
            anna.Send("tap 100");
            anna.Send("tap Lifeline");
            string card = anna.Send("tap Yes");
            // Counts the tappable lines other than the Lifeline button: two answers are left.
            Assert.Equal(2, card.Split('\n').Count(line => line.EndsWith(" [tap]") && !line.Contains("ifeline")));
            Answer(anna, true);
            anna.Send("back");
            // The token count beside Shop now reads 19 after the one token anna spent.
            Assert.Contains("button: Shop\nlabel: 19\n", anna.Screen);

            bob.WaitFor("label: Your turn");
            bob.Send("tap 100");
            bob.Send("tap Lifeline");
            Assert.Contains("You have no tokens left.", bob.Screen);
            Assert.StartsWith("== page: ShopPage", bob.Send("tap Go to the shop"));
            Assert.DoesNotContain("== popup:", bob.Screen);
        }, port =>
        {
            // bob is created on the server, and the reply's Value is used as his id to take 20
            // tokens from him, so his lifeline finds none.
            var id = JsonConvert.DeserializeObject<bssBooleanResponse>(Call(port, "UserCreate", new bssUserCreate { Username = "bob", Password = "secret", Email = "bob@test.dk" })).Value;
            Call(port, "TokenAdd", new bssToken { UserId = id, Tokens = -20, Reason = "test" });
            var bob = new DeviceProcess("127.0.0.1:" + port);
            // Passes the welcome screens and logs into the existing account instead of creating a
            // profile.
            foreach (string command in new[] { "tap Okay, continue", "tap Okay, continue", "type 1=bob", "type 2=secret", "tap Log in" })
                bob.Send(command);
            bob.WaitFor("== page: MainPage");
            return bob;
        });

        [Fact]
        public void AWholeGameEndsWithAWinnerAndTheSameScoreOnBothPhonesAndMovesToTheFinishedGames() => Play((anna, bob) =>
        {
            for (int move = 0; move < 15; move++)
            {
                var phone = move % 2 == 0 ? anna : bob;
                phone.WaitFor("label: Your turn");
                Answer(phone, true);
            }
            // The fifteen tiles hold 5 × (100 + 200 + 300) = 3000 points; with every answer right,
            // anna's eight moves and bob's seven end at 1600 to 1400.
            Assert.Contains("label: 1600 : 1400\nlabel: Won", anna.WaitFor("label: Won"));
            Assert.Contains("label: 1600 : 1400\nlabel: Lost", bob.WaitFor("label: Lost"));
            Assert.DoesNotContain("| 100 | 200 | 300", anna.Screen);

            anna.Send("back");
            // Back on the main page the game is listed under "Game finished", with an optional
            // button line before bob's row.
            Assert.Matches("label: Game finished\n(button: .*\n)?row: bob .*\\| Won", anna.Screen);
        });

        [Fact]
        public void AChatLineRaisesTheBadgeAndTheChatButtonOpensTheGamesChat() => Play((anna, bob) =>
        {
            anna.Send("tap Chat");
            anna.Send("type 1=Good luck");
            anna.Send("enter 1");
            // bob's Chat button shows a badge of 1 for the unread line; once he has read the chat,
            // the label under Chat is anna's name.
            Assert.Contains("button: Chat\nlabel: 1\n", bob.WaitFor("button: Chat\nlabel: 1"));
            string chat = bob.Send("tap Chat");
            Assert.StartsWith("== page: ChatPage", chat);
            Assert.Contains("Good luck", chat);
            Assert.Contains("button: Chat\nlabel: anna\n", bob.Send("back"));
        });

        /// <summary>
        /// One command sent to the game server as the app sends it; the reply's json.
        /// </summary>
        static string Call(int port, string command, object data)
        {
            // Each call opens its own connection, sends one compressed command frame and reads
            // until "<EOF>" shows up in the data.
            using var tcp = new TcpClient("127.0.0.1", port);
            byte[] frame = new bssCommandPackage(4, command, data).GetBytesCompressed();
            tcp.GetStream().Write(frame, 0, frame.Length);
            var reply = new List<byte>();
            var buffer = new byte[4096];
            while (!Encoding.ASCII.GetString(reply.ToArray()).Contains("<EOF>"))
                reply.AddRange(buffer.Take(tcp.GetStream().Read(buffer, 0, buffer.Length)));
            // Only the bytes before the first "<EOF>" are unpacked; the text up to the first '|'
            // is the reply's command name and is dropped, leaving the json.
            string text = reply.Take(Encoding.ASCII.GetString(reply.ToArray()).IndexOf("<EOF>")).ToArray().ToUncompressedString();
            return text.Substring(text.IndexOf('|') + 1);
        }
    }
}
