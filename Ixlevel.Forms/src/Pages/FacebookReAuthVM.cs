using System;
using Xamarin.CommunityToolkit;
using Xamarin.Forms;
using IxlevelShared;
using JalbeZo.Helpers;
using System.Windows.Input;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Bases;
using static Ixlevel.Forms.Helpers.UtilIxlevel;
using Newtonsoft.Json;
using JalbeZo;
using System.ComponentModel;


namespace Ixlevel.Forms.Pages
{
    /// <summary>
    /// Facebook re auth v mo.
    /// </summary>
    internal class FacebookReAuthVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        /// <summary>
        /// The parent.
        /// </summary>
        FacebookReAuthPage parent;

        /// <summary>
        /// Gets the name of the facebook.
        /// </summary>
        /// <value>The name of the facebook.</value>
        public string FacebookName
        {
            get
            {
                // Falls back to an empty string so bindings never receive null.
                return (Social.Current.FacebookName??"");
            }
        }

        /// <summary>
        /// Gets the facebook photo.
        /// </summary>
        /// <value>The facebook photo.</value>
        public Uri FacebookPhoto
        {
            get
            {
                // The photo URI is built from "relay.facebook;" plus the current user id and is
                // read fresh each time it is bound.
                return (UtilIxlevel.Current.GetPhotoUri("relay.facebook;" + Social.Current.FacebookUserId, "ProfileLarge"));
            }
        }
        /// <summary>
        /// Gets the command basic.
        /// </summary>
        /// <value>The command basic.</value>
        public ICommand CmdBasic { get; private set; }
        /// <summary>
        /// Gets the command skip.
        /// </summary>
        /// <value>The command skip.</value>
        public ICommand CmdSkip { get; private set; }

        /// <summary>
        /// Gets the command auth sign in.
        /// </summary>
        /// <value>The command auth sign in.</value>
        public ICommand CmdAuthSignIn { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is facebook logged in.
        /// </summary>
        /// <value><c>true</c> if this instance is facebook logged in; otherwise, <c>false</c>.</value>
        public bool IsFacebookLoggedIn
        {
            get
            {
                return (Social.Current.FacebookIsLoggedIn);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Ixlevel.Forms.Pages.FacebookReAuthVM"/> class.
        /// </summary>
        /// <param name="parentPage">Parent page.</param>
        public FacebookReAuthVM(FacebookReAuthPage parentPage) : base()
        {
            parent = parentPage;

            CmdSkip = new Command(async ctx =>
            {
                parent.Close_Clicked(null, null);
            });

            CmdAuthSignIn = new Command(async ctx =>
            {
                // IsCommandBusy keeps a second tap from starting another sign-in while the first
                // is still awaiting.
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;

                    // Sign-in is attempted only when not already logged in; a sign-in that fails
                    // or is cancelled falls through the check below and changes no settings.
                    if (!Social.Current.FacebookIsLoggedIn)
                        await Social.Current.FacebookSignInAsync();

                    if (Social.Current.FacebookIsLoggedIn)
                    {
                        // The "0" prefix lets an empty or null user id parse as 0 instead of
                        // throwing; a non-numeric id still throws. For example, "" becomes "0" and
                        // parses to 0, and "123" becomes "0123" and parses to 123.
                        if (Settings.Current.FacebookId.Equals(long.Parse("0" + Social.Current.FacebookUserId)))
                        {
                            Settings.Current.Autologin = true;
                            Settings.Current.AutologinProvider = "Facebook";
                            // Stores the same value the comparison above just matched, so this
                            // assignment leaves FacebookId unchanged.
                            Settings.Current.FacebookId = long.Parse("0" + Social.Current.FacebookUserId);
                            // Propdate takes one string of property names separated by semicolons.
                            Propdate("FacebookName;FacebookPhoto;IsFacebookLoggedIn");
                        }
                        else
                        {
                            // Popup result 0 is the first button ("OkayContinue"), which accepts
                            // the new profile; any other result means "LoginAgain".
                            int result = await UIPopupAlert("SigninWithFacebook", "SigninWithFacebookDifferentProfile", "OkayContinue", "LoginAgain");

                            if (result.Equals(0))
                            {
                                Settings.Current.Autologin = true;
                                Settings.Current.AutologinProvider = "Facebook";
                                Settings.Current.FacebookId = long.Parse("0" + Social.Current.FacebookUserId);
                                Propdate("FacebookName;FacebookPhoto;IsFacebookLoggedIn");
                            }
                            else
                            {
                                // Revoking the credential leaves the player signed out, so only
                                // IsFacebookLoggedIn needs a refresh here; the name and photo are
                                // left as they were.
                                await Social.Current.FacebookRevokeCredentialState();
                                Propdate("IsFacebookLoggedIn");

                                result = await UIPopupAlert("SigninWithFacebook", "SigninWithFacebookAutologinHowto", "Okay");
                            }
                        }
                    }

                    // The flag is cleared only on this path; if any awaited call or long.Parse
                    // throws, it stays true and later taps do nothing.
                    IsCommandBusy = false;
                }
            });
        }

        #region bss receiver
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);

            switch (e.Command)
            {
                case "UserLoginResponse":
                    #region UserLoginResponse
                    // A login response only hides the spinner; its content is not read here.
                    UIHideSpinner();

                    #endregion
                    break;
                case "PingResponse":
                    #region PingResponse
                    var response = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    Log.Current.WriteLine(response.Value, false);
                    #endregion
                    break;
                default:
                    // Commands with no handler are only logged.
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
                    break;
            }
        }
        #endregion
    }
}
