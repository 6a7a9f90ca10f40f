// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: runs the loaded Application's lifecycle (start, sleep, resume) from the activity's.
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : Activity
	{
		Application application;
		bool paused;

		public static int TabLayoutResource { get; set; }

		public static int ToolbarResource { get; set; }

		/// <summary>
		/// Builds no native views, unlike the real activity: it only makes the application current
		/// and starts it.
		/// </summary>
		protected void LoadApplication(Application application)
		{
			this.application = application;
			Application.SetCurrentApplication(application);
			application.SendStart();
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (paused)
			{
				paused = false;
				application?.SendResume();
			}
		}

		protected override void OnPause()
		{
			paused = true;
			application?.SendSleep();
			base.OnPause();
		}
	}
}
