/*
 * Describes a device and the app on it. The constructor reads the values from the running device
 * through Xamarin.Essentials, and PopulateValuesFromString can then parse them from a text line.
 * Parsing only overwrites the fields its matched branch sets, so Model, Manufacturer, Ideom and
 * AppName always keep the current device's values. The read-only properties build display text and
 * HTML fragments from Platform and the version fields.
 */
using System;

namespace IxlevelShared
{
    [Serializable]
    public class bssDeviceInfo
    {
        public string Model { get; set; } = "";

        public string Manufacturer { get; set; } = "";

        public string Name { get; set; } = "";

        /// <summary>
        /// Returns a 16-pixel image tag for Android or iOS, and a non-breaking space for any other
        /// platform.
        /// </summary>
        public string PlatformLogo {
            get {
                if (Platform == bssDevicePlatform.Android) {
                    return "<img src='/graphics/platform-android.png' style='width:16px;height:16px'>";
                }
                else if (Platform == bssDevicePlatform.iOS) {
                    return "<img src='/graphics/platform-ios.png' style='width:16px;height:16px'>";
                }
                return "&nbsp;";
            }
        }

        public string PlatformColor {
            get {
                if (Platform == bssDevicePlatform.Android) {
                    return "<font color='darkgreen'>" + Platform.ToString() + "</font>";
                }
                else if (Platform == bssDevicePlatform.iOS) {
                    return "<font color='black'>" + Platform.ToString() + "</font>";
                }
                return "&nbsp;";
            }
        }

        /// <summary>
        /// For Unknown this returns a single empty cell; otherwise it returns a two-cell table
        /// holding PlatformLogo and PlatformColor.
        /// </summary>
        public string PlatformWithLogo {
            get {
                if (Platform != bssDevicePlatform.Unknown) {
                    return "<table cellpadding=0 border='0'><tr><td>" + PlatformLogo + "</td><td>" + PlatformColor + "</td></tr></table>";
                } else {
                    return "<table cellpadding=0 border='0'><tr><td colspan='2'>&nbsp;</td></tr></table>";
                }
            }
        }

        /// <summary>
        /// For example, iOS with AppVersionString 1.5 and AppBuild 42 gives iOS;1.5 (42); with no
        /// app version it gives just iOS;.
        /// </summary>
        public string SortString { get => Platform.ToString() + ';' + AppVersionStringWithBuild;  }

        public bssDevicePlatform Platform { get; set; } = bssDevicePlatform.Unknown;

        public string VersionString { get; set; } = "";

        public bssDeviceIdeom Ideom { get; set; } = bssDeviceIdeom.Unknown;

        public string DeviceString { get => Name + " | " + Platform.ToString() + " " + VersionString; }

        public string AppVersionString { get; set; } = "";

        public string AppBuild { get; set; } = "";

        public string AppName { get; set; } = "";

        /// <summary>
        /// This is empty whenever AppVersionString is empty, even if AppBuild is set; an empty
        /// build with version 1.5 gives 1.5 ().
        /// </summary>
        public string AppVersionStringWithBuild {
            get {
                if (!AppVersionString.Equals(""))
                {
                    return AppVersionString + " (" + AppBuild + ")";
                }
                return "";
            }
        }

        /// <summary>
        /// Holds the raw text last passed to PopulateValuesFromString; it is stored before parsing
        /// starts, so it survives a failed parse.
        /// </summary>
        public string ParseString { get; set; } = "";

        /// <summary>
        /// Takes the first of three text shapes that matches. In the two pipe shapes, Name is
        /// always set, but the other fields change only if the whole text contains iOS. Any
        /// exception, such as an index past the split parts, is swallowed, and fields assigned
        /// before the failure stay as they are.
        /// </summary>
        public void PopulateValuesFromString(string device) {
            this.ParseString = device;
            try
            {
                // For example, Ann | iOS 14.2 (1.5 (#42)) gives VersionString 14.2,
                // AppVersionString 1.5 once the opening parenthesis is removed, and AppBuild 42
                // once (# and )) are stripped.
                if (device.Contains("|") && device.EndsWith("))"))
                {
                    this.Name = device.Split('|')[0].Trim();
                    if (device.Contains("iOS")) {
                        this.Platform = bssDevicePlatform.iOS;
                        this.VersionString = device.Split('|')[1].Trim().Split(' ')[1];
                        this.AppVersionString = device.Split('|')[1].Trim().Split(' ')[2].Replace("(", "");
                        this.AppBuild = device.Split('|')[1].Trim().Split(' ')[3].Replace("(#", "").Replace("))", "");
                    }
                }
                else if (device.Contains("|") && device.Split('|').Length == 3)
                {
                    // This branch is reached only when the text lacks the )) ending and has
                    // exactly two pipes; Ann | iOS 14.2 | 1.5 (#42) gives 14.2, 1.5 and 42.
                    this.Name = device.Split('|')[0].Trim();
                    if (device.Contains("iOS"))
                    {
                        this.Platform = bssDevicePlatform.iOS;
                        this.VersionString = device.Split('|')[1].Trim().Split(' ')[1];
                        this.AppVersionString = device.Split('|')[2].Trim().Split(' ')[0];
                        this.AppBuild = device.Split('|')[2].Trim().Split(' ')[1].Replace("(#", "").Replace(")", "");
                    }
                }
                else if (device.Contains("(") && device.EndsWith("))") && device.Contains("Android"))
                {
                    // This branch is reached only when the text has no pipe at all; Android 11
                    // (2.0 (build 57)) gives VersionString 11, AppVersionString 2.0, AppBuild 57
                    // and Name Android 11.
                    this.Platform = bssDevicePlatform.Android;
                    this.VersionString = device.Split(' ')[1].Trim();
                    this.AppVersionString = device.Split('(')[1].Trim().Split(' ')[0];
                    this.AppBuild = device.Split('(')[2].Trim().Replace("))", "").Replace("build ", "");
                    this.Name = Platform.ToString() + " " + VersionString;
                }
            }
            catch (Exception) { }

        }




        /// <summary>
        /// Every instance starts from the running device's values, even one that is about to be
        /// parsed from text.
        /// </summary>
        public bssDeviceInfo()
        {
            PopulateValues();
        }

        void PopulateValues()
        {
            // Only iOS and Android map to named platforms; every other platform becomes Unknown.
            Platform = Xamarin.Essentials.DeviceInfo.Platform.Equals(Xamarin.Essentials.DevicePlatform.iOS) ?
                        bssDevicePlatform.iOS : Xamarin.Essentials.DeviceInfo.Platform.Equals(Xamarin.Essentials.DevicePlatform.Android) ?
                        bssDevicePlatform.Android : bssDevicePlatform.Unknown;

            VersionString = Xamarin.Essentials.DeviceInfo.VersionString;

            // Only the phone idiom is kept; every other idiom becomes Unknown.
            Ideom = Xamarin.Essentials.DeviceInfo.Idiom.Equals(Xamarin.Essentials.DeviceIdiom.Phone) ?
                        bssDeviceIdeom.Phone : bssDeviceIdeom.Unknown;

            Model = Xamarin.Essentials.DeviceInfo.Model;

            Manufacturer = Xamarin.Essentials.DeviceInfo.Manufacturer;

            Name = Xamarin.Essentials.DeviceInfo.Name;

            AppName = Xamarin.Essentials.AppInfo.Name;

            AppVersionString = Xamarin.Essentials.AppInfo.VersionString;

            AppBuild = Xamarin.Essentials.AppInfo.BuildString;
        }
    }
}
