/*
 * Builds a compiled-XAML page with no navigation bar, bound to a view model that holds a reference
 * to the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using JalbeZo.Bases;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationRequest : BaseContentPage
    {
        public NotificationRequest()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Passing this page lets the view model refer back to it.
            BindingContext = new NotificationRequestVM(this);
        }
    }
}
