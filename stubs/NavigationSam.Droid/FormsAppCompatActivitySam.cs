// Stand-in for NavigationSam's Android part: its activity base and the linker keep-alive call.
using Xamarin.Forms.Platform.Android;

namespace NavigationSam.Droid
{
	public class FormsAppCompatActivitySam : FormsAppCompatActivity
	{
	}

	public static class Preserver
	{
		public static void Preserve()
		{
		}
	}
}
