// Stand-in for the push service's Android bindings (app, instance id, messaging): no push service here; the device gets a token of its own.
using System;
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
		/// Made once per device run.
		/// </summary>
		public string Token { get; } = "device-" + Guid.NewGuid().ToString("N");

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
