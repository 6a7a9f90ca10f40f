/*
 * Hosts the Android side of the Xamarin.Forms app. OnCreate registers global exception logging,
 * initialises the popup, Firebase, image-cache, Essentials and Forms libraries, loads the shared
 * App, and then fetches the push token on a background task. Once a non-empty token is stored in
 * Settings, PushAppTokenToServer sends it with the device id over the shared Socket. OnNewIntent
 * reads push extras into Session so that shared code can redirect to a chat or a game.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Extensions;
using Android.OS;
using Android.Runtime;
using Android.Views.Accessibility;
using Ixlevel.Forms.Helpers;
using Plugin.CurrentActivity;
using IxlevelShared;
using Rg.Plugins.Popup;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Ixlevel.Forms.SocialLogins.AppleSignInServiceWeb))]
namespace Ixlevel.Forms.Droid
{
	[Activity(Label = "Ixlevel", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, 
		LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.UiMode | Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.SmallestScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class MainActivity : NavigationSam.Droid.FormsAppCompatActivitySam
	{
        public AccessibilityManager accessibilityManager;

		protected override void OnCreate(Bundle savedInstanceState)
		{
            // Both handlers are attached before any other start-up work, so failures during
            // initialisation are still logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            TabLayoutResource = Resource.Layout.Tabbar;
			ToolbarResource = Resource.Layout.Toolbar;
		
            base.OnCreate(savedInstanceState);

            try
            {
                CrossCurrentActivity.Current.Init(this, savedInstanceState);

                // If this fails, accessibilityManager stays null and start-up continues after logging.
                accessibilityManager = (AccessibilityManager)CrossCurrentActivity.Current.Activity.GetSystemService(Context.AccessibilityService);
            }
            catch (Exception ex)
            {
                JalbeZo.Helpers.Log.Current.WriteLine("Exception getting accessebility manager: " + ex.Message, true);
            }

            Rg.Plugins.Popup.Popup.Init(this);

            Firebase.FirebaseApp.InitializeApp(this);

            var config = new FFImageLoading.Config.Configuration
            {
                MaxMemoryCacheSize = 5 * 1024 * 1024,
                ClearMemoryCacheOnOutOfMemory = true,
                DiskCacheDuration = TimeSpan.FromDays(7),
                FadeAnimationForCachedImages = false,
                VerboseLogging = false,
                VerbosePerformanceLogging = false,
                VerboseMemoryCacheLogging = false,
                VerboseLoadingCancelledLogging = true
            };

            FFImageLoading.ImageService.Instance.Initialize(config);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);

            NavigationSam.Droid.Preserver.Preserve();

            // Essentials and Forms must both be initialised before LoadApplication builds the
            // shared App.
            Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

			LoadApplication(new App());

            Firebase.FirebaseApp.InitializeApp(this);

            // The token lookup runs without being awaited, so OnCreate returns while it is still
            // in progress, and PushAppTokenToServer is later called from a background thread.
            Task.Run(async () =>
			{
				try
				{
                    var instanceIdResult = await Firebase.Iid.FirebaseInstanceId.Instance.GetInstanceId();
 					// The token is read by invoking the Java getToken method through reflection on
 					// the returned result object.
 					Java.Lang.Reflect.Method methodInfo = instanceIdResult.Class.GetMethod("getToken");
 					string token = methodInfo.Invoke(instanceIdResult).ToString();
					
					// An empty token is neither stored nor sent, so the server is contacted only
					// once a real token exists.
					if(!token.Equals(""))
					{
						JalbeZo.Helpers.Log.Current.WriteLine("Storing PushToken in local persisted property : " + token, true);
						Settings.Current.PushToken = token;
						
						PushAppTokenToServer();
					}
				}
				catch(Exception ex)
				{
					JalbeZo.Helpers.Log.Current.Exception(ex, "");
				}
			});
        }

        static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            // Each handler wraps the original exception as the inner exception, using the
            // handler's name as the message, so the log shows where the exception was caught.
            LogUnhandledException(new Exception(nameof(TaskSchedulerOnUnobservedTaskException), unobservedTaskExceptionEventArgs.Exception));
        }

        static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // If ExceptionObject is not a .NET Exception, the as cast yields null and the wrapper
            // has no inner exception.
            LogUnhandledException(new Exception(nameof(CurrentDomainOnUnhandledException), unhandledExceptionEventArgs.ExceptionObject as Exception));
        }

        internal static void LogUnhandledException(Exception ex)
        {
            try
            {
                // The empty catch keeps a logging failure from throwing again inside a global
                // exception handler.
                JalbeZo.Helpers.Log.Current.UnhandledException(ex);
            }
            catch
            {
            }
        }	
		
		protected override void OnResume()
		{
			base.OnResume();

			JalbeZo.Helpers.Log.Current.WriteLine("OnResume : Xamarin.Essentials.Platform.OnResume()", true);

			Platform.OnResume(null);
		}
		
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
		{
			// Essentials receives the result first so that its pending permission requests can
			// complete, and only then does the base class handle it.
			Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
		
		public void PushAppTokenToServer()
		{
			JalbeZo.Helpers.Log.Current.WriteLine("Registering Device on server with new token : " + Settings.Current.PushToken, true);
			
			string deviceName = Xamarin.Essentials.DeviceInfo.Name;
			bssRegisterDevice registerDevice = new bssRegisterDevice(Settings.Current.DeviceUdid, Settings.Current.PushToken, deviceName, (int)bssPlatform.AndroidApp);
			// The send is not awaited, so a failed registration is not observed here.
			Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "RegisterDevice", registerDevice));
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);

			if(intent != null && intent.Extras != null)
			{
                foreach(string key in intent.Extras.KeySet())
				{
                    if(key.Equals("rd"))
                    {
                        // The chat redirect is set only when the value of rd is exactly "c"; any
                        // other value is ignored.
                        if(intent.Extras.GetString("rd").Equals("c"))
                        {
                            Session.Current.RedirectToChat = true;
						    JalbeZo.Helpers.Log.Current.WriteLine("[PUSH] Session.Current.RedirectToChat = true", true);
                        }
                    }
                    else if(key.Equals("gid"))
					{
                        // long.Parse throws on a missing or non-numeric gid value, and the
                        // exception leaves OnNewIntent.
                        Session.Current.RedirectGameId = long.Parse(intent.Extras.GetString("gid"));
						JalbeZo.Helpers.Log.Current.WriteLine("[PUSH] Session.Current.RedirectGameId = " + intent.Extras.GetString("gid"), true);
					}
				}
						
				// This check reads the stored session value, not this intent, so the callback runs
				// whenever RedirectGameId is positive, even for an intent that carried no gid.
				if(Session.Current.RedirectGameId > 0)
				{
					JalbeZo.Helpers.Log.Current.WriteLine("[PUSH] Invoking Session.Current.OnPushRecieved", true);
					if(Session.Current.OnPushRecieved != null)
						Session.Current.OnPushRecieved();
				}
			}
		}
	}
}
