// Stand-in for Plugin.CurrentActivity: the activity on top of the device stand-in's stack.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
	public class CrossCurrentActivity
	{
		public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

		Activity initial;

		public Activity Activity => ActivityStack.Top ?? initial;

		public void Init(Activity activity, Bundle bundle)
		{
			initial = activity;
		}
	}
}
