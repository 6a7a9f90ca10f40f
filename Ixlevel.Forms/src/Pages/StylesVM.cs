/*
 * View model for a page that triggers the app's popup helpers and exposes read-only account,
 * device and build details for binding. Each command is created once in the constructor and holds
 * the owning page so it can close it or push pages onto its navigation stack. The display
 * properties read from the shared Settings, Session and UI singletons on every get, so they
 * reflect current session state rather than a snapshot. Incoming server packages pass through the
 * base handler first, then this class hides the spinner on a login response or logs everything
 * else.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using JalbeZo.Bases;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using IxlevelShared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    internal class StylesVM : Bases.BaseViewModelIxlevel, INotifyPropertyChanged
    {
        /// <summary>
        /// Needed by the close and navigation commands, which act on the page rather than on the
        /// view model.
        /// </summary>
        private StylesPage parent;

        public ICommand CmdShowActionsheet { get; private set; }

        public ICommand CmdShowAlert { get; private set; }

        public ICommand CmdShowNotification { get; private set; }

        public ICommand CmdShowGamecard { get; private set; }

        public ICommand CmdShowSpinner { get; private set; }

        public ICommand CmdRight { get; private set; }

        public ICommand CmdNewPageTiming { get; private set; }

        private string _dummy = "";

        public string Dummy
        {
            get => _dummy;
            // The getter has no side effects; only setting the value raises a change notification.
            set { _dummy = value; PropUpdate(nameof(Dummy)); }
        }

        public string GameVersion => Helpers.Settings.Current.GameVersionAndBuild;
        public string UserId => Helpers.Session.Current.User.UserId.ToString();
        public string UserName => Helpers.Session.Current.User.Name;
        /// <summary>
        /// Checks Facebook first, then Apple, then Google, so an account linked to several
        /// providers reports only the first match; with none linked it reports the app's own login.
        /// </summary>
        public string UserProvider
        {
            get
            {
                if (Helpers.Session.Current.User.FacebookId > 0) return "Facebook";
                if (!Helpers.Session.Current.User.AppleId.Equals("")) return "Apple";
                if (!Helpers.Session.Current.User.GoogleId.Equals("")) return "Google";
                return "Ixlevel";
            }
        }
        /// <summary>
        /// Uses the same order as UserProvider so the name and the id always describe the same
        /// provider; the fallback is the internal user id.
        /// </summary>
        public string UserProviderId
        {
            get
            {
                if (Helpers.Session.Current.User.FacebookId > 0) return Helpers.Session.Current.User.FacebookId.ToString();
                if (!Helpers.Session.Current.User.AppleId.Equals("")) return Helpers.Session.Current.User.AppleId;
                if (!Helpers.Session.Current.User.GoogleId.Equals("")) return Helpers.Session.Current.User.GoogleId;
                return Helpers.Session.Current.User.UserId.ToString();
            }
        }
        public string DeviceUdid => Helpers.Settings.Current.DeviceUdid;
        /// <summary>
        /// Half the device width, e.g. a width of 360 gives 180.
        /// </summary>
        public double PlateWidth => Helpers.Settings.Current.DeviceWidth * 0.5;
        public string DeviceInfo => Helpers.UI.Current.GetDeviceDebug();


        /// <summary>
        /// Konstruktør på vores VM
        /// </summary>
        public StylesVM(StylesPage parentPage)
        {
            parent = parentPage;

            CmdShowActionsheet = new Command(async ctx =>
            {
                await UIPopupActionSheet("title", "message", "button1,btn1;button2,btn2", answer =>
                {

                });
            });

            // Reuses the page's close click handler, passing null for the sender and event args.
            CmdRight = new Command(ctx => { parent.Close_Clicked(null, null); });

            CmdNewPageTiming = new Command(async ctx =>
            {
                // Opens the first game in the current session, so the session must hold at least
                // one game.
                var page = new GamePlayPage2(Helpers.Session.Current.Games[0]);
                await parent.Navigation.PushAsync(page);
            });

            CmdShowAlert = new Command(async ctx =>
            {
                await UIPopupAlert("!Min titel", "!Da du allerede har tilføjet det tilladte maximum på 10 spil, som venter i puljen på en tilfældig modstander - kan vi desværre ikke tilføje dette spil!", "!button 1", "!button 2");
            });

            CmdShowNotification = new Command(async ctx =>
            {
                await UIPopupNotification("", "Test message adsfjkds fjlksaf jsdklf jsaklf jsdaklf jdsafkldsj fklasdfj adskl");
            });

            CmdShowSpinner = new Command(async ctx =>
            {
                await base.UIShowSpinner("Tester fester", 5);
            });

            CmdShowGamecard = new Command(async ctx =>
            {
                var g = new bssGame();
                g.UserName1 = "Username 1";
                g.UserName2 = "Username 2";
                g.CurrentUserId = 1;
                g.GameTypeId = 1;
                g.OpponentId = 27;
                g.UserPoints1 = 1000;
                g.UserPoints2 = 2000;
                g.StrikesUser1 = 5;
                g.StrikesUser2 = 10;

                var question = new bssGameQuestion
                {
                    Point = 100,
                    Question = new bssQuestionClient
                    {
                        Question = "Hvor i kroppen sidder alveolerne og hvordan klarer denne quiz sig hvis teksten er bare en smule længere end den må?",
                        Answer1 = "Hvor blev William Shakespeare født",
                        Answer2 = "Harold Robbins",
                        Answer3 = "William Shakespeare",
                        Answer4 = "Agatha Christie"
                    }
                };
                // Set before the card is built, so the result popup opened from the answer handler
                // shows the correct-answer outcome.
                question.AnsweredCorrect = true;

                var card = new Ixlevel.Forms.Templates.PopupGameCard("Biologi til 400", question, 1, 100, 1);

                // The handler ignores the answer and score it receives and always shows the result
                // for the captured question with the fixed text "SCORE".
                card.OnAnswerClicked += async (cardQuestion, answer, countdownScore) =>
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Ixlevel.Forms.Templates.PopupGameCardResult(question.AnsweredCorrect, "SCORE"), true);
                };

                // The handler is attached before the card is pushed, so an answer given at any
                // point after the card appears opens the result popup.
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(card, true);

                return;

            });
        }

        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            // The base class handles the package first; the switch below adds only this page's
            // reactions.
            base.OnPackageReceived(e);

            switch (e.Command)
            {
                case "UserLoginResponse": base.UIHideSpinner(); break;

                // A ping reply carries a JSON string response, and only its Value is written to
                // the log.
                case "PingResponse": JalbeZo.Helpers.Log.Current.WriteLine(JsonConvert.DeserializeObject<bssStringResponse>(e.Json).Value); break;
                default: JalbeZo.Helpers.Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true); break;
            }
        }
    }
}
