/*
 * Hides the Android soft keyboard for the Xamarin.Forms keyboard helper. It asks the input method
 * manager to close input on the window of the current activity's focused view, then clears focus.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Ixlevel.Forms.Dependency;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(Ixlevel.Forms.Droid.Dependency.DroidKeyboardHelper))]
namespace Ixlevel.Forms.Droid.Dependency
{
    public class DroidKeyboardHelper : IKeyboardHelper 
    {
        public void HideKeyboard()
        {
            // With no tracked activity this falls back to the application context, which is not an
            // Activity, so the check below skips hiding.
            var context = CrossCurrentActivity.Current.Activity ?? Android.App.Application.Context;
            InputMethodManager inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;

            // The keyboard belongs to the activity on top; without one nothing is hidden.
            if (inputMethodManager != null && context is Activity)
            {
                var activity = context as Activity;
                // If no view has focus the token is null, and the hide call is still made with it.
                IBinder windowToken = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
                // Clearing focus at the root view drops focus from whichever input view held it.
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
