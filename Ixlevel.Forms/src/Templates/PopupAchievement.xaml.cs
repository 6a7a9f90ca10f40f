using System;
using Ixlevel.Forms.Converters;
using IxlevelShared;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Templates
{
    /// <summary>
    /// One achievement with its picture, title and description; isNew heads it as just earned.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAchievement : PopupPage
    {
        public PopupAchievement(bssAchievement achievement, bool isNew)
        {
            InitializeComponent();
            lblHeader.LocalizationId = isNew ? "AchievementNew" : "AccMedal";
            // The picture is the app image the profile page shows for it.
            Photo.Source = (string)new ProfileConverter().Convert(achievement, typeof(string), "Achievement", null);
            lblTitle.Text = achievement.Number > 0 ? achievement.Number + " " + achievement.Title : achievement.Title;
            lblDescription.Text = achievement.Description;
        }

        private async void ButtonOkay_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
