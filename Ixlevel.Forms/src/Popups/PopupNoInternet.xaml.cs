using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Popups
{
    /// <summary>
    /// Blocks the screen until whoever pushed it removes it: back and taps around it do nothing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupNoInternet : PopupPage
    {
        public PopupNoInternet()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}
