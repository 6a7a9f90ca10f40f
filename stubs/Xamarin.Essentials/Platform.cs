// Stand-in for Xamarin.Essentials Platform: Init captures the main thread's SynchronizationContext for MainThread; no Android types here, so parameters are object/Array.
using System;
using System.Threading;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static SynchronizationContext MainContext;
        internal static int MainThreadId;

        public static void Init(object activity, object bundle)
        {
            MainContext = SynchronizationContext.Current;
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        public static void OnResume(object activity = null)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }
}
