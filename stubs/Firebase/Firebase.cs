// Stand-in for the push service's Android bindings (app, instance id, messaging): no push service here; the device gets a token of its own.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Firebase
{
	public class FirebaseApp : Java.Lang.Object
	{
		public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
	}
}

namespace Firebase.Iid
{
	public class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

		/// <summary>
		/// Made once per device run, and anew on each refresh.
		/// </summary>
		public string Token { get; private set; } = "device-" + Guid.NewGuid().ToString("N");

		/// <summary>
		/// The push service replaces the token and starts the app's service whose intent filter takes the token event, which hears OnTokenRefresh.
		/// </summary>
		public void RefreshToken()
		{
			Token = "device-" + Guid.NewGuid().ToString("N");
			var service = ActivityStack.Top.GetType().Assembly.GetTypes().First(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.INSTANCE_ID_EVENT")));
			((FirebaseInstanceIdService)Activator.CreateInstance(service)).OnTokenRefresh();
		}

		public Android.Gms.Tasks.Task GetInstanceId()
		{
			return new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.FromResult<Java.Lang.Object>(new InstanceIdResult(Token)));
		}
	}

	/// <summary>
	/// The Java result object: the app reads its getToken() through reflection.
	/// </summary>
	public class InstanceIdResult : Java.Lang.Object
	{
		public InstanceIdResult(string token)
		{
			Token = token;
		}

		public string Token { get; }
	}

	public class FirebaseInstanceIdService : Service
	{
		public virtual void OnTokenRefresh()
		{
		}
	}
}

namespace Firebase.Messaging
{
	public class RemoteMessage : Java.Lang.Object
	{
	}

	public class FirebaseMessagingService : Service
	{
		public virtual void OnMessageReceived(RemoteMessage message)
		{
		}
	}
}
