// Stand-in for Xamarin.Essentials Browser and WebAuthenticator: no browser or sign-in service here; opening a page is logged; a web sign-in is cancelled unless the device's browser hands its redirect to the app's callback activity.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode { SystemPreferred }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode = BrowserLaunchMode.SystemPreferred)
        {
            Console.Error.WriteLine("Browser.OpenAsync: " + uri);
            return Task.CompletedTask;
        }
    }

    public class WebAuthenticatorResult
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string AccessToken { get; set; }
    }

    public static class WebAuthenticator
    {
        static TaskCompletionSource<WebAuthenticatorResult> pending;

        /// <summary>
        /// The device's browser: opens the sign-in page, false when the person closes it at once (the sign-in is cancelled); else its
        /// redirect to the callback scheme comes back through the callback activity (Complete).
        /// </summary>
        public static Func<Uri, bool> OpenSignInPage = url => false;

        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            Console.Error.WriteLine("WebAuthenticator.AuthenticateAsync: " + url);
            pending = new TaskCompletionSource<WebAuthenticatorResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!OpenSignInPage(url))
                pending.TrySetCanceled();
            return pending.Task;
        }

        /// <summary>
        /// The callback activity hands on the redirect: its query and fragment pairs become the result.
        /// </summary>
        public static void Complete(Uri redirect)
        {
            var result = new WebAuthenticatorResult();
            foreach (var pair in (redirect.Query.TrimStart('?') + "&" + redirect.Fragment.TrimStart('#')).Split('&'))
                if (pair.IndexOf('=') > 0)
                    result.Properties[pair.Substring(0, pair.IndexOf('='))] = Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1));
            result.AccessToken = result.Properties.TryGetValue("access_token", out var token) ? token : "";
            pending?.TrySetResult(result);
        }
    }
}
