/*
 * View model for a notification-denied page with two commands that both close the given parent
 * page, one first opening the app's system settings, plus a flag from stored preferences.
 */
using System.ComponentModel;
using System.Windows.Input;
using Ixlevel.Forms.Bases;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages {
    public class NotificationDeniedVM : BaseViewModelIxlevel, INotifyPropertyChanged {
        public ICommand CmdGoSettings { get; set; }
        public ICommand CmdIgnore { get; set; }
        /// <summary>
        /// Read from preferences on every get, false if the key was never stored.
        /// </summary>
        public bool IsChangeInSettingsVisible => Preferences.Get("NotificationPermissionAsked", false);
        public NotificationDeniedVM (NotificationDenied parent) : base () {
            CmdGoSettings = new Command (() => {
                // The busy flag makes repeated taps do nothing while a run is in progress.
                if (!IsCommandBusy) {
                    IsCommandBusy = true;
                    AppInfo.ShowSettingsUI ();
                    // Passes null sender and arguments, as no real event raised the close.
                    parent.Close_Clicked (null, null);
                    IsCommandBusy = false;
                }
            });
            CmdIgnore = new Command (() => { parent.Close_Clicked (null, null); });
        }

    }
}
