// Stand-in for Xamarin.Essentials DeviceInfo, AppInfo and DeviceDisplay: a virtual Android phone, 1080x1920 at density 2.625.
using System;

namespace Xamarin.Essentials
{
    public enum DevicePlatform { Unknown, Android, iOS }

    public enum DeviceIdiom { Unknown, Phone }

    public enum DeviceType { Unknown, Virtual }

    public enum DisplayOrientation { Unknown, Portrait }

    public enum DisplayRotation { Unknown, Rotation0 }

    /// <summary>
    /// Every value here is fixed, where Xamarin.Essentials reads them from the running device and
    /// app.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static DeviceType DeviceType => DeviceType.Virtual;

        public static string Model => "Virtual Phone";

        public static string Manufacturer => "Stand-in";

        public static string Name => "ixlevel-device";

        public static string VersionString => "11";

        public static Version Version => new Version(11, 0);
    }

    public static class AppInfo
    {
        public static string Name => "Ixlevel";

        public static string VersionString => "1.0";

        public static string BuildString => "1";

        // The OS settings screen does not exist on the device stand-in.
        public static void ShowSettingsUI()
        {
        }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
            Rotation = rotation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }

        public DisplayRotation Rotation { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Always the same portrait display; Xamarin.Essentials reports the real screen and its
        /// rotation.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    }
}
