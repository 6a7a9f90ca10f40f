using IxlevelShared;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using JalbeZo.Helpers;
namespace Ixlevel.Forms.Pages
{
    internal class AboutVM2 : Ixlevel.Forms.Bases.BaseViewModelIxlevel, INotifyPropertyChanged
    {

        public ICommand CmdClearPrefs { get; private set; }
        public ICommand CmdPushLogLines { get; private set; }
        public ICommand CmdRevokeAll { get; private set; }

        /// <summary>
        /// The page that built this view model. The commands use it for PushAsync navigation and
        /// for DisplayAlert dialogs.
        /// </summary>
        AboutPage2 parent;

        private bool _isDebugInfoVisible = false;

        /// <summary>
        /// Counts taps on the rhino. Nothing in this class resets it, so the debug block stays
        /// reachable once the fifth tap has been made.
        /// </summary>
        int RhinoClicks;

        /// <summary>
        /// Each of the four language colour getters returns DarkGreen only when the forced code
        /// matches its own button, and dark grey otherwise. At most one of them is green at a time.
        /// An empty forced code means no language is forced, which lights this None button.
        /// </summary>
        public Color LanguageBgNone
        {
            get
            {
                if (Helpers.Settings.Current.AppLanguageCodeForced.Equals(""))
                {
                    return Color.DarkGreen;
                }
                else
                {
                    return Color.FromHex("#222222");
                }
            }
        }
        public Color LanguageBgDa
        {
            get
            {
                if (Helpers.Settings.Current.AppLanguageCodeForced.Equals("da"))
                {
                    return Color.DarkGreen;
                }
                else
                {
                    return Color.FromHex("#222222");
                }
            }
        }
        public Color LanguageBgEn
        {
            get
            {
                if (Helpers.Settings.Current.AppLanguageCodeForced.Equals("en"))
                {
                    return Color.DarkGreen;
                }
                else
                {
                    return Color.FromHex("#222222");
                }
            }
        }
        public Color LanguageBgRu
        {
            get
            {
                if (Helpers.Settings.Current.AppLanguageCodeForced.Equals("ru"))
                {
                    return Color.DarkGreen;
                }
                else
                {
                    return Color.FromHex("#222222");
                }
            }
        }

        public ICommand CmdClickRhino { get; private set; }
        public ICommand CmdForceLanguage { get; private set; }

        public string Copyright
        {
            get
            {
                // The end year comes from the device clock at read time, so the text follows
                // whatever year the device reports.
                return "Copyright @ 2012-" + DateTime.Now.Year.ToString() + " Northwind Studio";
            }
        }

        public string Dummy
        {
            get { return _dummy; }
            set
            {
                _dummy = value;
                // Raises a change notification for the bound Dummy value after the backing field
                // has been stored.
                PropUpdate("Dummy");
            }
        }
        string _dummy = "";

