/*
 * Sets up a page that hides its navigation bar and binds a view model built with this page.
 */
using JalbeZo.Bases;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    public partial class LocationRequest : BaseContentPage
    {
        public LocationRequest()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // The view model receives this page instance at construction.
            BindingContext = new LocationRequestVM(this);
        }
    }
}
