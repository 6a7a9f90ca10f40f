/*
 * Signs a user in with Apple through a web page in the system browser and keeps the returned
 * account data in SecureStorage. SignInAsync makes a fresh state and nonce, opens the
 * authenticator, then rebuilds the returned properties into a callback URL and hands it to
 * Callback. Callback checks the nonce, completes the pending task and stores the fields.
 * GetCredentialStateAsync checks the stored refresh token against the validation endpoint at most
 * once every 15 minutes unless forced. RevokeCredentialStateAsync deletes every stored Apple key.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Xamarin.Essentials;
using JalbeZo.Helpers;
using Ixlevel.Forms.Helpers;

using static System.Threading.Timeout;
using Ixlevel.Forms.Extensions;

namespace Ixlevel.Forms.SocialLogins
{
    public class AppleSignInServiceWeb : SocialLoginApple, ISocialLogin
    {
        public static string ApiUri = "https://auth.login-portal.example/AppleAuth";
        public const string CallbackUriScheme = "quizmoapp";
        private string currentState;
        /// <summary>
        /// Set anew on each sign-in; Callback compares the nonce in the returned ID token with it.
        /// </summary>
        private string currentNonce;

        /// <summary>
        /// The task that SignInAsync awaits. Callback completes it with the account, an exception
        /// or null.
        /// </summary>
        private TaskCompletionSource<SocialAccount> tcsAccount;
        /// <summary>
        /// Starts a day in the past, so the first credential check always runs.
        /// </summary>
        private DateTime LastCheckedCredentials = DateTime.Now.AddDays(-1);

        public bool IsAvailable { get { return true; } }

        public async Task<CredentialState> GetCredentialStateAsync(bool forceCheck)
        {
            // Inside the 15-minute window an unforced call makes no request and reports Unknown; a
            // call 5 minutes after the last check returns Unknown.
            if ((DateTime.Now - LastCheckedCredentials).TotalMinutes < 15 && !forceCheck)
            {
                return CredentialState.Unknown;
            }
            // The timestamp moves before the request, so a request that fails still starts a new
            // 15-minute window.
            LastCheckedCredentials = DateTime.Now;

            using HttpClient client = new HttpClient();
            // A missing or empty refresh token reports Revoked without any request.
            string refreshToken = await SecureStorage.GetAsync("AppleRefreshToken") ?? "";
            if (refreshToken.Equals(""))
            {
                return CredentialState.Revoked;
            }
            Uri validationUrl = new Uri("https://auth.login-portal.example/AppleValidate?refresh_token=" + refreshToken);
            using HttpResponseMessage response = await client.GetAsync(validationUrl);

            // Any non-success status gives Unknown, not Revoked.
            if (response.IsSuccessStatusCode)
            {
                return CredentialState.Authorized;
            }
            return CredentialState.Unknown;
        }
        public async Task<bool> RevokeCredentialStateAsync()
        {
            Log.Current.WriteLine("Revoking all info about the Apple login!");
            SecureStorage.Remove("AppleUserId");
            SecureStorage.Remove("AppleName");
            SecureStorage.Remove("AppleEmail");
            SecureStorage.Remove("AppleVerified");
            SecureStorage.Remove("AppleAccessToken");
            SecureStorage.Remove("AppleRefreshToken");
            return true;
        }

        public async Task<SocialAccount> SignInAsync()
        {
            // Replaced on each sign-in; Callback completes whichever source is current.
            tcsAccount = new TaskCompletionSource<SocialAccount>();
            Log.Current.WriteLine("Launching AppleId signin browser!");
            currentState = Util.Current.GenerateState();
            currentNonce = Util.Current.GenerateNonce();
            try
            {
                // The redirect to the callback scheme comes back through the web authenticator (WebAuthenticationCallbackActivity)
                // and is handed to Callback; closing the browser cancels the sign-in.
                var result = await WebAuthenticator.AuthenticateAsync(new Uri(string.Format(ApiUri + "?state={0}&nonce={1}", currentState, currentNonce)), new Uri(CallbackUriScheme + "://"));
                Callback(CallbackUriScheme + "://#" + string.Join("&", result.Properties.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))));
            }
            catch (TaskCanceledException)
            {
                return null;
            }
            // For a URL built as above, Callback always leaves the task completed, so this returns
            // the account or null, or rethrows the stored exception.
            return await tcsAccount.Task;
        }

        public bool Callback(string url) {
            // A URL with another scheme is ignored and leaves any pending sign-in open.
            if (!url.StartsWith($"{CallbackUriScheme}://")) {
                return false;    
            }
            if (tcsAccount != null && !tcsAccount.Task.IsCompleted) {
                try
                {
                    SocialAccount account = SocialAccount.FromUrl(url);
                    // A nonce other than the one sent fails the sign-in with an exception instead
                    // of a result.
                    if (!account.IdToken.Nonce.Equals(currentNonce)) {
                        tcsAccount.TrySetException(new InvalidOperationException("Invalid or non-matching nonce returned"));
                        return false;
                    }
                    // The result is set before storing. The SetAsync calls are not awaited, so the
                    // caller can resume while the values are still being written.
                    tcsAccount.TrySetResult(account);
                    SecureStorage.SetAsync("AppleUserId", account.UserId);
                    // Name, email and tokens are stored only when present, so a later sign-in that
                    // omits them keeps the values stored earlier.
                    if (!string.IsNullOrEmpty(account.Name)){
                        SecureStorage.SetAsync("AppleName", account.Name);
                    }
                    if (!string.IsNullOrEmpty(account.Email)){
                        SecureStorage.SetAsync("AppleEmail", account.Email);
                    }
                    SecureStorage.SetAsync("AppleVerified", "" + account.Verified);
                    if (!string.IsNullOrEmpty(account.AccessToken))
                    {
                        SecureStorage.SetAsync("AppleAccessToken", account.AccessToken);
                    }
                    if (!string.IsNullOrEmpty(account.RefreshToken))
                    {
                        SecureStorage.SetAsync("AppleRefreshToken", account.RefreshToken);
                    }
                }
                catch (Exception ex) {
                    tcsAccount.TrySetException(ex);
                }
            }
            // Ends a still-pending sign-in with null. After a result or an exception has been set,
            // this call has no effect.
            tcsAccount?.TrySetResult(null);
            return false;
        }
    }
}
