using System;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Templates
{
    /// <summary>
    /// Shows one photo large; the close button, back or a tap around it closes it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPhoto : PopupPage
    {
        /// <summary>
        /// The type is the photo size asked of the image server, e.g. "ProfileFull" or "ChatFull".
        /// </summary>
        public PopupPhoto(string photo, string type)
        {
            InitializeComponent();
            Photo.Source = UtilIxlevel.Current.GetPhotoUrl(photo, type);
            Photo.WidthRequest = Settings.Current.DeviceWidth * 0.9;
            Photo.HeightRequest = Settings.Current.DeviceWidth * 0.9;
            AutomationProperties.SetName(ButtonClose, "CloseWindowsAcc".Translate());
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
