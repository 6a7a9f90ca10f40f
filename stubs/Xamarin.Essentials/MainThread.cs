// Stand-in for Xamarin.Essentials MainThread: posts to the SynchronizationContext captured by Platform.Init; before Init (or without a context) runs inline.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        /// <summary>
        /// Xamarin.Essentials asks the Android main looper; here any thread counts as main until
        /// Platform.Init captures a context.
        /// </summary>
        public static bool IsMainThread => Platform.MainContext == null || Thread.CurrentThread.ManagedThreadId == Platform.MainThreadId;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Platform.MainContext.Post(_ => action(), null);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }
    }
}
