/*
 * Provides a minimal page view model with one command that only toggles the busy flag and handlers
 * that log packages. Construction records three timing lapses under "GamePageCreateVM", and
 * initialisation stops the "GamePageToEnd" timing before the base runs.
 */
using JalbeZo.Helpers;
using Newtonsoft.Json;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages {
    class BasicVM : BaseViewModelIxlevel, INotifyPropertyChanged {

        #region commands

        public ICommand CmdBasic { get; private set; }

        #endregion

        #region attr

        #endregion


        BasicPage parent;

        // Constructor
        public BasicVM(BasicPage parentPage) {
            // The lapses "1", "2" and "3" mark successive stages of construction under one timing
            // key.
            Timing.Current.Lapse("GamePageCreateVM", "1");

            parent = parentPage;

            Timing.Current.Lapse("GamePageCreateVM", "2");

            // Sets and clears the busy flag with no work in between, so overlapping taps are
            // simply ignored.
            CmdBasic = new Command(async (ctx) => {
                if (IsCommandBusy) return;
                IsCommandBusy = true;


                IsCommandBusy = false;
            });

            Timing.Current.Lapse("GamePageCreateVM", "3");
        }

        public override async Task OnInit(bool reload) {
            Timing.Current.Stop("GamePageToEnd");

            await base.OnInit(reload);
        }

        public override void OnPackageReceived(bssPackageEventArgs e) {
            // The base handler runs first; login replies hide the spinner, pings log their value
            // and other commands are logged by name.
            base.OnPackageReceived(e);
            switch (e.Command) {
                case "UserLoginResponse":
                    UIHideSpinner();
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
}
