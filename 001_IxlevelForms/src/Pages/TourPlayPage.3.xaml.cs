using JalbeZo.Services.Interfaces;
using Ixlevel.Forms.Services.Interfaces;
using JalbeZo.Bases;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TourPlayPage : BaseContentPage
	{
		public TourPlayPage()
		{
			// Builds the compiled XAML scoreboard; its bindings expect a context exposing
			// Scoreboard.
			InitializeComponent();
		}
	}
}
