// Stand-in for NavigationSam: NavigationPageSam, the navigation page the app uses as its main page.
using Xamarin.Forms;

namespace NavigationSam
{
	public class NavigationPageSam : NavigationPage
	{
		public NavigationPageSam()
		{
		}

		public NavigationPageSam(Page root) : base(root)
		{
		}
	}
}
