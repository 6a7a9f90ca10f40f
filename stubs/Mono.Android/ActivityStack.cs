// Stand-in for Android's activity manager: starts activities on the main thread (OnCreate, OnResume), hands an intent for a SingleTop activity on top to OnNewIntent, and finishes them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
	public static class ActivityStack
	{
		static readonly List<Activity> running = new List<Activity>();

		/// <summary>
		/// The running activities, the one on top last.
		/// </summary>
		public static IReadOnlyList<Activity> Running => running.ToArray();

		public static Activity Top => running.Count == 0 ? null : running[running.Count - 1];

		/// <summary>
		/// Like Android, the start happens after the caller returns: it is posted to the main thread when there is one.
		/// </summary>
		internal static void Start(Intent intent)
		{
			var context = SynchronizationContext.Current;
			if (context == null)
				Launch(intent);
			else
				context.Post(_ => Launch(intent), null);
		}

		static void Launch(Intent intent)
		{
			var top = Top;
			var attribute = intent.Component.GetCustomAttribute<ActivityAttribute>();
			if (top != null && top.GetType() == intent.Component && attribute?.LaunchMode == LaunchMode.SingleTop)
			{
				top.OnNewIntent(intent);
				return;
			}
			if (top != null && top.IsResumed)
			{
				top.IsResumed = false;
				top.OnPause();
			}
			if (top != null && top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
			{
				top.IsFinishing = true;
				running.Remove(top);
			}
			var activity = (Activity)Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			running.Add(activity);
			activity.OnCreate(new Bundle());
			if (!activity.IsFinishing)
				Resume(activity);
		}

		internal static void Finish(Activity activity)
		{
			if (activity.IsFinishing)
				return;
			activity.IsFinishing = true;
			if (activity.IsResumed)
			{
				activity.IsResumed = false;
				activity.OnPause();
			}
			bool wasTop = Top == activity;
			running.Remove(activity);
			if (wasTop && Top != null && !Top.IsResumed)
				Resume(Top);
		}

		static void Resume(Activity activity)
		{
			activity.IsResumed = true;
			activity.OnResume();
		}
	}
}
