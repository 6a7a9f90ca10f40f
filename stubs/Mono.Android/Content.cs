// Stand-in for Mono.Android's Android.Content: Context (system services, starting activities) and Intent with extras and data.
using System;
using Android.OS;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string AccessibilityService = "accessibility";
		public const string InputMethodService = "input_method";

		public Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case AccessibilityService: return Android.Views.Accessibility.AccessibilityManager.Instance;
				case InputMethodService: return Android.Views.InputMethods.InputMethodManager.Instance;
				default: return null;
			}
		}

		public void StartActivity(Intent intent) => Android.App.ActivityStack.Start(intent);

		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

		public Intent(Context packageContext, Type type)
		{
			Component = type;
		}

		/// <summary>
		/// The activity class this intent starts.
		/// </summary>
		public Type Component { get; }

		/// <summary>
		/// Null until an extra is put, as on Android.
		/// </summary>
		public Bundle Extras { get; private set; }

		/// <summary>
		/// The URL a view intent opens (Android's Uri).
		/// </summary>
		public Uri Data { get; set; }

		public Intent PutExtra(string name, string value)
		{
			(Extras = Extras ?? new Bundle()).PutString(name, value);
			return this;
		}
	}
}

namespace Android.Content.PM
{
	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

	[Flags]
	public enum ConfigChanges { Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048 }

	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

	public enum Permission { Denied = -1, Granted = 0 }
}
