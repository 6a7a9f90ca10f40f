/*
 * Backs the profile edit page by keeping editable copies of the session user's fields and sending
 * changes to the server as command packages over the shared socket. The changes are applied
 * locally only when the matching response arrives. CmdUpdateProfile sends a SocialLoginUpdate.
 * CmdUploadRemove either clears the photo, or resizes and uploads a new one over HTTP and then
 * sends a UserUpdatePhoto. OnPackageReceived routes server replies to handlers that hide the
 * spinner, write confirmed values into Session.Current.User and copy the user's name and photo
 * into the cached games. PhotoFilename carries the pending photo name from the request to its
 * confirmation.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using JalbeZo.Helpers;
using FFImageLoading;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    /// <summary>
    /// Uses IsCommandBusy from the base view model so that a second tap is ignored while a command
    /// is still running.
    /// </summary>
    class ProfileEditVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        private ProfileEditPage parent;
        public  ICommand CmdUpdateProfile { get; private set; }
        public  ICommand CmdUploadRemove { get; private set; }

        /// <summary>
        /// These fields are seeded once from the session user when the view model is built. The
        /// session is overwritten only in SocialLoginUpdateResponse, after the server reports
        /// success.
        /// </summary>
        public string Name { get; set; } = Session.Current.User.Name;
        public string Location { get; set; } = Session.Current.User.Location;
        public string Description { get; set; } = Session.Current.User.Description;
        public string Username { get; set; } = Session.Current.User.Username;
        public string Password { get; set; } = Session.Current.User.Password;
        /// <summary>
        /// Seeded with the stored password, so a form whose password fields are left untouched
        /// passes the match check in CmdUpdateProfile.
        /// </summary>
        public string PasswordRepeat { get; set; } = Session.Current.User.Password;
        public string Email { get; set; } = Session.Current.User.Email;
        /// <summary>
        /// Name and photo editing depend on the account having a FacebookId of 0.
        /// </summary>
        public bool IsNameEnabled { get { return Session.Current.User.FacebookId == 0; } }
        public bool HasPhoto { get { return !Session.Current.User.Photo.Equals(""); } }
        public string Photo { get { return Session.Current.User.Photo; } }
        public bool IsPhotoEnabled { get { return Session.Current.User.FacebookId == 0; } }
        public bool IsPhotoUploadPossible { get { return Session.Current.User.FacebookId == 0; } }
        /// <summary>
        /// True only when the account has no Facebook, Apple or Google id. It decides whether
        /// credentials are checked, sent and stored locally.
        /// </summary>
        public bool HasLoginInfo { get { return (Session.Current.User.FacebookId == 0 && Session.Current.User.AppleId.Equals("") && Session.Current.User.GoogleId.Equals(""));  } }
        /// <summary>
        /// Holds the photo name awaiting server confirmation. It is set to the upload response, or
        /// to "" for a removal, and UserUpdatePhotoResponse copies it into the session.
        /// </summary>
        private string PhotoFilename = ""; 

        public ProfileEditVM(ProfileEditPage parentPage)
        {
            parent = parentPage;
            CmdUpdateProfile = new Command(async ctx =>
            {
                if (IsCommandBusy == false)
                {
                    IsCommandBusy = true;
                    // Accounts without login info send only name, location and description, with
                    // no field check and no spinner.
                    if (HasLoginInfo == false)
                    {
                        bssSocialLoginUpdate loginUpdate = new bssSocialLoginUpdate(Session.Current.User.UserId,
                                                                                Name, Location, Description);
                        await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion,
                                                                                    "SocialLoginUpdate",
                                                                                    loginUpdate));
                    }
                    else
                    {
                        // All four credential fields must be non-empty. If any is empty, an alert
                        // is shown and nothing is sent.
                        if (Email.Equals("") || Username.Equals("") || Password.Equals("") || PasswordRepeat.Equals(""))
                        {
                            await UIPopupAlert("ErrorOccurred", "PageProfileEditFieldsNotCorrect",
                                                                "Okay");
                        }
                        else
                        {
                            if (Password.Equals(PasswordRepeat) == false)
                            {
                                await UIPopupAlert("PageProfileEditPasswordDiffer", "PageProfileEditPasswordDifferMessage",
                                                                                    "Okay");
                            }
                            else
                            {
                                // The spinner stays up until OnPackageReceived gets one of the
                                // update responses and hides it.
                                await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Saving"), 30);
                                // Only the package carries a lowercased email.
                                // SocialLoginUpdateResponse later stores Email in the session as
                                // typed.
                                bssSocialLoginUpdate loginUpdate = new bssSocialLoginUpdate(Session.Current.User.UserId,
                                                                                       Username, Password,
                                                                                       Email.ToLower(), Name,
                                                                                       Location, Description);
                                await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion,
                                                                                            "SocialLoginUpdate",
                                                                                            loginUpdate));
                            }
                        }
                    }
                    // Reset after the send and any alert have been awaited, so the next tap is
                    // accepted.
                    IsCommandBusy = false;
                }
            });

            CmdUploadRemove = new Command(async ctx =>
            {
                if (IsCommandBusy == false)
                {
                    IsCommandBusy = true;

                    // Each entry has the form "answer,label;", and the callback compares against
                    // the answer part. With a photo present and capture supported, the list reads
                    // "Remove,MediaRemoveExistingPhoto;Camera,MediaTakeNewPhoto;Picker,MediaChooseExistingPhoto;".
                    // Picker is always offered.
                    string buttonList = "";
                    if (HasPhoto)
                    {
                        buttonList += "Remove,MediaRemoveExistingPhoto;";
                    }
                    if (MediaPicker.IsCaptureSupported)
                    {
                        buttonList += "Camera,MediaTakeNewPhoto;";
                    }
                    buttonList += "Picker,MediaChooseExistingPhoto;";

                    await UIPopupActionSheet("PleaseChoose", "MediaChooseMessage",
                                             buttonList,
                                        async answer =>
                                        {
                                            if (answer.Equals("Remove"))
                                            {
                                                // The removal goes ahead only when the confirmation
                                                // alert returns 0.
                                                if (await UIPopupAlert("PageProfileEditUseAreSure", "PageProfileEditUseAreSureRemovePicture",
                                                                      "Yes", "No") == 0)
                                                {
                                                    await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Default"), 30);
                                                    // Clearing PhotoFilename makes a successful
                                                    // UserUpdatePhotoResponse store an empty photo in
                                                    // the session, which turns HasPhoto false.
                                                    PhotoFilename = "";
                                                    // A removal is sent as a photo update with an empty
                                                    // file name.
                                                    bssUserUpdatePhoto photoUpdate = new bssUserUpdatePhoto(Session.Current.User.UserId, "", Settings.Current.DeviceUdid);
                                                    await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "UserUpdatePhoto", photoUpdate));
                                                }
                                            }
                                            else if (answer.Equals("Camera"))
                                            {
                                                // UploadPhoto returns at once when the capture or
                                                // pick result is null.
                                                var photoResult = await MediaPicker.CapturePhotoAsync();
                                                await UploadPhoto(photoResult);
                                            }
                                            else if (answer.Equals("Picker"))
                                            {
                                                var photoResult = await MediaPicker.PickPhotoAsync();
                                                await UploadPhoto(photoResult);
                                            }
                                        });
                    IsCommandBusy = false;

                }
            });
        }

        /// <summary>
        /// Saves a captured image to disk if needed, then downsamples and uploads it. When the
        /// server answers with a file name, it asks the server to set that name as the user's
        /// photo. The session changes later, in UserUpdatePhotoResponse. Any exception inside the
        /// try hides the spinner and shows the upload error alert.
        /// </summary>
        private async Task UploadPhoto(FileResult fr )
        {
            if (fr == null)
            {
                return;
            }

            UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Uploading"), 30);

            string response = "";
            try
            {
                string photoOnDevice = fr.FullPath;

                Log.Current.WriteLine("photoOnDevice : " + photoOnDevice);

                // A result whose FullPath equals its FileName is treated as a captured image. It
                // is first copied into the cache directory so that a real file path exists for
                // loading and resizing.
                if (fr.FullPath.Equals(fr.FileName))
                {
                    Log.Current.WriteLine("This is a CAPTURED image - lets save it locally before upload ...");

                    string newFile = System.IO.Path.Combine(FileSystem.CacheDirectory, fr.FileName);
                    using (var stream = await fr.OpenReadAsync())
                    using (var newStream = System.IO.File.Create(newFile))
                    {
                        await stream.CopyToAsync(newStream);
                    }
                    photoOnDevice = newFile;
                    Log.Current.WriteLine("Saved filename (new) : " + photoOnDevice);
                }
                else
                {
                    Log.Current.WriteLine("This is a PICKED image!");
                }

                // Size before compression is logged for comparison with the resized file.
                System.IO.FileInfo fi = new System.IO.FileInfo(photoOnDevice);
                Log.Current.WriteLine("> image size BEFORE compression : " + fi.Length.ToString());

                /// Resize file to fit app quality requirements
                using System.IO.Stream resizedStream = await ImageService.Instance.LoadFile(photoOnDevice)
                                       .DownSample(width: 1024)
                                       .AsJPGStreamAsync(quality: 80);

                // The image is downsampled to 1024 pixels wide and re-encoded as JPEG at quality
                // 80. The result is written into the cache with a "resized_" prefix, and that file
                // is the one uploaded.
                string newFileResized = System.IO.Path.Combine(FileSystem.CacheDirectory, "resized_" + fr.FileName);
                using (var newStream = System.IO.File.Create(newFileResized))
                {
                    await resizedStream.CopyToAsync(newStream);
                }
                photoOnDevice = newFileResized;

                Log.Current.WriteLine("photoOnDevice : " + photoOnDevice);
                fi = new System.IO.FileInfo(photoOnDevice);
                Log.Current.WriteLine("> image size AFTER compression : " + fi.Length.ToString());


                Log.Current.WriteLine("Getting ready to upload image ...");

                using WebClient webClient = new WebClient();
                /// cannot use https as long as it uses selfsigned certificates!
                Byte[] responseBytes = await webClient.UploadFileTaskAsync(new Uri(Socket.Current.UploadPhotoUrl), photoOnDevice);
                // The body is read as UTF-8 text. It is either an error string starting with
                // "ERROR" (a case-sensitive current-culture check) or the stored file name.
                response = System.Text.Encoding.UTF8.GetString(responseBytes);
                Log.Current.WriteLine("Image upload response : " + response);

                Log.Current.WriteLine("Upload done - setting HideSpinnerUI()");
                // The spinner is hidden before the body is checked, so both outcomes leave the
                // page usable.
                UIHideSpinner();

                if (response.StartsWith("ERROR", StringComparison.CurrentCulture))
                {
                    await UIPopupAlert("UploadError", "UploadErrorMessage",
                                         "Okay");
                }
                else
                {
                    // The returned name is kept until the server confirms the photo update. Photo
                    // reads from the session, so the displayed value stays the same until then.
                    PhotoFilename = response;
                    Propdate("Photo");

                    bssUserUpdatePhoto photoUpdate = new bssUserUpdatePhoto(Session.Current.User.UserId, response, Settings.Current.DeviceUdid);
                    await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "UserUpdatePhoto", photoUpdate));
                }
            }
            catch (Exception ex)
            {
                // Any failure in reading, resizing or uploading ends here. The spinner is hidden
                // and one generic upload alert is shown.
                Log.Current.WriteLine("Upload exception - setting HideSpinnerUI()");
                Log.Current.Exception(ex);
                UIHideSpinner();
                await UIPopupAlert("UploadError", "UploadErrorMessage",
                                     "Okay");
            }
        }

        /// <summary>
        /// Base handling runs first, then the command name picks a handler. Each of the three
        /// update responses hides the spinner before its handler runs. PingResponse only logs its
        /// value, and unknown commands are just logged.
        /// </summary>
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);

            switch (e.Command)
            {
                case "UserUpdateResponse":
                    UIHideSpinner();
                    UserUpdateResponse(e.Json);
                    break;
                case "UserUpdatePhotoResponse":
                    UIHideSpinner();
                    UserUpdatePhotoResponse(e.Json);
                    break;
                case "SocialLoginUpdateResponse":
                    UIHideSpinner();
                    SocialLoginUpdateResponse(e.Json);
                    break;
                case "PingResponse":
                    bssStringResponse pingResponse = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    Log.Current.WriteLine(pingResponse.Value, false);
                    break;
                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
                    break;
            }
        }

        /// <summary>
        /// Handles the reply to both forms of SocialLoginUpdate sent by CmdUpdateProfile.
        /// </summary>
        public async void SocialLoginUpdateResponse(string json)
        {
            bssSocialLoginUpdateResponse response = JsonConvert.DeserializeObject<bssSocialLoginUpdateResponse>(json);

            if (response.IsSuccess == true)
            {
                // Name, location and description are always copied. Credentials are copied only
                // for username/password accounts.
                Session.Current.User.Name = Name;
                Session.Current.User.Location = Location;
                Session.Current.User.Description = Description;
                if (HasLoginInfo)
                {
                    Session.Current.User.Username = Username;
                    Session.Current.User.Password = Password;
                    Session.Current.User.Email = Email;
                    // Settings receives the new username and password as well, so the stored login
                    // matches what the server accepted.
                    Settings.Current.Username = Username;
                    Settings.Current.Password = Password;
                }
                // Runs after the session is updated so that the cached games pick up the new name.
                PropagateCurrentUserChangesToLocalData();

                await UIPopupAlert("PageProfileEditUpdated", "PageProfileEditUpdatedMessage",
                                    "Okay");
            }
            else
            {
                // A failed reply either carries its own popup, which is shown as is, or falls back
                // to a generic error alert.
                if (response.HasPopup)
                {
                    await UIPopupAlert(response.Popup);
                }
                else
                {
                    await UIPopupAlert("ErrorOccurred", "PageProfileEditUnknownError",
                                       "Okay");
                }
            }
        }

        /// <summary>
        /// Only failures are acted on. With Result false, a Value of 0, -1, -2, -3 or -4 each shows
        /// its own alert. Result true, or any other Value, shows nothing.
        /// </summary>
        public async void UserUpdateResponse(string json)
        {
            bssBooleanResponse response = JsonConvert.DeserializeObject<bssBooleanResponse>(json);

            if (response.Result == false)
            {
                if (response.Value == 0)
                {
                    await UIPopupAlert("PageProfileEditLoginError", "PageProfileEditLoginErrorMessage",
                                        "Okay");
                }
                else if (response.Value == -1)
                {
                    await UIPopupAlert("LoginWrong", "LoginWrongMessage",
                                        "Okay");
                }
                else if (response.Value == -2)
                {
                    await UIPopupAlert("PageCreateUsernameNotAvailable", "PageCreateUsernameNotAvailableMessage",
                                        "Okay");
                }
                else if (response.Value == -3)
                {
                    await UIPopupAlert("PageCreateEmailUsed", "PageCreateEmailUsedMessage",
                                        "Okay");
                }
                else if (response.Value == -4)
                {
                    await UIPopupAlert("UserNotFound", "UserNotFoundMessage",
                                        "Okay");
                }
            }
        }

        public async void UserUpdatePhotoResponse(string json)
        {
            bssBooleanResponse response = JsonConvert.DeserializeObject<bssBooleanResponse>(json);
            // On success the pending PhotoFilename becomes the session photo. Either the uploaded
            // name or "" after a removal.
            if (response.Result == true)
            {
                Session.Current.User.Photo = PhotoFilename;
                /// Update all games locally
                PropagateCurrentUserChangesToLocalData();

                // Raised after the session is updated, so the Photo getter now returns the new
                // value.
                Propdate("Photo");
            }
            else
            {
                await UIPopupAlert("UploadError", "UploadErrorMessage",
                                    "Okay");
            }
        }

        /// <summary>
        /// Copies the session user's current name and photo into every cached game while holding a
        /// lock on the games collection. A game whose UserId1 equals the user's id gets the first
        /// player's fields updated. Every other game gets the second player's fields updated.
        /// </summary>
        private void PropagateCurrentUserChangesToLocalData()
        {
            lock (Session.Current.Games)
            {
                long currentUserId = Session.Current.User.UserId;
                string currentUserName = Session.Current.User.Name;
                string currentUserPhoto = Session.Current.User.Photo;

                foreach (bssGame game in Session.Current.Games)
                {
                    if (game.UserId1 == currentUserId)
                    {
                        game.UserName1 = currentUserName;
                        game.UserPhoto1 = currentUserPhoto;
                    }
                    else
                    {
                        game.UserName2 = currentUserName;
                        game.UserPhoto2 = currentUserPhoto;
                    }
                }
            }
        }
    }
}
