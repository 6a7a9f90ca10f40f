/*
 * Drives the play screen for one tournament held in the session, keeping the question grid, top
 * list and pot label in step with local answers and server packages. The constructor looks the
 * tournament up by id and runs UpdateTournementData, which sets each question's
 * past/current/future flags and raises property changes on the main thread. Clicking a question
 * opens a timed popup card, and answering it shows a result popup. A background task then records
 * the answer on Tournement.Me, advances the position, copies the totals into the player list and
 * sends a "TournementUpdate" package. Incoming packages are routed by command name to handlers
 * that merge player changes into Tournement.TournementPlayers and refresh the same way.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

using Newtonsoft.Json;
using IxlevelShared;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Templates;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Extensions;

using JalbeZo.Helpers;
using System.Collections.Generic;

namespace Ixlevel.Forms.Pages
{
    class TourPlayPageVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        /// <summary>
        /// Page that owns this view model; it is scrolled with ScrollToSelf when the page appears
        /// and after every data refresh.
        /// </summary>
        private TourPlayPage parent;

        private bool IsPopupQuestionVisible;

        public ICommand CmdBasic { get; private set; }
        public ICommand CmdClickQuestion { get; private set; }

        public double QuestionWidth { get; set; } = 125;

        public bssTournement Tournement { get; set; }
        public ObservableCollection<bssTournementQuestion> TournementQuestions
        {
            get
            {
                // A new collection is built on every read, so the view only sees changes to the
                // underlying list after "TournementQuestions" is notified, as UpdateTournementData
                // does.
                return new ObservableCollection<bssTournementQuestion>(Tournement.TournementQuestions);
            }
        }

        public ObservableCollection<bssTournementPlayer> Toplist
        {
            get
            {
                // Rebuilt on every read from the tournament, passing the current user's id, and
                // refreshed through the "Toplist" notification.
                return new ObservableCollection<bssTournementPlayer>(Tournement.GetToplist(1000, true, Session.Current.User.UserId));
            }
        }

        public string TotalTokens
        {
            get
            {
                // Label text is "Pulje: " plus the tournament's token total, e.g. "Pulje: 250
                // tokens".
                return "Pulje: " + Tournement.GetTotalTokens().ToString() + " tokens";
            }
        }

        public TourPlayPageVM(TourPlayPage parentPage, int tournementId)
        {
            this.parent = parentPage;

            // The id must match a tournament already in Session.Current.Tournements. Otherwise
            // Tournement is null, and UpdateTournementData reads Tournement.Me before its try
            // block.
            Tournement = Session.Current.Tournements.Find(t => t.TournementId == tournementId);

            // Runs before any binding, so the question flags and the starting position of at least
            // 1 are set when the page first reads them.
            UpdateTournementData();

            CmdBasic = new Command(async ctx =>
            {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;

                    IsCommandBusy = false;
                }
            });
            CmdClickQuestion = new Command(async ctx =>
            {
                // IsCommandBusy drops clicks while it is set. PopupQuestion is async void, so the
                // flag clears as soon as that call returns at its first await, not when the popup
                // closes.
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;

                    // The command parameter must be a boxed int question id, or the unbox throws
                    // InvalidCastException.
                    int questionId = (int)ctx;

                    // Find yields null for an unknown id, and PopupQuestion then does nothing.
                    PopupQuestion(Tournement.TournementQuestions.Find(x => x.QuestionId == questionId));

                    IsCommandBusy = false;
                }
            });
        }
        public override Task OnAppearing()
        {
            // Re-notifies the cell width so the grid re-reads it each time the page is shown, then
            // scrolls.
            Propdate("CellWidth3");

            parent.ScrollToSelf();

            return base.OnAppearing();
        }

        #region OnPackageReceived
        /// <summary>
        /// The base handler runs first, then the package is routed by its exact command string.
        /// Unmatched commands are only logged.
        /// </summary>
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);

            switch (e.Command)
            {
                case ("TournementUpdate"):
                    TournementUpdate(e.Json);
                    break;

                case ("TournementUpdateResponse"):
                    TournementUpdateResponse(e.Json);
                    break;

                case ("TournementPlayerAdd"):
                    TournementPlayerAdd(e.Json);
                    break;

                case ("TournementPlayerRemove"):
                    TournementPlayerRemove(e.Json);
                    break;

                case ("TournementPlayerUpdate"):
                    TournementPlayerUpdate(e.Json);
                    break;

                // The join's fee can be answered after this page has come up.
                case ("TokenAddResponse"):
                    Session.Current.User.Tokens = JsonConvert.DeserializeObject<bssBooleanResponse>(e.Json).Value;
                    break;

                case ("PingResponse"):
                    bssStringResponse reply = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    // The ping reply's text is only written to the log.
                    Log.Current.WriteLine(reply.Value, false);
                    break;

                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Copies the tournament question into a bssGameQuestion and a bssQuestionClient for
        /// PopupGameCard. The headline joins the category, the lower-cased translation of "To", and
        /// the points.
        /// </summary>
        private async void PopupQuestion(bssTournementQuestion tq)
        {
            if (tq != null)
            {
                var gameQuestion = new bssGameQuestion();
                gameQuestion.Point = tq.Point;
                gameQuestion.QuestionId = tq.QuestionId;

                var qnClient = new bssQuestionClient();
                qnClient.QuestionId = tq.QuestionId;
                qnClient.Question = tq.Question;
                qnClient.CorrectAnswer = tq.CorrectAnswer;
                qnClient.Answer1 = tq.Answer1;
                qnClient.Answer2 = tq.Answer2;
                qnClient.Answer3 = tq.Answer3;
                qnClient.Answer4 = tq.Answer4;

                gameQuestion.Question = qnClient;

                var headline = tq.CategoryName + " " + "To".Translate().ToLower() + " " + tq.Point.ToString();

                var popupQuestion = new PopupGameCard(headline, gameQuestion, 2, 30, 1);

                // The chosen answer argument is dropped; QuestionAnswered relies on
                // question.AnsweredCorrect and the countdown score.
                popupQuestion.OnAnswerClicked += (question, answer, countdownScore) => { QuestionAnswered(question, countdownScore); };
                popupQuestion.OnTimerTick += (timer, point) =>
                {
                };

                Log.Current.WriteLine("Setting IsPopupQuestionVisible = true");

                IsPopupQuestionVisible = true;

                await PopupNavigation.Instance.PushAsync(popupQuestion);
            }
        }
        /// <summary>
        /// The score first takes question.Point on a correct answer but is then replaced by
        /// countdownScore times 1. With countdownScore 17, the result popup reads "17 …" whether
        /// right or wrong, while the stored Score is 17 when correct and 0 when wrong.
        /// </summary>
        private async void QuestionAnswered(bssGameQuestion question, int countdownScore)
        {
            var popupStatus = string.Empty;
            int score = 0;

            if (question.AnsweredCorrect)
            {
                Log.Current.WriteLine("User answered correct : countdownScore: " + countdownScore.ToString());

                score = question.Point;

                if (Settings.Current.UseSound)
                {
                    //play correct answer sound
                    Sound.Current.PlaySound("correct_sound.mp3");
                }
            }
            else
            {
                Log.Current.WriteLine("User answered wrong : countdownScore: " + countdownScore.ToString());

                if (Settings.Current.UseSound)
                {
                    //play incorrect answer sound
                    Sound.Current.PlaySound("incorrect_sound.mp3");
                }
            }

            popupStatus = "";

            int multiplier = 1;

            score = countdownScore * multiplier;

            var popupAnswer =
                new PopupGameCardResult(
                    question.AnsweredCorrect,
                    score.ToString() + " " + "GameAnswerPoint".Translate() + " " + "(" + popupStatus + ")");

            // The visibility flag is cleared only when the result popup is removed, not when it is
            // pushed.
            popupAnswer.OnResultRemoved += () => {
                Log.Current.WriteLine("Setting IsPopupQuestionVisible = false");
                IsPopupQuestionVisible = false;
            };

            await PopupNavigation.Instance.PushAsync(popupAnswer, true);

            // State changes run on a thread-pool thread; UpdateTournementData moves its property
            // notifications back to the main thread.
            await Task.Run(async () =>
            {
                bssTournementAnswer ans =
                new bssTournementAnswer()
                {
                    QuestionId = question.QuestionId,
                    Score = question.AnsweredCorrect ? score : 0,
                    Milliseconds = 0
                };

                Tournement.Me.Answers.Add(ans);

                // One step per answered question; on refresh this marks the answered question past
                // and the next one current.
                Tournement.Me.TournementPosition += 1;

                Tournement.Me.ScoreTotal += ans.Score;
                Tournement.Me.MillisecondsTotal += ans.Milliseconds;

                // Single requires exactly one player entry with Me's user id, or it throws.
                // Mirroring the totals here lets the top list show the new score without waiting
                // for the server.
                Tournement.TournementPlayers.Single(u => u.UserId == Tournement.Me.UserId).ScoreTotal = Tournement.Me.ScoreTotal;
                Tournement.TournementPlayers.Single(u => u.UserId == Tournement.Me.UserId).MillisecondsTotal = Tournement.Me.MillisecondsTotal;

                // The per-question Score is what later decides IsPastCorrect versus IsPast for
                // this question.
                Tournement.TournementQuestions.Find(t => t.QuestionId == question.QuestionId).Score = question.AnsweredCorrect ? score : 0;

                UpdateTournementData();

                // Sent only after the local state is updated; the package carries this answer plus
                // the new totals and position.
                bssTournementUpdate update =
                new bssTournementUpdate();

                update.TournementId = Tournement.TournementId;
                update.UserId = Session.Current.User.UserId;
                update.TournementAnswer = ans;

                update.ScoreTotal = Tournement.Me.ScoreTotal;
                update.MillisecondsTotal = Tournement.Me.MillisecondsTotal;
                update.TournementPosition = Tournement.Me.TournementPosition;

                await Socket.Current.SendPackageAsync(
                    new bssCommandPackage(
                    Settings.Current.ProtocolVersion,
                    "TournementUpdate",
                    update));
            });
        }

        public void TournementPlayerAdd(string json)
        {
            bssTournementPlayerUpdate res =
                JsonConvert.DeserializeObject<bssTournementPlayerUpdate>(json);

            // Packages for other tournaments are ignored.
            if (res.TournementId == Tournement.TournementId)
            {
                var user
                    = Tournement.TournementPlayers.SingleOrDefault(u => u.UserId == res.UserId);

                if (user == null)
                {
                    Tournement.TournementPlayers.Add(res.TournementPlayer);
                }
                else
                {
                    //update player
                    TournementPlayerUpdate(json);
                }

                UpdateTournementData();
            }
        }
        public void TournementPlayerRemove(string json)
        {
            bssTournementPlayerUpdate res =
                JsonConvert.DeserializeObject<bssTournementPlayerUpdate>(json);

            if (res.TournementId == Tournement.TournementId)
            {
                // Removal matches on the nested player's UserId, and removes every entry with that
                // id.
                Tournement.TournementPlayers.RemoveAll(p => p.UserId == res.TournementPlayer.UserId);

                UpdateTournementData();
            }
        }
        public void TournementPlayerUpdate(string json)
        {
            bssTournementPlayerUpdate res =
                JsonConvert.DeserializeObject<bssTournementPlayerUpdate>(json);

            if (res.TournementId == Tournement.TournementId)
            {
                // Single throws if the player is missing or listed twice, and that exception
                // leaves OnPackageReceived.
                bssTournementPlayer user =
                    Tournement.TournementPlayers.Single(p => p.UserId == res.UserId);

                user.ScoreTotal = res.TournementPlayer.ScoreTotal;
                user.MillisecondsTotal = res.TournementPlayer.MillisecondsTotal;

                user.Name = res.TournementPlayer.Name;
                user.Photo = res.TournementPlayer.Photo;

                UpdateTournementData();
            }
        }
        /// <summary>
        /// Position 0 is treated as 1. Each question is marked by comparing its Position with the
        /// current position. With position 3, questions 1 and 2 are past (correct if their Score is
        /// above 0), 3 is current and 4 onward are future. Exceptions from the loop or the dispatch
        /// are caught and discarded.
        /// </summary>
        public void UpdateTournementData()
        {
            if (Tournement.Me.TournementPosition == 0)
            {
                Tournement.Me.TournementPosition = 1;
            }

            try
            {
            int score = 0;

            foreach (bssTournementQuestion tq in Tournement.TournementQuestions)
            {
                // Each question keeps its own copy of the position so its flags can be bound per
                // cell.
                tq.TournementPosition = Tournement.Me.TournementPosition;

                    if (tq.Position < tq.TournementPosition)
                {
                    if (tq.Score > 0)
                    {
                        tq.IsFuture = false;
                        tq.IsCurrent = false;
                        tq.IsPastCorrect = true;
                        tq.IsPast = false;
                    }
                    else
                    {
                        tq.IsFuture = false;
                        tq.IsCurrent = false;
                        tq.IsPastCorrect = false;
                        tq.IsPast = true;
                    }

                }
                else if (tq.Position == tq.TournementPosition)
                {
                    tq.IsFuture = false;
                    tq.IsCurrent = true;
                    tq.IsPastCorrect = false;
                    tq.IsPast = false;

                }
                else if (tq.Position > tq.TournementPosition)
                {
                    tq.IsFuture = true;
                    tq.IsCurrent = false;
                    tq.IsPastCorrect = false;
                    tq.IsPast = false;
                }

                score += tq.Score;
            }

            // Marshalled to the main thread because this method is also called from the Task.Run
            // block in QuestionAnswered.
            Device.BeginInvokeOnMainThread(() =>
            {
                Propdate("TournementQuestions");
                Propdate("Tournement");
                Propdate("CellWidth3");
                Propdate("Toplist");
                                    
                parent.ScrollToSelf();
            });
            }
            catch (Exception)
            {

            }
    }

        public void TournementUpdate(string json)
        {
        }
        public void TournementUpdateResponse(string json)
        {
        }
    }
}
