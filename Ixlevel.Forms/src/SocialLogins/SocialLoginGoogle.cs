/*
 * Signs in with Google through Xamarin.Essentials' WebAuthenticator and keeps the outcome in
 * SecureStorage. SignInAsync writes the id, token, name and email. GetCredentialStateAsync decides
 * the state from the stored id and token alone. RevokeCredentialStateAsync deletes all four keys
 * locally.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.SocialLogins
{
    /// <summary>
    /// Google sign-in through the web authenticator, kept like the Facebook one: the id, token and
    /// profile fields are stored in secure storage under "Google" keys.
    /// </summary>
    public class SocialLoginGoogle : ISocialLogin
    {
        /// <summary>
        /// Reported as available on every platform.
        /// </summary>
        public bool IsAvailable { get { return true; } }

        /// <summary>
        /// Every URL is accepted without looking at it.
        /// </summary>
        public bool Callback(string url)
        {
            return true;
        }

        /// <summary>
        /// Authorized while an id and a token from a sign-in are stored, Revoked otherwise.
        /// </summary>
        public async Task<CredentialState> GetCredentialStateAsync(bool forceCheck)
        {
            // A key that is missing reads as null and becomes "", so lacking either the id or the
            // token gives Revoked.
            string userId = await SecureStorage.GetAsync("GoogleUserId") ?? "";
            string accessToken = await SecureStorage.GetAsync("GoogleAccessToken") ?? "";
            if (userId.Equals("") || accessToken.Equals(""))
            {
                return CredentialState.Revoked;
            }
            return CredentialState.Authorized;
        }

        public async Task<bool> RevokeCredentialStateAsync()
        {
            // Only the local copies are removed; nothing is sent to Google.
            Log.Current.WriteLine("Revoking all info about the Google login!");
            SecureStorage.Remove("GoogleUserId");
            SecureStorage.Remove("GoogleName");
            SecureStorage.Remove("GoogleEmail");
            SecureStorage.Remove("GoogleAccessToken");
            return true;
        }

        /// <summary>
        /// Returns null when the sign-in fails or is cancelled.
        /// </summary>
        public async Task<SocialAccount> SignInAsync()
        {
            SocialAccount account = null;
            try
            {
                // A cancelled or failed browser flow throws and ends in the catch below, returning
                // null.
                WebAuthenticatorResult webAuthenticatorResult = await WebAuthenticator.AuthenticateAsync(new Uri("https://auth.login-portal.example/mobileauth/Google"), new Uri("quizmoapp://"));
                // A result without an access token returns null and stores nothing.
                if (!string.IsNullOrEmpty(webAuthenticatorResult.AccessToken))
                {
                    account = new SocialAccount();
                    // A result without "id" throws in the indexer and is caught, so null is
                    // returned.
                    account.UserId = webAuthenticatorResult.Properties["id"];
                    account.AccessToken = webAuthenticatorResult.AccessToken;
                    // '+' becomes a space before unescaping, so "Ann+Lee" turns into "Ann Lee".
                    // The email is unescaped without that swap, so a '+' in it stays.
                    account.Name = webAuthenticatorResult.Properties.ContainsKey("name") ? Uri.UnescapeDataString(webAuthenticatorResult.Properties["name"].Replace('+', ' ')) : "";
                    account.Email = webAuthenticatorResult.Properties.ContainsKey("email") ? Uri.UnescapeDataString(webAuthenticatorResult.Properties["email"]) : "";
                    // If any storage write fails, the catch discards the account even though it
                    // was already filled.
                    await SecureStorage.SetAsync("GoogleUserId", account.UserId);
                    await SecureStorage.SetAsync("GoogleAccessToken", account.AccessToken);
                    await SecureStorage.SetAsync("GoogleName", account.Name);
                    await SecureStorage.SetAsync("GoogleEmail", account.Email);
                }
            }
            catch (Exception e)
            {
                Log.Current.Exception(e);
                account = null;
            }
            return account;
        }
    }
}
