/*
 * Builds a page from its compiled XAML, hides the navigation bar, and binds it to an AppUpdatedVM
 * that receives the page itself.
 */
using JalbeZo.Bases;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalbeZo.Converters;
using Ixlevel.Forms.Converters;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppUpdatedPage : BaseContentPage
	{
		#region ===========================[ CONSTRUCTOR ]=========================
		public AppUpdatedPage()
		{
			InitializeComponent();
			// Only takes effect when the page is hosted inside a NavigationPage.
			NavigationPage.SetHasNavigationBar(this, false);
			
			// Set after InitializeComponent, so the controls it binds to already exist.
			BindingContext = new AppUpdatedVM(this);
		}
		#endregion
	}
}
