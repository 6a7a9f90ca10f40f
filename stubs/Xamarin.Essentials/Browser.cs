// Stand-in for Xamarin.Essentials Browser and WebAuthenticator: no browser or sign-in service here; opening a page is logged, sign-in ends as if the user cancelled.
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
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            Console.Error.WriteLine("WebAuthenticator.AuthenticateAsync: " + url);
            return Task.FromException<WebAuthenticatorResult>(new TaskCanceledException());
        }
    }
}
