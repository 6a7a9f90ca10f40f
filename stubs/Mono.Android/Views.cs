// Stand-in for Mono.Android's Android.Views: the window, focus and the system services the app asks for.
using Android.OS;

namespace Android.Views
{
	public class Window : Java.Lang.Object
	{
		public View DecorView { get; } = new View();
	}

	public class View : Java.Lang.Object
	{
		public IBinder WindowToken => null;

		public void ClearFocus()
		{
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

	/// <summary>
	/// There is no soft keyboard on the device stand-in: hiding it is a no-op that reports it was not shown.
	/// </summary>
	public class InputMethodManager : Java.Lang.Object
	{
		internal static readonly InputMethodManager Instance = new InputMethodManager();

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
	}
}

namespace Android.Views.Accessibility
{
	public class AccessibilityManager : Java.Lang.Object
	{
		internal static readonly AccessibilityManager Instance = new AccessibilityManager();

		/// <summary>
		/// On while a screen reader runs; the device's text screen switches it (reader on|off).
		/// </summary>
		public bool IsTouchExplorationEnabled { get; set; }
	}
}
