using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace JalbeZo.Bases
{
    /// <summary>
    /// The spinner popup of BaseViewModel: a running activity indicator over its text. Taps on
    /// the background and the back button do not close it.
    /// </summary>
    class PopupSpinner : PopupPage
    {
        readonly Label label = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };

        public PopupSpinner()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);
            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { new ActivityIndicator { IsRunning = true, Color = Color.White }, label }
            };
        }

        public string Text { get { return label.Text; } set { label.Text = value; } }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
