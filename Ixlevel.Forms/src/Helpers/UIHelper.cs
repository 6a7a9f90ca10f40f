using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ixlevel.Forms.Helpers
{
    /// <summary>
    /// Lazily created process-wide UIHelper, built on first access to Current.
    /// </summary>
    public class UI
    {
        public UI()
        {
        }

        static readonly Lazy<UIHelper> UIHelperImplementation = new Lazy<UIHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static UIHelper Current
        {
            get
            {
                var ret = UIHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        static UIHelper CreateImplementation()
        {
            return new UIHelper();
        }
    }

    /// <summary>
    /// Device class from the screen size read by Settings: small phones are narrower than 360
    /// units, large devices are tablets.
    /// </summary>
    public class UIHelper
    {
        public double SmallDeviceWidth = 360;

        public bool IsIpad
        {
            get { return Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet; }
        }

        public bool IsLargeDevice
        {
            get { return Device.Idiom == TargetIdiom.Tablet; }
        }

        public bool IsSmallDevice
        {
            get { return !IsLargeDevice && Settings.Current.DeviceWidth < SmallDeviceWidth; }
        }

        public bool IsSimulator
        {
            get { return DeviceInfo.DeviceType == DeviceType.Virtual; }
        }

        public string GetDeviceSize()
        {
            return Math.Round(Settings.Current.DeviceWidth) + " x " + Math.Round(Settings.Current.DeviceHeight);
        }

        public string GetDevicePixels()
        {
            return Settings.Current.DeviceWidthPixel + " x " + Settings.Current.DeviceHeightPixel + " (" + Settings.Current.DeviceDensity + "x)";
        }

        public string GetDeviceInfo()
        {
            return (IsIpad ? "iPad" : IsLargeDevice ? "Large" : IsSmallDevice ? "Small" : "Standard") + " " + GetDeviceSize();
        }

        public string GetDeviceDebug()
        {
            return DeviceInfo.Manufacturer + " " + DeviceInfo.Model + " (" + DeviceInfo.Platform + " " + DeviceInfo.VersionString + ")" + Environment.NewLine
                + "Size: " + GetDeviceSize() + Environment.NewLine
                + "Pixels: " + GetDevicePixels() + Environment.NewLine
                + "Class: " + GetDeviceInfo() + (IsSimulator ? ", simulator" : "");
        }

        /// <summary>
        /// Drops count small squares from the top of the grid, spread over width, falling for
        /// duration milliseconds; each is removed when it lands.
        /// </summary>
        public void SpawnParticles(Grid grid, int count, int width, int duration)
        {
            var rnd = new Random();
            for (int i = 0; i < count; i++)
            {
                var particle = new BoxView
                {
                    WidthRequest = 4,
                    HeightRequest = 4,
                    Color = Color.FromHsla(rnd.NextDouble(), 1, 0.6),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    TranslationX = rnd.Next(width) - width / 2,
                    InputTransparent = true
                };
                grid.Children.Add(particle);
                var fall = (uint)(duration / 2 + rnd.Next(duration / 2));
                particle.TranslateTo(particle.TranslationX, Settings.Current.DeviceHeight * 0.5, fall, Easing.CubicIn).ContinueWith(t =>
                {
                    Device.BeginInvokeOnMainThread(() => grid.Children.Remove(particle));
                });
            }
        }
    }
}
