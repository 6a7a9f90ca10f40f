/*
 * Backs a profile-creation page. The create command checks the entered fields locally, shows a
 * spinner and sends a "UserCreate" package over the shared socket. The server's answer does not
 * come back from that send; it arrives later through OnPackageReceived. A "UserCreateResponse"
 * then either shows an alert for a known failure code or stores the login for automatic sign-in,
 * sets the session and closes the owning page. IsCommandBusy from the base class keeps a second
 * create request from starting while one is in progress.
 */
using System;
using System.ComponentModel;
using JalbeZo;
using System.Windows.Input;
using IxlevelShared;
using Newtonsoft.Json;
using JalbeZo.Helpers;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;


namespace Ixlevel.Forms.Pages
{
    internal class ProfileCreateVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        #region private
        /// <summary>
        /// Owning page; both the close command and a successful creation close it by calling
        /// Close_Clicked with null sender and arguments.
        /// </summary>
        private ProfileCreatePage parent;
        #endregion

        #region public
        public ICommand CmdBasic { get; private set; }
        public ICommand CmdRight { get; private set; }
        public ICommand CmdCreateProfile { get; private set; }
        
        public string Name { get; set; } = "";
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Email { get; set; } = "";
        public string EmailRepeat { get; set; } = "";
        #endregion

        #region constructor/destructor
        public ProfileCreateVM(ProfileCreatePage parentPage)
        {
            this.parent = parentPage;
            this.CmdRight = new Xamarin.Forms.Command(async (x) =>
            {
                this.parent.Close_Clicked(null, null);
            });

            this.CmdCreateProfile = new Xamarin.Forms.Command(async (x) =>
            {
                // Every early return below resets IsCommandBusy, so the button works again after a
                // failed check.
                if (IsCommandBusy) return;                    
                IsCommandBusy = true;

                // The checks run in order and only the first failure is reported: a two-letter
                // name such as "Al" gets the name alert even if the email is also invalid.
                if (this.Name.Length < 3)
                {
                    await this.UIPopupAlert("PageProfileCreateTitle", "PageProfileCreateName3Letters", "Okay");
                    IsCommandBusy = false;
                    return;
                }

                if (this.Username.Length < 3 || this.Password.Length < 3)
                {
                    await this.UIPopupAlert("PageProfileCreateTitle", "PageProfileCreateLogin3Letters", "Okay");
                    IsCommandBusy = false;
                    return;
                }
                if (!this.Email.Equals(this.EmailRepeat))
                {
                    await this.UIPopupAlert("PageProfileCreateTitle", "PageProfileCreateEmailDiffer", "Okay");
                    IsCommandBusy = false;
                    return;
                }
                
                if (!Util.Current.IsValidEmail(this.Email))
                {
                    await this.UIPopupAlert("PageProfileCreateTitle", "PageProfileCreateEmailInvalid", "Okay");
                    IsCommandBusy = false;
                    return;
                }

                // valiades OK, let's create it!
                this.UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.CreateProfile"), 30);
                // The device text joins model/OS with the app version in parentheses.
                // IsCommandBusy is cleared once the send finishes, not when the reply arrives, so
                // the spinner stays until a response hides it.
                await Socket.Current.SendPackageAsync(
                    new bssCommandPackage(Settings.Current.ProtocolVersion, "UserCreate",
                                          new bssUserCreate(this.Username, Password, this.Email, Util.Current.GetDeviceModelAndOS() + " (" + Util.Current.GetAppVersionAndBuild() + ")", Settings.Current.DeviceUdid, 0, Settings.Current.AppLanguageId, this.Name)));
                IsCommandBusy = false;
            });
        }
        #endregion

        #region public functions
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);
            switch (e.Command)
            {
                // A login response here only hides the spinner.
                case "UserLoginResponse":
                    this.UIHideSpinner();
                    break;

                case "UserCreateResponse":
                    this.UserCreateResponse(e.Json);
                    break;

                case "PingResponse":
                    // Ping replies are deserialized as a string response and only logged.
                    Log.Current.WriteLine(JsonConvert.DeserializeObject<bssStringResponse>(e.Json).Value, false);
                    break;

                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
                    break;
            }
        }        
        #endregion

        #region private functions
        private async void UserCreateResponse(string json)
        {
            bssBooleanResponse response = JsonConvert.DeserializeObject<bssBooleanResponse>(json);

            this.UIHideSpinner();
            // Only -1, -2 and -3 are treated as failures; any other value falls through to the
            // success path.
            if (response.Value == -1) // error
            {
                await this.UIPopupAlert("ErrorOccurred", "PageCreateLoginError", "Okay");
                return;
            }
            else if (response.Value == -2) // username already in use
            {
                await this.UIPopupAlert("PageCreateUsernameNotAvailable", "PageCreateUsernameNotAvailableMessage", "Okay");
                return;
            }
            else if (response.Value == -3) // email already in use
            {
                await this.UIPopupAlert("PageCreateEmailUsed", "PageCreateEmailUsedMessage", "Okay");
                return;
            }

            // On success the entered username and password go into both the session and the saved
            // settings before the page closes.
            Settings.Current.Autologin = true;
            Settings.Current.AutologinProvider = ""; 
            Session.Current.Session = new bssUserSession
            {
                User = new bssUser()
                {
                    Username = this.Username,
                    Password = this.Password
                }
            };

            Settings.Current.Username = this.Username;
            Settings.Current.Password = this.Password;
            this.parent.Close_Clicked(null, null);
        }
        #endregion    
    }
}
