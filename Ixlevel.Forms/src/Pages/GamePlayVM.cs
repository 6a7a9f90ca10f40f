/*
 * Drives a game board page. It opens a question card when the user taps an open question on their
 * own turn, then sends the chosen answer to the server over the socket. Packages for this game
 * carry the whole game; they replace both Game and its entry in Session.Current.Games on the main
 * thread, raise change notices for Game and Score, and pass ChatUnread to the page's setBadge
 * callback. OnAppearing re-reads the game from the session, so a copy updated while another page
 * was shown is picked up.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using JalbeZo.Helpers;
using Newtonsoft.Json;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Templates;
using IxlevelShared;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    /// <summary>
    /// The game board: the game as the server last sent it, a question card for each tap on an
    /// open question, and the chat button.
    /// </summary>
    class GamePlayVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        private Page parent;
        /// <summary>
        /// The page's badge setter, given an unread chat count. The public constructor takes it
        /// from GamePlayPage, and the protected one lets GamePlayVM2 pass its own page's.
        /// </summary>
        private Action<int> setBadge;

        public ICommand CmdClickQuestion { get; private set; }
        public ICommand CmdRight { get; private set; }

        public bssGame Game { get; set; }
        public string Title => Game.OpponentName;
        /// <summary>
        /// For example, points 3 and 5 give "3 : 5".
        /// </summary>
        public string Score => Game.UserPoints1 + " : " + Game.UserPoints2;

        public double CellWidthTwo => CellWidth2;
        public Thickness CategoryCellPadding => new Thickness(0);
        public double GameCategoryHeight => (double)Application.Current.Resources["GameCategoryHeight"];
        public double GameButtonHeight => (double)Application.Current.Resources["GameButtonHeight"];

        public GamePlayVM(GamePlayPage parentPage, bssGame game) : this(parentPage, game, parentPage.SetBadge)
        {
        }

        protected GamePlayVM(Page parentPage, bssGame game, Action<int> setBadge)
        {
            parent = parentPage;
            Game = game;
            this.setBadge = setBadge;

            CmdClickQuestion = new Command(async ctx =>
            {
                // The command parameter must be a boxed int. An id that matches no question yields
                // null, and the guard below then ignores the tap.
                var question = Game.Categories.SelectMany(c => c.Questions).FirstOrDefault(q => q.QuestionId == (int)ctx);
                // Only an open question of a running game, and only on your own turn.
                if (IsCommandBusy || question == null || question.AnsweredUserId != 0 || Game.isGameFinished || Game.CurrentUserId != Session.Current.User.UserId)
                    return;
                // Blocks a second tap while the card is being pushed. The flag is cleared once the
                // push completes, not when the card closes.
                IsCommandBusy = true;

                // First is safe here because question was itself found in one of these categories.
                var category = Game.Categories.First(c => c.Questions.Contains(question));
                // The title is the category name, the translated "To" in lower case, and the point
                // value, joined by spaces.
                var card = new PopupGameCard(category.CategoryName + " " + "To".Translate().ToLower() + " " + question.Point, question, Game.GameTypeId, 30, 1);
                // Only the question and the answer are passed on; the countdown score is dropped.
                card.OnAnswerClicked += (q, answer, countdownScore) => QuestionAnswered(q, answer);
                await PopupNavigation.Instance.PushAsync(card);

                IsCommandBusy = false;
            });

            CmdRight = new Command(async ctx =>
            {
                // The unread count is cleared on the game and on the badge before the chat opens.
                Game.ChatUnread = 0;
                this.setBadge(0);
                await parent.Navigation.PushAsync(new ChatPage(Game));
            });
        }

        /// <summary>
        /// Back from the chat or the shop: the main page may have taken in a newer copy of the game meanwhile.
        /// </summary>
        public override System.Threading.Tasks.Task OnAppearing()
        {
            // If the session no longer holds this game, the current copy is kept.
            Game = Session.Current.Games.Find(g => g.GameId == Game.GameId) ?? Game;
            Propdate("Game;Score");
            setBadge(Game.ChatUnread);
            return base.OnAppearing();
        }

        private async void QuestionAnswered(bssGameQuestion question, int answer)
        {
            if (Settings.Current.UseSound)
                Sound.Current.PlaySound(question.AnsweredCorrect ? "correct_sound.mp3" : "incorrect_sound.mp3");

            // The result popup is shown before the answer goes out, so feedback does not wait on
            // the network.
            await PopupNavigation.Instance.PushAsync(new PopupGameCardResult(question.AnsweredCorrect, question.Point.ToString()), true);

            // The server's reply arrives later as GameAnswerResponse and is handled in
            // OnPackageReceived.
            await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "GameAnswer",
                new { UserId = Session.Current.User.UserId, GameId = Game.GameId, QuestionId = question.QuestionId, Answer = answer, LifelineWasUsed = question.LifelineWasUsed }));
        }

        /// <summary>
        /// The answer's reply and the opponent's moves both bring the whole game; the chat's new
        /// lines raise the badge.
        /// </summary>
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);

            switch (e.Command)
            {
                case "GameAnswerResponse":
                case "GameUpdate":
                    // Parsed on the receiving thread. Packages for any other game are dropped
                    // before UI work is queued.
                    var game = JsonConvert.DeserializeObject<bssGame>(e.Json);
                    if (game.GameId != Game.GameId)
                        break;
                    // The session list and the bound properties are changed only on the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        int i = Session.Current.Games.FindIndex(g => g.GameId == game.GameId);
                        // A game missing from the session list updates only this view model's
                        // copy.
                        if (i >= 0)
                            Session.Current.Games[i] = game;
                        Game = game;
                        Propdate("Game;Score");
                        setBadge(Game.ChatUnread);
                    });
                    break;
                case "ChatAddLine":
                    var line = JsonConvert.DeserializeObject<bssChatMessageAdd>(e.Json);
                    if (line.GameId != Game.GameId)
                        break;
                    // The pre-increment raises the game's count and hands the new value to the
                    // badge in one step.
                    Device.BeginInvokeOnMainThread(() => setBadge(++Game.ChatUnread));
                    break;
                case "PingResponse":
                    Log.Current.WriteLine(JsonConvert.DeserializeObject<bssStringResponse>(e.Json).Value, false);
                    break;
                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
                    break;
            }
        }
    }

    /// <summary>
    /// The timing copy's board (GamePlayPage2) runs on the same view model.
    /// </summary>
    class GamePlayVM2 : GamePlayVM
    {
        public GamePlayVM2(GamePlayPage2 parentPage, bssGame game) : base(parentPage, game, parentPage.SetBadge)
        {
        }
    }
}
