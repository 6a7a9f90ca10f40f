/*
 * Backs the about page by exposing device, user, session and server details as read-only
 * properties computed from shared settings and session singletons on every read. The commands in
 * the constructor change the forced language, open the debugger page, revoke social logins and
 * clear stored preferences, and then ask for the affected bindings to be refreshed. A hidden debug
 * section is revealed after repeated taps on a fixed command. Server packages are passed to the
 * base class first and then logged or used to hide the spinner.
 */
using JalbeZo.Helpers;
using Newtonsoft.Json;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using FB = Ixlevel.Forms.Helpers.Social;

namespace Ixlevel.Forms.Pages {
    class AboutVM : BaseViewModelIxlevel, INotifyPropertyChanged {

        #region commands

        public ICommand CmdClearPrefs { get; private set; }
        public ICommand CmdPushLogLines { get; private set; }
        public ICommand CmdRevokeAll { get; private set; }

        /// <summary>
        /// Each language background compares the forced code with one fixed code and is dark green
        /// only on an exact match, so an empty forced code highlights the "none" option.
        /// </summary>
        public Color LanguageBgNone => Helpers.Settings.Current.AppLanguageCodeForced.Equals("") ? Color.DarkGreen : Color.FromHex("#222222");
        public Color LanguageBgDa => Helpers.Settings.Current.AppLanguageCodeForced.Equals("da") ? Color.DarkGreen : Color.FromHex("#222222");
        public Color LanguageBgEn => Helpers.Settings.Current.AppLanguageCodeForced.Equals("en") ? Color.DarkGreen : Color.FromHex("#222222");
        public Color LanguageBgRu => Helpers.Settings.Current.AppLanguageCodeForced.Equals("ru") ? Color.DarkGreen : Color.FromHex("#222222");
        public ICommand CmdClickRhino { get; private set; }
        public ICommand CmdForceLanguage { get; private set; }

        #endregion

        #region attr

        /// <summary>
        /// The end year comes from the current clock on each read, so it follows the device date.
        /// </summary>
        public string Copyright => "Copyright @ 2012-" + DateTime.Now.Year + " Example Studio";

        string _dummy = "";
        public string Dummy
        {
            get { return _dummy; }
            set
            {
                _dummy = value;
                PropUpdate(nameof(Dummy));
            }
        }

        bool _isDebugInfoVisible = false;
        public bool IsDebugInfoVisible
        {
            get { return _isDebugInfoVisible; }
            set
            {
                _isDebugInfoVisible = value;
                PropUpdate(nameof(IsDebugInfoVisible));
            }
        }

        #endregion


        public string DeviceNoAds => Helpers.Settings.Current.IsDeviceNoAds ? "Yes" : "No";
        public string LanguageCode => Helpers.Settings.Current.LanguageCode;
        public string CountryCode => Helpers.Settings.Current.CountryCode;

        public string LanguageSelected { get; set; }

        /// <summary>
        /// The small check runs first, so a device flagged both small and large reports "Small".
        /// </summary>
        public string IsSmallDevice => Helpers.UI.Current.IsSmallDevice ? "Small" : Helpers.UI.Current.IsLargeDevice ? "Large" : "Normal";

