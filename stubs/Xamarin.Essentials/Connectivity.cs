// Stand-in for Xamarin.Essentials Connectivity: starts online; SetNetworkAccess (stand-in only) switches the network and raises ConnectivityChanged on the main thread.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Internet }

    public enum ConnectionProfile { Unknown, WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Xamarin.Essentials reads this from the device's network; here it starts as Internet and
        /// changes only through SetNetworkAccess.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static void SetNetworkAccess(NetworkAccess access)
        {
            NetworkAccess = access;
            var args = new ConnectivityChangedEventArgs(access, ConnectionProfiles);
            MainThread.BeginInvokeOnMainThread(() => ConnectivityChanged?.Invoke(null, args));
        }
    }
}
