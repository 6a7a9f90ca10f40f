/*
 * Builds a page with no navigation bar and binds its XAML to a view model that is handed the page
 * itself.
 */
using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationDenied : BaseContentPage
	{
		public NotificationDenied ()
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new NotificationDeniedVM(this);

        }


	}
}
