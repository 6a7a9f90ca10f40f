using System;
using Ixlevel.Forms.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupNotification : PopupPage
    {
        /// <summary>
        /// Receives 1 when the notification is tapped and 0 when it closes by itself after
        /// Settings.PopupNotificationTimeout seconds; it is invoked once.
        /// </summary>
        public Action<int> OnAnswered;
        private bool answered;

        /// <summary>
        /// The message is shown as it is; the photo is a stored photo value, as on PopupGameConfirm.
        /// </summary>
        public PopupNotification(string photo, string message)
        {
            InitializeComponent();
            Photo.Source = UtilIxlevel.Current.GetPhotoUrl(photo, "Profile");
            LabelMessage.Text = message;

            Device.StartTimer(TimeSpan.FromSeconds(Settings.Current.PopupNotificationTimeout), () =>
            {
                Answer(0);
                return false;
            });
        }

        private void Notification_Tapped(object sender, EventArgs e)
        {
            Answer(1);
        }

        private async void Answer(int answer)
        {
            if (answered)
            {
                return;
            }
            answered = true;
            OnAnswered?.Invoke(answer);
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
