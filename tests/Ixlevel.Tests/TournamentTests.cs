/*
 * Drives phones (device processes) against a game server created by the test class, to check the
 * tournaments page. It covers grouping, joining for a fee, reserving and cancelling with a refund,
 * refusal when tokens or places run out, and toplists that react to other players. xUnit builds a
 * new instance for each test, so every test gets its own server, started in the constructor and
 * stopped in Dispose, and tournaments and balances start fresh. Helpers log in new users, fill
 * tournaments with generated players through direct server calls, and answer with the answer the
 * server reports as correct.
 */
using System;
using IxlevelShared;
using Newtonsoft.Json;
using Xunit;

namespace Ixlevel.Tests
{
    /// <summary>
    /// The server's tournaments: Weekly quiz (running, fee 5), Weekend cup (upcoming, fee 10), Last month's quiz (ended).
    /// A new user has 20 tokens.
    /// </summary>
    public class TournamentTests : IDisposable
    {
        /// <summary>
        /// Server output is discarded; phones reach this server through server.Port.
        /// </summary>
        readonly GameServer.Server server = new GameServer.Server { Log = _ => { } };

        public TournamentTests()
        {
            server.Start(0, 0);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// A new user's phone on the tournaments page.
        /// </summary>
        DeviceProcess Tournaments(string name)
        {
            // Each call makes and logs in a separate user, so two phones in one test never share a
            // token balance or a place.
            var phone = DeviceProcess.LogInNewUser(server.Port, name);
            phone.Send("tap \\uF091");
            // The ended tournament is waited for as the sign that the whole list has loaded.
            phone.WaitFor("Last month's quiz");
            return phone;
        }

        /// <summary>
        /// Opens the first question of the running tournament and gives the right answer (the server's).
        /// </summary>
        void AnswerFirst(DeviceProcess phone)
        {
            // Asks the server directly instead of reading the phone's screen, and takes the first
            // listed tournament as the running one.
            var weekly = JsonConvert.DeserializeObject<bssTournementResponse>(LeaderboardTests.Call(server.Port, "GetTournements", new bssTournementRequest(0, 4))).Tournements[0];
            var q = weekly.TournementQuestions[0];
            phone.Send("tap " + q.CategoryName);
            // CorrectAnswer is 1-based, so 1 is subtracted to index the four answers; with
            // CorrectAnswer 3 the phone taps Answer3.
            phone.Send("tap " + new[] { q.Answer1, q.Answer2, q.Answer3, q.Answer4 }[q.CorrectAnswer - 1]);
            // With false, WaitFor waits for the text to go away, which is what the assertions
            // after such calls in this class expect.
            phone.WaitFor("PopupGameCardResult", false);
        }

        [Fact]
        public void ListGroupsActiveUpcomingAndFinishedRefreshesAndCloses()
        {
            using (var phone = Tournaments("anna"))
            {
                // Each row shows joined / capacity; the running Weekly quiz has room for 100
                // players.
                Assert.Matches(@"label: Active\nrow: Weekly quiz \|.*\| 0 / 100 \|.*\| Play\n", phone.Screen);
                Assert.Matches(@"label: Upcoming\nrow: Weekend cup \|.*\| Reserve\n", phone.Screen);
                Assert.Matches(@"label: Finished\nrow: Last month's quiz \|.*\| Result\n", phone.Screen);
                // A second user joins through the server, not a phone, so only the refresh can
                // make anna's list show it.
                LeaderboardTests.Call(server.Port, "TournementJoin", new bssTournementRequest(LeaderboardTests.NewUser(server.Port, "bodil"), 1));
                phone.Send("refresh");
                Assert.Matches(@"Weekly quiz \|.*\| 1 / 100 \|", phone.WaitFor("1 / 100"));
                // Splitting on the marker gives one more piece than there are matches, so this
                // expects exactly two list requests: the first load and the refresh.
                Assert.Equal(2, phone.Log.Split("OUT >> GetTournements").Length - 1);
                Assert.StartsWith("== page: MainPage", phone.Send("tap Close window"));
            }
        }

        [Fact]
        public void JoinPaysTheFeeAndPlayingSendsTheScore()
        {
            using (var phone = Tournaments("anna"))
            {
                // Play first asks for confirmation and names the 5-token fee.
                Assert.Contains("It costs 5 tokens", phone.Send("tap Play"));
                phone.Send("tap Yes");
                // Joining opens the play page with anna as the only player, at zero.
                string play = phone.WaitFor("row: 1 | . | anna | 0 | 0");
                Assert.StartsWith("== page: TourPlayPage", play);
                Assert.Contains("Pulje: 55 tokens", play);
                AnswerFirst(phone);
                // The score label changes only after the right answer, and the phone must send the
                // score to the server.
                Assert.Contains("label: 200 [tap]", phone.Screen);
                Assert.Contains("OUT >> TournementUpdate", phone.Log);
                phone.Send("back");
                // Once joined, the list offers Continue instead of Play.
                Assert.Matches(@"Weekly quiz \|.*\| 1 / 100 \|.*\| Continue\n", phone.Screen);
                // Back on the main page the balance is 20 - 5 = 15.
                Assert.Contains("label: 15\n", phone.Send("back"));
            }
        }

        [Fact]
        public void TooFewTokensOffersTheShop()
        {
            long erik = LeaderboardTests.NewUser(server.Port, "erik");
            // Leaves 20 - 17 = 3 tokens, below the 5-token fee.
            LeaderboardTests.Call(server.Port, "TokenAdd", new bssToken { UserId = erik, Tokens = -17 });
            // This user already exists, so the phone goes through the start screens and logs in by
            // hand rather than through LogInNewUser.
            using (var phone = new DeviceProcess("127.0.0.1:" + server.Port))
            {
                phone.WaitFor("Okay, continue");
                foreach (string command in new[] { "tap Okay, continue", "tap Okay, continue", "type 1=erik", "type 2=secret", "tap Log in" })
                    phone.Send(command);
                phone.WaitFor("== page: MainPage");
                phone.Send("tap \\uF091");
                phone.WaitFor("Weekly quiz");
                // Too few tokens turns the Play confirmation into an offer; Yes opens the shop,
                // and closing it returns to the tournaments page.
                Assert.Contains("you do not have enough", phone.Send("tap Play"));
                phone.Send("tap Yes");
                Assert.StartsWith("== page: ShopPage", phone.WaitFor("== page: ShopPage"));
                phone.Send("tap Close window");
                Assert.StartsWith("== page: TourPage", phone.WaitFor("== page: TourPage"));
            }
        }

        [Fact]
        public void ReserveAndCancelRefundTheFee()
        {
            using (var phone = Tournaments("anna"))
            {
                phone.Send("tap Reserve");
                phone.Send("tap Yes");
                // A reservation counts as a place (1 / 50) and turns the button into Cancel.
                Assert.Matches(@"Weekend cup \|.*\| 1 / 50 \|.*\| Cancel\n[\s\S]*Your place in the tournament is reserved.", phone.WaitFor("reserved"));
                phone.Send("tap Okay");
                phone.Send("tap Cancel");
                Assert.Matches(@"Weekend cup \|.*\| 0 / 50 \|.*\| Reserve\n[\s\S]*has been cancelled", phone.WaitFor("cancelled"));
                phone.Send("tap Okay");
                // The balance is back to 20, so cancelling refunded the 10-token fee, and the
                // phone itself sent the TokenAdd.
                Assert.Contains("label: 20\n", phone.Send("back"));
                Assert.Contains("OUT >> TokenAdd", phone.Log);
            }
        }

        /// <summary>
        /// Fills a tournament (1: Weekly quiz, 2: Weekend cup) with other players.
        /// </summary>
        void Fill(int tournementId, int players)
        {
            // Names include the tournament id and index, so filling both tournaments in one test
            // never repeats a name.
            for (int i = 0; i < players; i++)
                LeaderboardTests.Call(server.Port, "TournementJoin", new bssTournementRequest(LeaderboardTests.NewUser(server.Port, "player" + tournementId + "x" + i), tournementId));
        }

        [Fact]
        public void AFullUpcomingTournamentOffersNoReserve()
        {
            // Fifty players reach the Weekend cup's capacity, and the row then shows the
            // tournament's details in place of Reserve.
            Fill(2, 50);
            using (var phone = Tournaments("anna"))
                Assert.Matches(@"Weekend cup \|.*\| 50 / 50 \|.*\| 100-600, 6 questions\n", phone.Screen);
        }

        [Fact]
        public void AReserveAfterARefusedPlayStaysOnTheList()
        {
            // A full Weekly quiz makes Play fail with a message, and the test checks that
            // reserving elsewhere still works and stays on the list.
            Fill(1, 100);
            using (var phone = Tournaments("anna"))
            {
                phone.Send("tap Play");
                phone.Send("tap Yes");
                phone.WaitFor("The tournament is full");
                phone.Send("tap Okay");
                phone.Send("tap Reserve");
                phone.Send("tap Yes");
                string reserved = phone.WaitFor("reserved");
                Assert.StartsWith("== page: TourPage", reserved);
                Assert.Matches(@"Weekend cup \|.*\| 1 / 50 \|.*\| Cancel\n[\s\S]*Your place in the tournament is reserved.", reserved);
            }
        }

        [Fact]
        public void AnotherPlayersJoiningAndAnswersMoveTheToplist()
        {
            using (var anna = Tournaments("anna"))
            using (var bodil = Tournaments("bodil"))
            {
                anna.Send("tap Reserve");
                anna.Send("tap Yes");
                // Bodil's list shows anna's reservation without bodil refreshing.
                Assert.Matches(@"Weekend cup \|.*\| 1 / 50 \|", bodil.WaitFor("1 / 50"));
                anna.WaitFor("reserved");
                anna.Send("tap Okay");
                anna.Send("tap Cancel");
                // Waiting for "1 / 50" to disappear gives bodil's screen after the cancel.
                Assert.Matches(@"Weekend cup \|.*\| 0 / 50 \|", bodil.WaitFor("1 / 50", false));
                anna.WaitFor("cancelled");
                anna.Send("tap Okay");
                anna.Send("tap Play");
                anna.Send("tap Yes");
                anna.WaitFor("row: 1 | . | anna | 0 | 0");
                bodil.Send("tap Play");
                bodil.Send("tap Yes");
                Assert.Contains("row: 2 | . | bodil | 0 | 0", anna.WaitFor("bodil"));
                // With equal zero scores the players are listed in join order.
                Assert.Contains("row: 1 | . | anna | 0 | 0\nrow: 2 | . | bodil | 0 | 0", bodil.WaitFor("row: 2 | . | bodil"));
                AnswerFirst(anna);
                // The pattern asks only for a positive score for anna, not a fixed value, and she
                // must now be above bodil.
                Assert.Matches(@"row: 1 \| \. \| anna \| [1-9]\d* \| 0\nrow: 2 \| \. \| bodil \| 0 \| 0", bodil.WaitFor("row: 1 | . | anna | 0 |", false));
                Assert.DoesNotContain("xception", bodil.Log);
            }
        }

        [Fact]
        public void RowTapOpensAReservedTournamentWhereOthersComeAndGo()
        {
            using (var anna = Tournaments("anna"))
            using (var bodil = Tournaments("bodil"))
            {
                anna.Send("tap Reserve");
                anna.Send("tap Yes");
                anna.WaitFor("reserved");
                anna.Send("tap Okay");
                anna.Send("tap Weekend cup");
                Assert.StartsWith("== page: TourPlayPage", anna.WaitFor("== page: TourPlayPage"));
                bodil.Send("tap Reserve");
                bodil.Send("tap Yes");
                // Anna's open play page gains bodil's row when bodil reserves, without anna doing
                // anything.
                Assert.Contains("row: 2 | . | bodil | 0 | 0", anna.WaitFor("bodil"));
                bodil.WaitFor("reserved");
                bodil.Send("tap Okay");
                bodil.Send("tap Cancel");
                // After bodil cancels, the row leaves anna's page again.
                Assert.DoesNotContain("bodil", anna.WaitFor("bodil", false));
            }
        }

        [Fact]
        public void ResultShowsAnEndedTournamentsFinalToplist()
        {
            using (var phone = Tournaments("anna"))
            {
                phone.Send("tap Result");
                string result = phone.WaitFor("== page: TourPlayPage");
                Assert.Contains("label: Last month's quiz", result);
                // The ended tournament's final toplist; Ida and Oskar share 1210 points and both
                // appear.
                Assert.Contains("row: 1 | . | Maja | 1650 | 20\nrow: 2 | . | Ida | 1210 | 0\nrow: 3 | . | Oskar | 1210 | 0", result);
            }
        }
    }
}
