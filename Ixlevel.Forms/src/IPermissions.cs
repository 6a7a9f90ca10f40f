/*
 * Declares platform queries for push and camera permission status, calls that request those
 * permissions, and getters for stored settings such as login details, sound and ad-free flags.
 */
using Xamarin.Essentials;

namespace Ixlevel.Forms
{
    public interface IPermissions {

        System.Threading.Tasks.Task<PermissionStatus> GetPermissionPush();

        System.Threading.Tasks.Task<PermissionStatus> GetPermissionCamera();

        bool AskPermissionPush();

        bool AskPermissionCamera();


        long GetSettingsFacebookId();

        string GetSettingsUsername();

        string GetSettingsPassword();

        bool GetSettingsUseSound();

        bool GetSettingsIsNoads();
    }
}
