// Stand-in for Xamarin.Essentials Browser and WebAuthenticator: no browser or sign-in service here; opening a page is logged, sign-in waits for the redirect to the app's callback scheme.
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

        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            Console.Error.WriteLine("WebAuthenticator.AuthenticateAsync: " + url + " (waiting for the redirect to " + callbackUrl + ")");
            pending = new TaskCompletionSource<WebAuthenticatorResult>(TaskCreationOptions.RunContinuationsAsynchronously);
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
