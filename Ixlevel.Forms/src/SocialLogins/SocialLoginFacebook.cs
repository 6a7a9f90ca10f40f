/*
 * Signs a user in with Facebook through a web authentication page and stores the returned id,
 * token, name and email in SecureStorage. GetCredentialStateAsync later checks the stored token
 * against the Facebook Graph API, at most once every 15 minutes unless forced. Revocation deletes
 * the stored Facebook keys. Callback accepts every URL without acting on it.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Xamarin.Essentials;
using JalbeZo.Helpers;
using Ixlevel.Forms.Helpers;
using static System.Threading.Timeout;
using System.Web;

namespace Ixlevel.Forms.SocialLogins
{
    public class SocialLoginFacebook : ISocialLogin
    {
        /// <summary>
        /// Starts a day in the past, so the first credential check always runs.
        /// </summary>
        private DateTime LastCheckedCredentials = DateTime.Now.AddDays(-1);
        public bool IsAvailable { get { return true; } }

        public bool Callback(string url)
        {
            return true;
        }

        public async Task<CredentialState> GetCredentialStateAsync(bool forceCheck)
        {
            if ((DateTime.Now - LastCheckedCredentials).TotalMinutes < 15 && !forceCheck)
            {
                return CredentialState.Unknown;
            }
            // The timestamp moves before the request, so a failed check still starts a new
            // 15-minute window.
            LastCheckedCredentials = DateTime.Now;
            try
            {
                using HttpClient client = new HttpClient();
                string userId = await SecureStorage.GetAsync("FacebookUserId") ?? "";
                string accessToken = await SecureStorage.GetAsync("FacebookAccessToken") ?? "";
                // A missing id or token reports Revoked without any request.
                if (userId.Equals("") || accessToken.Equals(""))
                {
                    return CredentialState.Revoked;
                }
                Uri validationUrl = new Uri("https://graph.facebook.com/" + userId + "?access_token=" + accessToken);
                // Authorized only when the response text holds an id field equal to the stored
                // user id, such as "id":"123" for user 123. Any other successful reply means
                // Revoked. A non-success status makes GetStringAsync throw, and the catch gives
                // Unknown.
                if ((await client.GetStringAsync(validationUrl)).Contains("\"id\":\"" + userId + "\""))
                {
                    return CredentialState.Authorized;
                }
                return CredentialState.Revoked;
            }
            catch (Exception e)
            {
                Log.Current.Exception(e);
            }
            return CredentialState.Unknown;
        }
        public async Task<bool> RevokeCredentialStateAsync()
        {
            Log.Current.WriteLine("Revoking all info about the Facebook login!");
            SecureStorage.Remove("FacebookUserId");
            SecureStorage.Remove("FacebookName");
            SecureStorage.Remove("FacebookEmail");
            SecureStorage.Remove("FacebookAccessToken");
            return true;
        }

        public async Task<SocialAccount> SignInAsync()
        {
            SocialAccount account = null;
            try
            {
                Uri callbackUri = new Uri("quizmoapp://");
                WebAuthenticatorResult webAuthenticatorResult = await WebAuthenticator.AuthenticateAsync(new Uri("https://auth.login-portal.example/mobileauth/Facebook"), callbackUri);
                // An empty access token leaves the account null, so the caller gets null and
                // nothing is stored.
                if (!webAuthenticatorResult.AccessToken.Equals(""))
                {
                    account = new SocialAccount();
                    // The id property is required; if the key is missing, the indexer throws and
                    // the sign-in returns null.
                    string id = webAuthenticatorResult.Properties["id"];
                    string token = webAuthenticatorResult.AccessToken;
                    string name = "";
                    string email = "";
                    // Failures while reading the name or email are only logged, and the sign-in
                    // goes on with whatever was read.
                    try
                    {
                        if (webAuthenticatorResult.Properties.ContainsKey("name"))
                        {
                            // Plus signs in the name become spaces, while the email is fully
                            // URL-decoded.
                            name = webAuthenticatorResult.Properties["name"].Replace('+', ' ');
                        }
                        if (webAuthenticatorResult.Properties.ContainsKey("email"))
                        {
                            email = HttpUtility.UrlDecode(webAuthenticatorResult.Properties["email"]);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Current.Exception(e);
                    }
                    // The id and token are always stored, and each write is awaited before the
                    // account is filled in.
                    await SecureStorage.SetAsync("FacebookUserId", id);
                    await SecureStorage.SetAsync("FacebookAccessToken", token);
                    if (!string.IsNullOrEmpty(name))
                    {
                        await SecureStorage.SetAsync("FacebookName", name);
                    }
                    if (!string.IsNullOrEmpty(email))
                    {
                        await SecureStorage.SetAsync("FacebookEmail", email);
                    }

                    account.UserId = id;
                    account.Name = name;
                    account.Email = email;
                    account.AccessToken = token;
                }
            }
            catch (Exception e)
            {
                // Any failure, including the user closing the browser, returns null instead of a
                // partly filled account.
                Log.Current.Exception(e);
                account = null;
            }
            return account;
        }
    }
}
