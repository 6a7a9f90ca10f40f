using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalbeZo.Helpers
{
    /// <summary>
    /// Holds one lazily created UtilHelper shared by the whole app.
    /// </summary>
    public class Util
    {
        public Util() { }
        public static UtilHelper Current
        {
            get
            {
                var ret = UtilHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        private static UtilHelper CreateImplementation()
        {
            return new UtilHelper();
        }
        private static readonly Lazy<UtilHelper> UtilHelperImplementation = new Lazy<UtilHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }

    /// <summary>
    /// App version and device texts, e-mail check and the random state and nonce of the web
    /// sign-ins.
    /// </summary>
    public class UtilHelper
    {
        public string GetAppVersion()
        {
            return AppInfo.VersionString;
        }

        /// <summary>
        /// Example: "2.1.0 (45)".
        /// </summary>
        public string GetAppVersionAndBuild()
        {
            return AppInfo.VersionString + " (" + AppInfo.BuildString + ")";
        }

        /// <summary>
        /// Example: "Samsung SM-G991B (Android 13)".
        /// </summary>
        public string GetDeviceModelAndOS()
        {
            return DeviceInfo.Manufacturer + " " + DeviceInfo.Model + " (" + Device.RuntimePlatform + " " + DeviceInfo.VersionString + ")";
        }

        public bool IsValidEmail(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// A fresh random value each call; the sign-in checks that the reply carries it back.
        /// </summary>
        public string GenerateState()
        {
            return Guid.NewGuid().ToString("N");
        }

        public string GenerateNonce()
        {
            return Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        }
    }
}