        public bool IsDebugInfoVisible
        {
            get { return _isDebugInfoVisible; }
            set
            {
                _isDebugInfoVisible = value;
                // The debug block's visibility binds here. The setter notifies on every
                // assignment, even when the value does not change.
                PropUpdate("IsDebugInfoVisible");
            }
        }
        #region Debug infos
        public string DeviceNoAds
        {
            get
            {
                if (Helpers.Settings.Current.IsDeviceNoAds == true)
                {
                    return "Yes";
                }
                else
                {
                    return "No";
                }
            }
        }
        public string LanguageCode
        {
            get
            {
                return Helpers.Settings.Current.LanguageCode;
            }
        }
        public string CountryCode
        {
            get
            {
                return Helpers.Settings.Current.CountryCode;
            }
        }
        public string LanguageSelected { get; set; }
        /// <summary>
        /// The selectable forced-language codes. They match the codes the Da, En and Ru colour
        /// getters compare against.
        /// </summary>
        public List<string> Languages = new List<string>()
        {
            "da",
            "en",
            "ru",
        };
        public string IsSmallDevice
        {
            get
            {
                // Small is tested before Large, so a device flagged as both reports "Small". When
                // neither flag is set the result is "Normal".
                if (Helpers.UI.Current.IsSmallDevice)
                {
                    return "Small";
                }
                if (Helpers.UI.Current.IsLargeDevice)
                {
                    return "Large";
                }
                return "Normal";
            }
        }
        public string GameVersion
        {
            get
            {
                return Helpers.Settings.Current.GameVersionAndBuild;
            }
        }
        public string UserId
        {
            get
            {
                return Helpers.Session.Current.User.UserId.ToString();
            }
        }
        public string UserName
        {
            get
            {
                return Helpers.Session.Current.User.Name.ToString();
            }
        }
        public string UserProvider
        {
            get
            {
                // Order decides the provider when several ids are set: Facebook first, then Apple,
                // then Google; with none set the account is a plain Ixlevel one. UserProviderId
                // must follow the same order to stay consistent.
                if (Helpers.Session.Current.User.FacebookId > 0)
                {
                    return "Facebook";
                }
                else
                if (Helpers.Session.Current.User.AppleId.Equals("") == false)
                {
                    return "Apple";
                }
                else
                if (Helpers.Session.Current.User.GoogleId.Equals("") == false)
                {
                    return "Google";
                }
                else
                {
                    return "Ixlevel";
                }
            }
        }
        public string UserProviderId
        {
            get
            {
                // Uses the same precedence as UserProvider, so the id shown always belongs to the
                // provider shown. For example, with FacebookId 0, an empty AppleId and GoogleId
                // "g1", the provider is "Google" and the id is "g1". With no provider id set, it
                // falls back to the Ixlevel UserId.
                if (Helpers.Session.Current.User.FacebookId > 0)
                {
                    return Helpers.Session.Current.User.FacebookId.ToString();
                }
                else
                if (Helpers.Session.Current.User.AppleId.Equals("") == false)
                {
                    return Helpers.Session.Current.User.AppleId.ToString();
                }
                else
                if (Helpers.Session.Current.User.GoogleId.Equals("") == false)
                {
                    return Helpers.Session.Current.User.GoogleId.ToString();
                }
                else
                {
                    return Helpers.Session.Current.User.UserId.ToString();
                }
            }
        }
        public string DeviceSize
        {
            get
            {
                return Helpers.UI.Current.GetDeviceSize();
            }
        }
        public string DevicePixels
        {
            get
            {
                return Helpers.UI.Current.GetDevicePixels();
            }
        }
        public string DeviceUdid
        {
            get
            {
                return Helpers.Settings.Current.DeviceUdid;
            }
        }
        public string PushToken
        {
            get
            {
                if (Helpers.Settings.Current.PushToken.Equals("") == false)
                {
                    // Shortens the token to its first 15 and last 15 characters joined by "...". A
                    // 40-character token is shown as 33 characters.
                    return Helpers.Settings.Current.PushToken.Remove(15) + "..." + Helpers.Settings.Current.PushToken.Substring(Helpers.Settings.Current.PushToken.Length - 15);
                }
                else
                {
                    return "";
                }
            }
        }
        public string Language
        {
            get
            {
                return Helpers.Translation.Current.GetTranslation("Language");
            }
        }
        public string Culture
        {
            get
            {
                // Joins the installed UI culture name with the current region's display name in
                // brackets, for example "en-US (United States)".
                return System.Globalization.CultureInfo.InstalledUICulture.ToString() + " (" + System.Globalization.RegionInfo.CurrentRegion.DisplayName + ")";
            }
        }
        public string GameServer
        {
            get
            {
                return Helpers.Socket.Current.CurrentServer;
            }
        }
        public string GameServerState
        {
            get
            {
                if (Helpers.Socket.Current.IsConnected)
                {
                    return "Connected";
                }
                else
                {
                    return "Disconnected";
                }
            }
        }
        public string SocialStatus
        {
            get
            {
                return Helpers.Social.Current.GetSocialStatusAsString();
            }
        }
        public string Device
        {
            get
            {
                return Util.Current.GetDeviceModelAndOS();
            }
        }

