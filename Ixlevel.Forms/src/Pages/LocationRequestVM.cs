/*
 * Gives the LocationRequest page two commands, CmdTurnOn and CmdIgnore, and both only call that
 * page's Close_Clicked handler.
 */
using System.Windows.Input;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Pages;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages {
    public class LocationRequestVM : BaseViewModelIxlevel {

        #region Commands

        public ICommand CmdTurnOn { get; set; }

        public ICommand CmdIgnore { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Both command lambdas capture parent, so this view model holds a reference to the page
        /// for as long as the commands exist.
        /// </summary>
        public LocationRequestVM(LocationRequest parent) {
            CmdTurnOn = new Command(async () => {
                // Null sender and null event args are passed, so Close_Clicked must not rely on
                // either.
                parent.Close_Clicked(null, null);
            });
            CmdIgnore = new Command(() => {
                parent.Close_Clicked(null, null);
            });
        }
        #endregion
    }
}
