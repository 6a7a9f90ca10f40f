/*
 * Keeps each user's sign-in status for Apple, Facebook and Google in device storage and keeps it
 * in step with the platform sign-in services. All three providers follow the same pattern. Each
 * has storage-backed properties and a lazily created provider object. A fetch asks the provider
 * for the credential state and copies profile values from SecureStorage into the properties. A
 * sign-in stores the returned account or clears everything, and a revoke clears the stored values.
 * FetchSocialStatusAll starts the three fetches, and GetSocialStatusAsString reads the properties
 * back into a text report.
 */
using JalbeZo.Helpers;
using Ixlevel.Forms.SocialLogins;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Ixlevel.Forms.Helpers
{
    /// <summary>
    /// Holds sign-in state for the Apple, Facebook and Google providers. Every property reads and
    /// writes Xamarin.Essentials Preferences under a key equal to its own name (the access and
    /// refresh tokens SecureStorage), so values persist across app restarts and are shared by
    /// every SocialHelper instance. Missing string keys read as "" and missing flags read as false.
    /// </summary>
    public class SocialHelper
    {
        #region Apple

        /// <summary>
        /// Fetch, sign-in and revoke all set this flag, and GetSocialStatusAsString uses it to
        /// decide whether to print profile lines.
        /// </summary>
        public bool AppleIsLoggedIn
        {
            get
            {
                return Preferences.Get("AppleIsLoggedIn", false);
            }
            set
            {
                Preferences.Set("AppleIsLoggedIn", value);
            }

        }

        /// <summary>
        /// Holds the name of the last CredentialState the fetch received, such as "Authorized" or
        /// "Revoked". Revoke resets it to "", and sign-in leaves it untouched.
        /// </summary>
        public string AppleIsLoggedInState
        {
            get
            {
                return Preferences.Get("AppleIsLoggedInState", "");
            }
            set
            {
                Preferences.Set("AppleIsLoggedInState", value);
            }

        }

        public string AppleUserId
        {
            get
            {
                return Preferences.Get("AppleUserId", "");
            }
            set
            {
                Preferences.Set("AppleUserId", value);
            }

        }

        public string AppleName
        {
            get
            {
                return Preferences.Get("AppleName", "");
            }
            set
            {
                Preferences.Set("AppleName", value);
            }

        }

        public string AppleEmail
        {
            get
            {
                return Preferences.Get("AppleEmail", "");
            }
            set
            {
                Preferences.Set("AppleEmail", value);
            }

        }

        public string AppleVerified
        {
            get
            {
                return Preferences.Get("AppleVerified", "");
            }
            set
            {
                Preferences.Set("AppleVerified", value);
            }

        }

        /// <summary>
        /// The getter and setter block on SecureStorage with .Result and .Wait(), so each access
        /// waits for the platform store to finish. A null value is saved as "". The setter also
        /// deletes any Preferences entry under the same key, so after any write the token lives
        /// only in SecureStorage.
        /// </summary>
        public string AppleAccessToken
        {
            get
            {
                return SecureStorage.GetAsync("AppleAccessToken").Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync("AppleAccessToken", value ?? "").Wait();
                Preferences.Remove("AppleAccessToken");
            }

        }

        public string AppleRefreshToken
        {
            get
            {
                return SecureStorage.GetAsync("AppleRefreshToken").Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync("AppleRefreshToken", value ?? "").Wait();
                Preferences.Remove("AppleRefreshToken");
            }

        }

        /// <summary>
        /// Stays null until a fetch or sign-in fills it. That call resolves the object through the
        /// Xamarin.Forms DependencyService, so it comes from a platform registration rather than a
        /// constructor here.
        /// </summary>
        public SocialLoginApple AppleSocialDependency;

        /// <summary>
        /// The method is async void, so callers cannot await it. It returns at its first incomplete
        /// await, and the rest runs later. forceCheck is passed straight to the provider's
        /// credential check.
        /// </summary>
        public async void AppleFetchAccountState(bool forceCheck)
        {

            if (AppleSocialDependency == null)
            {
                AppleSocialDependency = Xamarin.Forms.DependencyService.Get<SocialLoginApple>();
            }

            Log.Current.WriteLine("AppleGetAccountState (current) : " + (AppleIsLoggedIn ? "Logged in" : "Logged out") + (AppleIsLoggedIn ? "" : " (" + AppleIsLoggedInState + ")"));

            var credentialState = await AppleSocialDependency.GetCredentialStateAsync(forceCheck);

            // Authorized sets the flag, while NotFound and Revoked clear it. Revoked also asks the
            // provider to revoke. Any other state leaves the stored flag as it was.
            switch (credentialState)
            {
                case CredentialState.Authorized:

                    AppleIsLoggedIn = true;

                    break;

                case CredentialState.NotFound:

                    AppleIsLoggedIn = false;

                    break;

                case CredentialState.Revoked:

                    AppleIsLoggedIn = false;

                    await AppleSocialDependency.RevokeCredentialStateAsync();

                    break;

                default:
                    break;
            };

            // This log line runs before the state text below is updated, so for a logged-out
            // result it still prints the previous state name.
            Log.Current.WriteLine("AppleGetAccountState (new) : " + (AppleIsLoggedIn ? "Logged in" : "Logged out") + (AppleIsLoggedIn ? "" : " (" + AppleIsLoggedInState + ")"));

            // The enum name is saved as text; for example, CredentialState.NotFound is stored as
            // "NotFound".
            AppleIsLoggedInState = credentialState.ToString();

            // Profile values are read from SecureStorage under the same names the properties use
            // in Preferences, and a missing entry becomes "". After a fetch, each Preferences
            // profile field therefore mirrors its SecureStorage entry.
            string userID = await SecureStorage.GetAsync("AppleUserId");
            AppleUserId = userID ?? "";

            string name = await SecureStorage.GetAsync("AppleName");
            AppleName = name ?? "";

            string email = await SecureStorage.GetAsync("AppleEmail");
            AppleEmail = email ?? "";

            string verified = await SecureStorage.GetAsync("AppleVerified");
            AppleVerified = verified ?? "";

            // The token is read and written under the same SecureStorage key. So this step only
            // turns a missing entry into "" and removes any Preferences copy under that name.
            string accessToken = await SecureStorage.GetAsync("AppleAccessToken");
            AppleAccessToken = accessToken ?? "";

            string refreshToken = await SecureStorage.GetAsync("AppleRefreshToken");
            AppleRefreshToken = refreshToken ?? "";

        }

        /// <summary>
        /// When the provider returns an account, the method stores it and returns true. On null it
        /// clears the flag and every profile and token value, then returns false. The state text is
        /// not touched in either case.
        /// </summary>
        public async Task<bool> AppleSignInAsync()
        {

            if (AppleSocialDependency == null)
            {
                AppleSocialDependency = Xamarin.Forms.DependencyService.Get<SocialLoginApple>();
            }

            // The sign-in call goes through the dependency held by Social.Current, while the lazy
            // setup above fills only this instance's field.
            var socialAccount = await Social.Current.AppleSocialDependency.SignInAsync();

            if (socialAccount != null)
            {
                AppleIsLoggedIn = true;

                AppleUserId = socialAccount.UserId;
                AppleName = socialAccount.Name;
                AppleEmail = socialAccount.Email;
                // Tokens pass through the SecureStorage setters, so a null token from the provider
                // is saved as "".
                AppleAccessToken = socialAccount.AccessToken;
                AppleRefreshToken = socialAccount.RefreshToken;
                AppleVerified = socialAccount.Verified;

                return true;
            }
            else
            {
                // A null account means nothing was returned, so all stored values are reset and no
                // earlier profile outlives the attempt.
                AppleIsLoggedIn = false;

                AppleUserId = "";
                AppleName = "";
                AppleEmail = "";
                AppleAccessToken = "";
                AppleRefreshToken = "";

                AppleVerified = "";

                return false;
            }


        }

        /// <summary>
        /// Needs AppleSocialDependency already set by a fetch or sign-in, because this method uses
        /// it without the lazy setup. It clears the flag, state text, profile and tokens but leaves
        /// AppleVerified as stored. It returns true once the provider call completes.
        /// </summary>
        public async Task<bool> AppleRevokeCredentialState()
        {

            await AppleSocialDependency.RevokeCredentialStateAsync();

            AppleIsLoggedIn = false;
            AppleIsLoggedInState = "";

            AppleUserId = "";
            AppleName = "";
            AppleEmail = "";
            AppleAccessToken = "";
            AppleRefreshToken = "";

            return true;

        }
        #endregion

        #region Facebook

        /// <summary>
        /// Facebook follows the Apple section but has no refresh token. Its provider object is
        /// created with new rather than through DependencyService.
        /// </summary>
        public bool FacebookIsLoggedIn
        {
            get
            {
                return Preferences.Get("FacebookIsLoggedIn", false);
            }
            set
            {
                Preferences.Set("FacebookIsLoggedIn", value);
            }

        }

        public string FacebookIsLoggedInState
        {
            get
            {
                return Preferences.Get("FacebookIsLoggedInState", "");
            }
            set
            {
                Preferences.Set("FacebookIsLoggedInState", value);
            }

        }

        public string FacebookUserId
        {
            get
            {
                return Preferences.Get("FacebookUserId", "");
            }
            set
            {
                Preferences.Set("FacebookUserId", value);
            }

        }

        public string FacebookName
        {
            get
            {
                return Preferences.Get("FacebookName", "");
            }
            set
            {
                Preferences.Set("FacebookName", value);
            }

        }

        public string FacebookEmail
        {
            get
            {
                return Preferences.Get("FacebookEmail", "");
            }
            set
            {
                Preferences.Set("FacebookEmail", value);
            }

        }

        public string FacebookVerified
        {
            get
            {
                return Preferences.Get("FacebookVerified", "");
            }
            set
            {
                Preferences.Set("FacebookVerified", value);
            }

        }

        public string FacebookAccessToken
        {
            get
            {
                return SecureStorage.GetAsync("FacebookAccessToken").Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync("FacebookAccessToken", value ?? "").Wait();
                Preferences.Remove("FacebookAccessToken");
            }

        }

        public SocialLoginFacebook FacebookSocialDependency;

        /// <summary>
        /// Same flow as AppleFetchAccountState, except that Verified is not refreshed here, so
        /// FacebookVerified keeps whatever the last sign-in stored.
        /// </summary>
        public async void FacebookFetchAccountState(bool forceCheck)
        {

            if (FacebookSocialDependency == null)
            {
                FacebookSocialDependency = new SocialLoginFacebook();
            }

            Log.Current.WriteLine("FacebookGetAccountState (current) : " + (FacebookIsLoggedIn ? "Logged in" : "Logged out") + (FacebookIsLoggedIn ? "" : " (" + FacebookIsLoggedInState + ")"));

            var credentialState = await FacebookSocialDependency.GetCredentialStateAsync(forceCheck);

            switch (credentialState)
            {
                case CredentialState.Authorized:

                    FacebookIsLoggedIn = true;

                    break;

                case CredentialState.NotFound:

                    FacebookIsLoggedIn = false;

                    break;

                case CredentialState.Revoked:

                    FacebookIsLoggedIn = false;

                    await FacebookSocialDependency.RevokeCredentialStateAsync();

                    break;

                default:
                    break;
            };

            Log.Current.WriteLine("FacebookGetAccountState (new) : " + (FacebookIsLoggedIn ? "Logged in" : "Logged out") + (FacebookIsLoggedIn ? "" : " (" + FacebookIsLoggedInState + ")"));

            // Stored after the second log line, as in the Apple fetch. For example, a Revoked
            // result leaves "Revoked" here even though the provider was just asked to revoke.
            FacebookIsLoggedInState = credentialState.ToString();

            string userID = await SecureStorage.GetAsync("FacebookUserId");
            FacebookUserId = userID ?? "";

            string name = await SecureStorage.GetAsync("FacebookName");
            FacebookName = name ?? "";

            string email = await SecureStorage.GetAsync("FacebookEmail");
            FacebookEmail = email ?? "";

            string accessToken = await SecureStorage.GetAsync("FacebookAccessToken");
            FacebookAccessToken = accessToken ?? "";

        }

        /// <summary>
        /// When an account comes back, the method stores UserId, Name, Email, the token and
        /// Verified. On null it clears them all and returns false.
        /// </summary>
        public async Task<bool> FacebookSignInAsync()
        {

            if (FacebookSocialDependency == null)
            {
                FacebookSocialDependency = new SocialLoginFacebook();
            }

            var socialAccount = await Social.Current.FacebookSocialDependency.SignInAsync();

            if (socialAccount != null)
            {
                FacebookIsLoggedIn = true;

                FacebookUserId = socialAccount.UserId;
                FacebookName = socialAccount.Name;
                FacebookEmail = socialAccount.Email;
                FacebookAccessToken = socialAccount.AccessToken;
                FacebookVerified = socialAccount.Verified;

                return true;
            }
            else
            {
                FacebookIsLoggedIn = false;

                FacebookUserId = "";
                FacebookName = "";
                FacebookEmail = "";
                FacebookAccessToken = "";

                FacebookVerified = "";

                return false;
            }


        }

        /// <summary>
        /// Requires FacebookSocialDependency to be set beforehand. FacebookVerified is not cleared
        /// here.
        /// </summary>
        public async Task<bool> FacebookRevokeCredentialState()
        {

            await FacebookSocialDependency.RevokeCredentialStateAsync();

            FacebookIsLoggedIn = false;
            FacebookIsLoggedInState = "";

            FacebookUserId = "";
            FacebookName = "";
            FacebookEmail = "";
            FacebookAccessToken = "";

            return true;

        }
        #endregion

        #region Google

        /// <summary>
        /// Google follows the Facebook layout: no refresh token, a provider created with new, and
        /// Verified set only by sign-in.
        /// </summary>
        public bool GoogleIsLoggedIn
        {
            get
            {
                return Preferences.Get("GoogleIsLoggedIn", false);
            }
            set
            {
                Preferences.Set("GoogleIsLoggedIn", value);
            }

        }

        public string GoogleIsLoggedInState
        {
            get
            {
                return Preferences.Get("GoogleIsLoggedInState", "");
            }
            set
            {
                Preferences.Set("GoogleIsLoggedInState", value);
            }

        }

        public string GoogleUserId
        {
            get
            {
                return Preferences.Get("GoogleUserId", "");
            }
            set
            {
                Preferences.Set("GoogleUserId", value);
            }

        }

        public string GoogleName
        {
            get
            {
                return Preferences.Get("GoogleName", "");
            }
            set
            {
                Preferences.Set("GoogleName", value);
            }

        }

        public string GoogleEmail
        {
            get
            {
                return Preferences.Get("GoogleEmail", "");
            }
            set
            {
                Preferences.Set("GoogleEmail", value);
            }

        }

        public string GoogleVerified
        {
            get
            {
                return Preferences.Get("GoogleVerified", "");
            }
            set
            {
                Preferences.Set("GoogleVerified", value);
            }

        }

        public string GoogleAccessToken
        {
            get
            {
                return SecureStorage.GetAsync("GoogleAccessToken").Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync("GoogleAccessToken", value ?? "").Wait();
                Preferences.Remove("GoogleAccessToken");
            }

        }

        public SocialLoginGoogle GoogleSocialDependency;

        /// <summary>
        /// An unlisted credential state leaves GoogleIsLoggedIn unchanged but still records its
        /// name in GoogleIsLoggedInState.
        /// </summary>
        public async void GoogleFetchAccountState(bool forceCheck)
        {

            if (GoogleSocialDependency == null)
            {
                GoogleSocialDependency = new SocialLoginGoogle();
            }

            Log.Current.WriteLine("GoogleGetAccountState (current) : " + (GoogleIsLoggedIn ? "Logged in" : "Logged out") + (GoogleIsLoggedIn ? "" : " (" + GoogleIsLoggedInState + ")"));

            var credentialState = await GoogleSocialDependency.GetCredentialStateAsync(forceCheck);

            switch (credentialState)
            {
                case CredentialState.Authorized:

                    GoogleIsLoggedIn = true;



                    break;

                case CredentialState.NotFound:

                    GoogleIsLoggedIn = false;



                    break;

                case CredentialState.Revoked:

                    GoogleIsLoggedIn = false;



                    await GoogleSocialDependency.RevokeCredentialStateAsync();

                    break;

                default:
                    break;
            };

            Log.Current.WriteLine("GoogleGetAccountState (new) : " + (GoogleIsLoggedIn ? "Logged in" : "Logged out") + (GoogleIsLoggedIn ? "" : " (" + GoogleIsLoggedInState + ")"));

            GoogleIsLoggedInState = credentialState.ToString();

            string userID = await SecureStorage.GetAsync("GoogleUserId");
            GoogleUserId = userID ?? "";

            string name = await SecureStorage.GetAsync("GoogleName");
            GoogleName = name ?? "";

            string email = await SecureStorage.GetAsync("GoogleEmail");
            GoogleEmail = email ?? "";

            string accessToken = await SecureStorage.GetAsync("GoogleAccessToken");
            GoogleAccessToken = accessToken ?? "";

        }

        /// <summary>
        /// Same result rules as the other sign-ins: on success it stores the account and returns
        /// true; on null it clears everything and returns false.
        /// </summary>
        public async Task<bool> GoogleSignInAsync()
        {

            if (GoogleSocialDependency == null)
            {
                GoogleSocialDependency = new SocialLoginGoogle();
            }

            var socialAccount = await Social.Current.GoogleSocialDependency.SignInAsync();

            if (socialAccount != null)
            {
                GoogleIsLoggedIn = true;

                GoogleUserId = socialAccount.UserId;
                GoogleName = socialAccount.Name;
                GoogleEmail = socialAccount.Email;
                GoogleAccessToken = socialAccount.AccessToken;
                GoogleVerified = socialAccount.Verified;

                return true;
            }
            else
            {
                GoogleIsLoggedIn = false;

                GoogleUserId = "";
                GoogleName = "";
                GoogleEmail = "";
                GoogleAccessToken = "";

                GoogleVerified = "";

                return false;
            }


        }

        /// <summary>
        /// Like the other revokes, it relies on an earlier fetch or sign-in having created
        /// GoogleSocialDependency.
        /// </summary>
        public async Task<bool> GoogleRevokeCredentialState()
        {

            await GoogleSocialDependency.RevokeCredentialStateAsync();

            GoogleIsLoggedIn = false;
            GoogleIsLoggedInState = "";

            GoogleUserId = "";
            GoogleName = "";
            GoogleEmail = "";
            GoogleAccessToken = "";

            return true;

        }

        #endregion

        public int CredentialCheckMinumumMinutes = 5;

        public SocialHelper()
        {
        }

        /// <summary>
        /// Starts the three fetches, each with forceCheck true, without waiting for them. They may
        /// interleave, and the properties can still hold old values when this method returns.
        /// </summary>
        public void FetchSocialStatusAll()
        {
            AppleFetchAccountState(true);
            FacebookFetchAccountState(true);
            GoogleFetchAccountState(true);
        }

        /// <summary>
        /// Builds a plain-text report that includes no tokens. For example, with only Google logged
        /// in, the text holds "AppleIsLoggedIn    : False", a blank line, and "FacebookIsLoggedIn :
        /// False". After another blank line come the Google flag line and four indented profile
        /// lines.
        /// </summary>
        public string GetSocialStatusAsString()
        {

            string result = "";

            // Any exception raised while building the report is logged, and the partly built text
            // is returned instead of the exception being thrown.
            try
            {
                // Labels are padded so the colons line up, and bool values print as True or False.
                result += "AppleIsLoggedIn    : " + AppleIsLoggedIn + Environment.NewLine;

                if (AppleIsLoggedIn)
                {
                    result += " > Name     : " + AppleName + Environment.NewLine;
                    result += " > UserId   : " + AppleUserId + Environment.NewLine;
                    result += " > Email    : " + AppleEmail + Environment.NewLine;
                    result += " > Verified : " + AppleVerified + Environment.NewLine;
                }

                result += Environment.NewLine;

                result += "FacebookIsLoggedIn : " + FacebookIsLoggedIn + Environment.NewLine;

                if (FacebookIsLoggedIn)
                {
                    result += " > Name     : " + FacebookName + Environment.NewLine;
                    result += " > UserId   : " + FacebookUserId + Environment.NewLine;
                    result += " > Email    : " + FacebookEmail + Environment.NewLine;
                    result += " > Verified : " + FacebookVerified + Environment.NewLine;
                }

                result += Environment.NewLine;


                result += "GoogleIsLoggedIn   : " + GoogleIsLoggedIn + Environment.NewLine;

                if (GoogleIsLoggedIn)
                {
                    result += " > Name     : " + GoogleName + Environment.NewLine;
                    result += " > UserId   : " + GoogleUserId + Environment.NewLine;
                    result += " > Email    : " + GoogleEmail + Environment.NewLine;
                    result += " > Verified : " + GoogleVerified + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }

            return result;

        }


    }

}
