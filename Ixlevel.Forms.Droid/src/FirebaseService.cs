/*
 * Two Firebase services, bound by their intent filters, with no state of their own. The messaging
 * service receives messages and does nothing with them. On a token refresh, the instance-ID
 * service stores the new token in Settings. It then sends a RegisterDevice command over the shared
 * socket, carrying the device UDID, the token, the device name and the Android platform.
 */
using Android.App;
using JalbeZo.Helpers;
using Ixlevel.Forms.Helpers;
using Firebase.Iid;
using Firebase.Messaging;
using IxlevelShared;
using Xamarin.Essentials;

namespace Ixlevel.Forms.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        private const string TAG = "MyFirebaseMsgService";

        public override void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        public override void OnTokenRefresh()
        {
            // This logs the token stored before the refresh, since the new one is assigned on the
            // next line.
            Log.Current.WriteLine("Storing PushToken in local persisted property : " + Settings.Current.PushToken, true);
            Settings.Current.PushToken = FirebaseInstanceId.Instance.Token;
            PushAppTokenToServer();
        }

        public void PushAppTokenToServer()
        {
            Log.Current.WriteLine("Registering Device on server with new token : " + Settings.Current.PushToken, true);
            var deviceName = DeviceInfo.Name;

            // The platform enum value is cast to int for the registration package.
            var registerDevice = new bssRegisterDevice(Settings.Current.DeviceUdid, Settings.Current.PushToken, deviceName, (int)bssPlatform.AndroidApp);
            // The send is not awaited, so this method returns before the package goes out.
            Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "RegisterDevice", registerDevice));
        }
    }
}
