using Android.App;
using Android.OS;

namespace Ixlevel.Forms.Droid
{
	/// <summary>
	/// The app's entry: starts MainActivity and leaves no trace on the back stack.
	/// </summary>
	[Activity(Label = "Ixlevel", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, NoHistory = true)]
	public class LauncherActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			StartActivity(typeof(MainActivity));
			Finish();
		}
	}
}
