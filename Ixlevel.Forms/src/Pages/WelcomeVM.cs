/*
 * View model for the welcome page: it supplies onboarding lines from one translated string, a skip
 * command that closes the owning page, and handling of incoming packages (hides the spinner on a
 * login response, logs ping replies and unmatched commands).
 */
using JalbeZo.Helpers;
using NavigationSam;
using Newtonsoft.Json;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Pages;
using IxlevelShared;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    internal class WelcomeVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        private WelcomePage parent;
        /// <summary>
        /// Looks up the translation again on every get and splits it on ';', so "a;b" gives two
        /// lines and an empty string gives one empty line.
        /// </summary>
        public string[] NewLines { get { return Translation.Current.GetTranslation("OnboardNewAppDetails").Split(';'); } }
        public ICommand CmdBasic { get; private set; }
        public ICommand CmdSkip { get; private set; }
        
        public WelcomeVM(WelcomePage parentPage)
        {
            parent = parentPage;
            // Closes through the page's own click handler, passing null for sender and arguments.
            CmdSkip = new Command(async (ctx) => {
                parent.Close_Clicked(null, null);
            });
        }

        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            // Base handling runs first, before this switch.
            base.OnPackageReceived(e);
            switch (e.Command)
            {
                case "UserLoginResponse":
                    UIHideSpinner();
                    break;
                case "PingResponse":
                    var reply = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    Log.Current.WriteLine(reply.Value, false);
                    break;
                default:
                    // Passes true here, unlike the ping log above, which passes false.
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
                    break;
            }
        }

    }
}