        public string GameVersion => Helpers.Settings.Current.GameVersionAndBuild;
        public string UserId => Session.Current.User.UserId.ToString();
        public string UserName => Session.Current.User.Name.ToString();
        /// <summary>
        /// Providers are tried in a fixed order: a positive Facebook id wins, then a non-empty
        /// Apple id, then a non-empty Google id, and otherwise the account is reported as a plain
        /// Ixlevel one.
        /// </summary>
        public string UserProvider => Session.Current.User.FacebookId > 0L ? "Facebook" : Session.Current.User.AppleId != "" ? "Apple" : Session.Current.User.GoogleId != "" ? "Google" : "Ixlevel";
        /// <summary>
        /// Follows the same order as UserProvider, falling back to the user id, so FacebookId 0,
        /// AppleId "" and GoogleId "g1" gives "g1".
        /// </summary>
        public string UserProviderId => Session.Current.User.FacebookId > 0L ? Session.Current.User.FacebookId.ToString() : Session.Current.User.AppleId != "" ? Session.Current.User.AppleId.ToString() : Session.Current.User.GoogleId != "" ? Session.Current.User.GoogleId.ToString() : Session.Current.User.UserId.ToString();
        public string DeviceSize => Helpers.UI.Current.GetDeviceSize();
        public string DevicePixels => Helpers.UI.Current.GetDevicePixels();
        public string DeviceUdid => Helpers.Settings.Current.DeviceUdid;
        /// <summary>
        /// Shows only the first 15 and last 15 characters around "...", so a 40-character token is
        /// displayed as 33 characters; an empty token stays empty.
        /// </summary>
        public string PushToken => Helpers.Settings.Current.PushToken.Equals("") ? "" : Helpers.Settings.Current.PushToken.Remove(15) + "..." + Helpers.Settings.Current.PushToken.Substring(Helpers.Settings.Current.PushToken.Length - 15);
        public List<string> Languages = new List<string> { "da", "en", "ru" };
        public string Language => Helpers.Translation.Current.GetTranslation("Language");
        public string Culture => CultureInfo.InstalledUICulture.ToString() + " (" + RegionInfo.CurrentRegion.DisplayName + ")";
        public string GameServer => Helpers.Socket.Current.CurrentServer;
        public string GameServerState => Helpers.Socket.Current.IsConnected ? "Connected" : "Disconnected";

        AboutPage parent;
        /// <summary>
        /// Counts taps on the rhino command for the page's lifetime and is never reset.
        /// </summary>
        int RhinoClicks;

        // Constructor
        public AboutVM(AboutPage parentPage) {
            parent = parentPage;

            CmdClickRhino = new Command(async (ctx) => {
                RhinoClicks++;
                // The fifth tap and every later one set the debug section visible.
                if (RhinoClicks >= 5) {
                    IsDebugInfoVisible = true;
                    Propdate("");
                }
            });

            CmdForceLanguage = new Command(async (ctx) => {
                // A null parameter becomes the empty code, which is the value the "none"
                // background matches.
                var code = (string)(ctx ?? "");
                Helpers.Translation.Current.ForceLanguage(code);
                // Lists, joined by semicolons, the bindings whose values depend on the forced
                // language or culture.
                Propdate("LanguageBgNone;LanguageBgDa;LanguageBgEn;LanguageBgRu;Language;Culture");
            });

            CmdPushLogLines = new Command(async (ctx) => {
                // The busy flag stops a second tap from pushing another debugger page while
                // navigation is still awaited.
                if (IsCommandBusy) return; IsCommandBusy = true;
                var page = new DebuggerPage();
                await parent.Navigation.PushAsync(page);
                IsCommandBusy = false;
            });

            CmdRevokeAll = new Command(async (ctx) => {
                // The three revocations run one after another, each awaited before the next
                // starts, and the status binding refreshes only after all three.
                await FB.Current.AppleRevokeCredentialState();
                await FB.Current.FacebookRevokeCredentialState();
                await FB.Current.GoogleRevokeCredentialState();
                Propdate("SocialStatus");
                await parent.DisplayAlert("Clear social logins", "All social logins have been revoked!", "Okay");
            });

            CmdClearPrefs = new Command(async (ctx) => {
                // Clears the app's stored key-value preferences and then confirms it to the user.
                Preferences.Clear();
                await parent.DisplayAlert("Clear preferences", "All preferences have been deleted!", "Okay");
            });
        }
        public string SocialStatus => Helpers.Social.Current.GetSocialStatusAsString();

        public override async Task OnInit(bool reload) {
            // Stops the "AboutToVisible" timing before the base initialisation runs.
            Timing.Current.Stop("AboutToVisible");
            await base.OnInit(reload);
        }

        public override void OnPackageReceived(bssPackageEventArgs e) {
            // The base handler sees every package before this page's own switch.
            base.OnPackageReceived(e);
            switch (e.Command) {
                case "UserLoginResponse":
                    UIHideSpinner();
                    break;
                case "PingResponse":
                    // A ping reply is deserialized as a string response and only its Value is
                    // logged.
                    Log.Current.WriteLine(JsonConvert.DeserializeObject<bssStringResponse>(e.Json).Value, false);
                    break;
                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
                    break;
            }
        }

        public string Device => JalbeZo.Helpers.Util.Current.GetDeviceModelAndOS();
    }
}
