/*
 * View model for the location-denied page with two commands: one opens the app's system settings
 * and then closes the parent page, the other only closes it, both through the parent's
 * Close_Clicked with null arguments.
 */
using Ixlevel.Forms.Bases;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    public class LocationDeniedVM : BaseViewModelIxlevel
    {
        public ICommand CmdGoSettings { set; get; }
        public ICommand CmdIgnore { set; get; }
        public LocationDeniedVM(LocationDenied parent)
        {
            CmdGoSettings = new Command(() =>
            {
                // The busy flag ignores repeated taps while the settings command is running.
                if (IsCommandBusy == false)
                {
                    IsCommandBusy = true;
                    AppInfo.ShowSettingsUI();
                    parent.Close_Clicked(null, null);
                    IsCommandBusy = false;
                }
            });
            CmdIgnore = new Command(() =>
            {
                // Unlike CmdGoSettings, this command has no busy guard.
                parent.Close_Clicked(null, null);
            });
        }
    }
}
