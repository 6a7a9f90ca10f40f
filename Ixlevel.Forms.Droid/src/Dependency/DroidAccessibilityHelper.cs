using Android.Views.Accessibility;
using Ixlevel.Forms.Dependency;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(Ixlevel.Forms.Droid.Dependency.DroidAccessibilityHelper))]
namespace Ixlevel.Forms.Droid.Dependency
{
    public class DroidAccessibilityHelper : IAccessibilityHelper
    {
        /// <summary>
        /// A screen reader (TalkBack) is on when touch exploration is enabled on MainActivity's AccessibilityManager.
        /// </summary>
        public bool IsVoiceOver()
        {
            AccessibilityManager accessibilityManager = (CrossCurrentActivity.Current.Activity as MainActivity)?.accessibilityManager;
            return accessibilityManager != null && accessibilityManager.IsTouchExplorationEnabled;
        }
    }
}