        public string DebugLogLines { get; set; }
        #endregion

        public AboutVM2(AboutPage2 parentPage) : base()
        {
            parent = parentPage;

            #region Commands

            CmdClickRhino = new Command(async (ctx) =>
            {
                RhinoClicks++;

                // The first four taps only count. The fifth sets the debug block visible, and
                // Propdate("") re-reads every binding so the debug values are current when they
                // appear. Later taps repeat the same refresh.
                if (RhinoClicks >= 5)
                {
                    IsDebugInfoVisible = true;

                    Propdate(""); // All
                }
            });

            CmdForceLanguage = new Command(async (ctx) =>
            {
                // A tap without a parameter is treated as an empty code, the same value the None
                // colour getter tests for.
                string code = (string)ctx ?? "";

                Helpers.Translation.Current.ForceLanguage(code);

                // Lists each property that depends on the forced language, so their bindings
                // re-read them. This includes the translated Language label and the Culture text.
                Propdate("LanguageBgNone;LanguageBgDa;LanguageBgEn;LanguageBgRu;Language;Culture");
            });

            CmdPushLogLines = new Command(async (ctx) =>
            {
                // Ignores further taps while a push is still awaiting, so quick double taps do not
                // stack two debugger pages. The flag is cleared only after PushAsync completes.
                if (IsCommandBusy == false)
                {
                    IsCommandBusy = true;

                    var debuggerPage = new DebuggerPage();
                    await parent.Navigation.PushAsync(debuggerPage);

                    IsCommandBusy = false;
                }
            });

            CmdRevokeAll = new Command(async (ctx) =>
            {
                // The three revocations run one after another, in the order Apple, Facebook,
                // Google. Each completes before the next starts.
                await Helpers.Social.Current.AppleRevokeCredentialState();
                await Helpers.Social.Current.FacebookRevokeCredentialState();
                await Helpers.Social.Current.GoogleRevokeCredentialState();

                // SocialStatus is refreshed only after all three revocations, so the shown status
                // reflects the final state before the alert appears.
                Propdate("SocialStatus");

                await parent.DisplayAlert("Clear social logins", "All social logins have been revoked!", "Okay");
            });

            CmdClearPrefs = new Command(async (ctx) =>
            {
                // Removes every value stored through Xamarin.Essentials Preferences. No property
                // change is raised afterwards, so bound values on this page stay as they were
                // until they are read again.
                Preferences.Clear();

                await parent.DisplayAlert("Clear preferences", "All preferences have been deleted!", "Okay");
            });

            #endregion
        }

        /// <summary>
        /// When the page is showing up, specified in codebehind
        /// </summary>
        public override Task OnAppearing()
        {
            // Ends the named timing span when the page becomes visible, then lets the base class
            // run its own appearing logic.
            Timing.Current.Stop("About2ToVisible");
            return base.OnAppearing();
        }

        /// <summary>
        /// One-time initialization
        /// </summary>
        /// <param name="reload"></param>
        /// <returns></returns>
        public override Task OnInit(bool reload)
        {
            return base.OnInit(reload);
        }

        /// <summary>
        /// When we have received a package, specified in base-class (fires event)
        /// </summary>
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            // The base handler runs first, so any shared package handling happens before the
            // page-specific cases below.
            base.OnPackageReceived(e);

            switch (e.Command)
            {
                case "UserLoginResponse":
                    {
                        // A login response only hides the spinner here. Its payload is not read.
                        UIHideSpinner();
                        break;
                    }
                case "PingResponse":
                    {
                        // The ping payload is expected to deserialize as a bssStringResponse, and
                        // its Value is written to the log.
                        bssStringResponse res = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);

                        Log.Current.WriteLine(res.Value, false);
                        break;
                    }
                default:
                    {
                        // Any other command is logged with its name, so unhandled packages still
                        // leave a trace.
                        Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
                        break;
                    }
            }
        }
    }
}
