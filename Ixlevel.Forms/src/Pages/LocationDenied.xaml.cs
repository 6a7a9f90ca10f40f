/*
 * Builds the page from its markup, hides the navigation bar, and binds a view model that receives
 * the page itself.
 */
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    public partial class LocationDenied : JalbeZo.Bases.BaseContentPage
    {
        public LocationDenied()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new LocationDeniedVM(this);
        }
    }
}
