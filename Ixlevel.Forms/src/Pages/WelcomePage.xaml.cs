using JalbeZo.Bases;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
	public partial class WelcomePage : BaseContentPage
	{		
		public WelcomePage()
		{
			InitializeComponent();

			// Hide Nav-Bar when this page is not root
			NavigationPage.SetHasNavigationBar(this, false);

			// Supplies the NewLines and CmdSkip bindings used by the XAML.
			BindingContext = new WelcomeVM(this);
		}
	}
}
