/*
 * Receives browser redirects on the quizmoapp scheme and hands them to Xamarin.Essentials to
 * finish web authentication. NoHistory keeps the activity off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Xamarin.Essentials;

namespace Ixlevel.Forms.Droid
{
    [Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
            Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable},
            DataScheme = "quizmoapp")]
    public class WebAuthenticationCallbackActivity : WebAuthenticatorCallbackActivity
    {
    }
}
