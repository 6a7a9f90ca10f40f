/*
 * Backs a notification-permission prompt with two commands: turning on records that permission was
 * asked and requests push permission through a platform service, while ignoring records the
 * refusal; both then close the owning page.
 */
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    public class NotificationRequestVM : Bases.BaseViewModelIxlevel
    {
        public ICommand CmdTurnOn { get; set; }
        public ICommand CmdIgnore { get; set; }

        public NotificationRequestVM(NotificationRequest parent)
        {
            CmdTurnOn = new Command(async() =>
            {
                Preferences.Set("NotificationPermissionAsked", true);
                DependencyService.Get<IPermissions>().AskPermissionPush();
                parent.Close_Clicked(null, null);
            });

            CmdIgnore = new Command(() =>
            {
                // This uses a different key from the turn-on flag, so each outcome is recorded
                // separately.
                Preferences.Set("NotificationDeniedByUser", true);
                parent.Close_Clicked(null, null);
            });
        }
    }
}
