// Stand-in for Xamarin.Essentials' Android-only WebAuthenticatorCallbackActivity: the activity a sign-in redirect opens; it completes the pending sign-in with the redirect and closes itself.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
	public class WebAuthenticatorCallbackActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			WebAuthenticator.Complete(Intent.Data);
			Finish();
		}
	}
}
