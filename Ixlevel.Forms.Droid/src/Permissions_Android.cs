/*
 * Android implementation of IPermissions. Push permission is always reported as granted, and both
 * ask methods return true without prompting. Camera status comes from Xamarin.Essentials, and the
 * settings getters read stored preferences, each with its own default.
 */
using System;
using System.Threading.Tasks;
using PermissionStatus = Xamarin.Essentials.PermissionStatus;

[assembly: Xamarin.Forms.Dependency(typeof(Ixlevel.Forms.Droid.Permissions_Android))]
namespace Ixlevel.Forms.Droid
{
    public class Permissions_Android : IPermissions
    {
        /// <summary>
        /// There is no await inside, so the task completes at once with Granted.
        /// </summary>
        public async Task<PermissionStatus> GetPermissionPush()
        {
            return PermissionStatus.Granted;
        }

        public bool AskPermissionPush()
        {
            return true;
        }

        public async Task<PermissionStatus> GetPermissionCamera()
        {
            // This only checks the current camera status and never requests the permission.
            return await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
        }

        public bool AskPermissionCamera()
        {
            return true;
        }

        /// <summary>
        /// A getter returns its default when the key was never stored, for example 0 for
        /// FacebookId, an empty string for Username and true for UseSound.
        /// </summary>
        public long GetSettingsFacebookId() { return Xamarin.Essentials.Preferences.Get("FacebookId", (long)0); }
        public string GetSettingsUsername() { return Xamarin.Essentials.Preferences.Get("Username", ""); }
        public string GetSettingsPassword() { return Xamarin.Essentials.Preferences.Get("Password", ""); }
        public bool GetSettingsIsNoads() { return Xamarin.Essentials.Preferences.Get("IsDeviceNoAds", false); }
        public bool GetSettingsUseSound() { return Xamarin.Essentials.Preferences.Get("UseSound", true); }
    }
}
