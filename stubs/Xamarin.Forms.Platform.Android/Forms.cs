// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: hands Xamarin.Forms the device's main thread, timers, sizes and system resources; no native renderers.
using System;
using System.Threading;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// The alerts pages show (Page.DisplayAlert), oldest first, until one of their buttons answers (the device's screen shows them).
		/// </summary>
		public static readonly System.Collections.Generic.List<AlertArguments> Alerts = new System.Collections.Generic.List<AlertArguments>();

		static Forms()
		{
			MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, "Xamarin.SendAlert", (page, alert) => Alerts.Add(alert));
		}

		/// <summary>
		/// Called on the main thread: its SynchronizationContext becomes the one Xamarin.Forms posts to.
		/// </summary>
		public static void Init(Context activity, Bundle bundle)
		{
			Device.PlatformServices = new AndroidPlatformServices(SynchronizationContext.Current, activity as Android.App.Activity);
			Device.Info = new AndroidDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
			IsInitialized = true;
		}
	}
}
