/*
 * Keeps app-wide settings behind one lazily created SettingsHelper reached through
 * Settings.Current. Language, region and screen values are computed once in the constructor and
 * held in memory, while user choices are read from and written to Xamarin.Essentials Preferences
 * on every access, so they persist across restarts; the password goes to SecureStorage. Several
 * defaults depend on other helpers: the new-game difficulty and type read Session.Current, and the
 * password setter asks Onboarding.Current whether old settings were converted.
 */
using System;
using System.Globalization;
using JalbeZo.Helpers;
using IxlevelShared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ixlevel.Forms.Helpers
{
    public class Settings
    {
        public Settings()
        {
        }
        /// <summary>
        /// Same lazy pattern as Session: racing threads may each build one, but a single instance
        /// is published to all callers.
        /// </summary>
        static readonly Lazy<SettingsHelper> SettingsHelperImplementation = new Lazy<SettingsHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static SettingsHelper Current
        {
            get
            {
                var ret = SettingsHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        static SettingsHelper CreateImplementation()
        {
            return new SettingsHelper();
        }
    }

    public class SettingsHelper
    {
        public int AppLanguageId;
        public int PopupNotificationTimeout = 5;
        public int PopupSpinnerTimeout = 30 * 6; // game timer - how long is a timespinner item showing
        public double DeviceWidth { get; set; }
        public double DeviceHeight { get; set; }
        public double DeviceDensity { get; set; }
        public double DeviceWidthPixel { get; set; }
        public double DeviceHeightPixel { get; set; }
        public DisplayOrientation DeviceOrientation { get; set; }
        public DisplayRotation DeviceRotation { get; set; }
        public int ProtocolVersion = 4; // Set protocol for communication with API!

        public int BlockedProfilesMax = 5; // how many profiles can a user block?

        /// <summary>
        /// Cache for DeviceUdid; empty means not yet read.
        /// </summary>
        string _deviceUdid = "";

        /// <summary>
        /// Settings.Current publishes a single instance, so language, region and screen values
        /// reflect the first access and are not refreshed on rotation or a later language change.
        /// </summary>
        public SettingsHelper()
        {
            // APP SETTINGS ... 
            CultureInfo currentLanguageOnDevice = System.Globalization.CultureInfo.CurrentUICulture;
            LanguageCode = currentLanguageOnDevice.TwoLetterISOLanguageName;
            // Swedish and Norwegian Bokmål share id 1 with Danish; Russian gets 3 and any other
            // language falls back to 2.
            if (currentLanguageOnDevice.TwoLetterISOLanguageName.Equals("da") || currentLanguageOnDevice.TwoLetterISOLanguageName.Equals("sv") || currentLanguageOnDevice.TwoLetterISOLanguageName.Equals("nb"))
            {
                AppLanguageId = 1; // danish
            }
            else if (currentLanguageOnDevice.TwoLetterISOLanguageName.Equals("ru"))
            {
                AppLanguageId = 3; // russian
            }
            else
            {
                AppLanguageId = 2; // englis
            }

            RegionInfo currentLanguageRegion = System.Globalization.RegionInfo.CurrentRegion;
            CountryCode = currentLanguageRegion.TwoLetterISORegionName;

            // Device Screen Info
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            DeviceOrientation = mainDisplayInfo.Orientation;
            DeviceRotation = mainDisplayInfo.Rotation;
            DeviceWidthPixel = mainDisplayInfo.Width;
            DeviceHeightPixel = mainDisplayInfo.Height;
            DeviceDensity = mainDisplayInfo.Density;
            // Width and height in device-independent units, pixels divided by density: 1080 pixels
            // at density 3 give 360.
            DeviceWidth = DeviceWidthPixel / DeviceDensity;
            DeviceHeight = DeviceHeightPixel / DeviceDensity;
        }

         #region app settings (* = user can toggle show/hide these settings on all screens themselves ..) - REMEMBER TO UPDATE BASICGAME IF CHANGING THESE!
        public bool UseSound
        {
            get
            {
                return Preferences.Get("UseSound", true);
            }
            set
            {
                Preferences.Set("UseSound", value);
                // if we want sound, and the sound has not been preloaded (after permission) then lets try to preload it now...
                if (value && !Sound.Current.IsPreloaded)
                {
                    Log.Current.WriteLine("Calling Sound.Current.InitAsync() as sound has not been preloaded!");
                    // InitAsync is started without being awaited, so the setter returns before
                    // preloading finishes.
                    Sound.Current.InitAsync();
                }
            }
        }
                
        public bool IsDeviceNoAds
        {
            get
            {
                // Preferences means its saved locally (RememberMe) ... 
                return Preferences.Get("IsDeviceNoAds", false);
            }
            set
            {
                Preferences.Set("IsDeviceNoAds", value);
            }
        }

        public string LanguageCode { get; set; }
        public string CountryCode { get; set; }
        public string GameVersion
        {
            get
            {
                return AppInfo.VersionString;
            }
        }
        public string GameBuild
        {
            get
            {
                return AppInfo.BuildString;
            }
        }
        public string GameVersionAndBuild
        {
            get
            {
                return GameVersion + " (#" + GameBuild + ")";
            }
        }
        #endregion

        #region user settings and preferences ("RememberMe" features)
        
        public string PushToken //can be toggled by user on all screens themselves ..
        {
            get
            {
                return Preferences.Get("PushToken", "");
            }
            set
            {
                Preferences.Set("PushToken", value);
            }
        }

        /// <summary>
        /// On first use a saved id is read, or a new GUID becomes the id when none is saved; either
        /// way it is written back and cached in _deviceUdid. A fresh GUID is generated each time
        /// the cache is empty but is discarded when a saved value exists.
        /// </summary>
        public string DeviceUdid
        {
            get
            {
                if (_deviceUdid.Equals(""))
                {
                    _deviceUdid = Preferences.Get("DeviceUdid", Guid.NewGuid().ToString());
                    Preferences.Set("DeviceUdid", _deviceUdid);
                }
                return _deviceUdid;
            }
        }

        public string Username
        {
            get
            {
                return Preferences.Get("Username", "");
            }
            set
            {
                Preferences.Set("Username", value);
            }
        }
        /// <summary>
        /// Both accessors block the calling thread on SecureStorage through Result and Wait.
        /// </summary>
        public string Password
        {
            get
            {
                // A password an earlier version kept in plain Preferences is read from there
                // until it is stored anew.
                return SecureStorage.GetAsync("Password").Result ?? Preferences.Get("Password", "");
            }
            set
            {
                // Kept in SecureStorage. A plain copy from an earlier version is removed once the
                // old-settings conversion (OnboardingHelper, "LoginConverted") has read it.
                SecureStorage.SetAsync("Password", value ?? "").Wait();
                if (Onboarding.Current.ShouldShowOnce("LoginConverted", true))
                    Preferences.Remove("Password");
            }
        }

        /// <summary>
        /// Returns 0 when no id is stored or when reading it throws.
        /// </summary>
        public long FacebookId
        {
            get
            {
                long facebookId = Convert.ToInt64(0);
                try
                {
                    facebookId = Preferences.Get("FacebookId", Int64.Parse("0"));
                } catch(Exception) {
                    
                }
                return facebookId;
            }
            set
            {
                Preferences.Set("FacebookId", value);
            }
        }

        public string AppLanguageCodeForced
        {
            get
            {
                return Preferences.Get("AppLanguageCodeForced", "");
            }
            set
            {
                Preferences.Set("AppLanguageCodeForced", value);
            }
        }

        public bool Autologin
        {
            get
            {
                return Preferences.Get("Autologin", false);
            }
            set
            {
                Preferences.Set("Autologin", value);
            }
        }

        public string AutologinProvider
        {
            get
            {
                return Preferences.Get("AutologinProvider", "");
            }
            set
            {
                Preferences.Set("AutologinProvider", value.ToString());
            }
        }
        
        /// <summary>
        /// Defaults to the device-derived AppLanguageId until a choice is saved.
        /// </summary>
        public int GameNewLanguageId
        {
            get
            {
                return Preferences.Get("GameNewLanguageId", Settings.Current.AppLanguageId);
            }
            set
            {
                Preferences.Set("GameNewLanguageId", value);
            }
        }
        
        /// <summary>
        /// The default argument is evaluated before Preferences.Get, so
        /// Session.Current.Difficulties is read even when a value has been saved.
        /// </summary>
        public int GameNewDifficultyId
        {
            get
            {
                // The default needs a loaded session: the language's first difficulty, 0 when it
                // has none.
                return Preferences.Get("GameNewDifficultyId", Session.Current.Difficulties.Find(d => d.LanguageId == GameNewLanguageId)?.DifficultyId ?? 0);
            }
            set
            {
                Preferences.Set("GameNewDifficultyId", value);
            }
        }

        /// <summary>
        /// As with the difficulty, Session.Current.GameTypes is read on every call, saved value or
        /// not.
        /// </summary>
        public int GameNewGameTypeId
        {
            get
            {
                // The default is the session's first game type, 0 when it has none.
                return Preferences.Get("GameNewGameTypeId", Session.Current.GameTypes.Count > 0 ? Session.Current.GameTypes[0].GameTypeId : 0);
            }
            set
            {
                Preferences.Set("GameNewGameTypeId", value);
            }
        }

        public string GameNewCategoryIds
        {
            get
            {
                return Preferences.Get("GameNewCategoryIds", "0");
            }
            set
            {
                Preferences.Set("GameNewCategoryIds", value);
            }
        }
        #endregion
    }
    /// <summary>
    /// Starts with its creation time and a game count of 1.
    /// </summary>
    public class LastOpponentItem
    {
        public DateTime Added { get; set; } = DateTime.Now;
        public IxlevelShared.bssFriend Friend { get; set; }
        public int Games { get; set; } = 1;
    }
}
