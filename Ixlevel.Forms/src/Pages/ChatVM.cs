/*
 * Keeps the chat for a single game. It loads the history from the server, merges incoming lines,
 * typing notices and uploaded photos, and sends the user's own lines back. OnInit shows a spinner
 * and sends a ChatGet request. The reply comes back through OnPackageReceived into ChatGet, which
 * merges it into the private _chatLines list and hides the spinner. Lines added later go through
 * ChatAddLine, and each one raises a change for ChatLines so the page rebinds. Each line is also
 * either sent to the server as "ChatAdd" or confirmed as "ChatRead". The opponent's typing notices
 * show an indicator that a one-second timer hides after a period of silence.
 */
using JalbeZo.Helpers;
using IxlevelShared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace Ixlevel.Forms.Pages
{
    class ChatVM : BaseViewModelIxlevel
    {
        /// <summary>
        /// The page that owns this view model: it supplies ScrollTo, the close handler and the
        /// size-change and typing events that the constructor subscribes to.
        /// </summary>
        ChatPage parent = null;
        private IxlevelShared.bssGame Game;

        public ICommand CmdAddLine { get; private set; }
        public ICommand CmdDebug { get; private set; }
        public ICommand CmdRight { get; private set; }
        public ICommand CmdTakePhoto { get; private set; }
        public ICommand CmdClickPhoto { get; private set; }

        /// <summary>
        /// The working list of lines. Every change goes through this list, and ChatLines is only
        /// ever a copy of it.
        /// </summary>
        List<bssChatLine> _chatLines = new List<bssChatLine>();
        /// <summary>
        /// Returns a fresh ObservableCollection copied from _chatLines on each read, so the view
        /// sees changes only after Propdate("ChatLines") makes it fetch the property again.
        /// </summary>
        public ObservableCollection<bssChatLine> ChatLines
        {
            get
            {
                Log.Current.WriteLine("Fetching binding : ChatLines");
                return new ObservableCollection<bssChatLine>(_chatLines);
            }
        }

        public string Title
        {
            get
            {
                return "Chat: " + Game.OpponentName;
            }
        }

        public string TextEntered { get; set; } = "";

        public string ChatIsTypingString
        {
            get
            {
                // Builds the indicator text from the opponent's name and the translated
                // "ChatIsTyping" text.
                return Game.OpponentName + " " + "ChatIsTyping".Translate();
            }
        }
        public bool IsChatIsTypingVisible { get; set; }
        /// <summary>
        /// Time of the most recent typing notice from the opponent, read by the timer in
        /// ChatIsTypingUI.
        /// </summary>
        DateTime isTypingLastPing;
        /// <summary>
        /// Seconds without a new typing notice before the indicator is hidden again.
        /// </summary>
        int isTypingTimeout = 10;

        bool ChatDisabled = false;
        /// <summary>
        /// Time of the last line placed in the chat. ChatGet sets it from the newest loaded line
        /// and ChatAddLine compares against it and then sets it to now, to decide whether to show a
        /// date.
        /// </summary>
        DateTime lastMessageDate;
        public ChatVM(ChatPage parentPage, bssGame game)
        {
            // Constructor
            parent = parentPage; // <== Assign parent
            Game = game; // <== store game

            CmdAddLine = new Command(async ctx =>
            {
                // IsCommandBusy drops repeated taps while a command is still running.
                if (IsCommandBusy == false)
                {
                    IsCommandBusy = true;

                    // The typed text goes out as the user's own line (isLeft false), with message
                    // id 0 and no image URL.
                    ChatAddLine(false, TextEntered, 0, "");
                    TextEntered = "";
                    Propdate("TextEntered");

                    // Moves the page's last-sent typing timestamp one day into the past after a
                    // line is sent.
                    parent.LastKeyboardPressedSent = DateTime.Now.AddDays(-1);

                    IsCommandBusy = false;
                }
            });


            // Debug cmd used on button on page - use to show last chatline, if problems with placement ...
            CmdDebug = new Command(async ctx => { parent.ScrollTo(_chatLines[ChatLines.Count - 1], false); });

            // The right-hand button closes the page through its own click handler.
            CmdRight = new Command(async ctx => { parent.Close_Clicked(null, null); });

            CmdClickPhoto = new Command(async ctx =>
            {
                if (IsCommandBusy == false)
                {
                    IsCommandBusy = true;

                    // The command parameter is the tapped chat line, so this cast expects a
                    // bssChatLine to be bound as the parameter.
                    bssChatLine chatline = (bssChatLine)ctx;

                    await UIPopupPhoto(chatline.ImageUrl, "ChatFull");

                    IsCommandBusy = false;
                }
            }
            );

            // Keeps the newest line in view when the entry box changes height. An empty chat is
            // skipped, because index Count - 1 would be -1.
            parent.OnChatSizeChanged += async () =>
            {
                // called by parent page, as EntryBox size has changed height wise
                // ========================================================================
                if (_chatLines.Count > 0)
                {
                    parent.ScrollTo(_chatLines[ChatLines.Count - 1], false);
                }
            };

            // The page raises this while the user types, and the handler forwards it to the server
            // as a typing notice.
            parent.OnChatIsTyping += Parent_OnChatIsTyping;


            string buttonsInfo = "";
            int buts = 1;
            CmdTakePhoto = new Command(async ctx =>
            {
                // The action sheet string is built fresh on each tap, with one
                // "key,translationKey;" pair per button. The key comes back as the answer.
                buttonsInfo = "";

                // The camera choice is offered only where the device can capture photos. Picking
                // an existing photo is always offered.
                if (MediaPicker.IsCaptureSupported)
                    buttonsInfo += "Camera,MediaTakeNewPhoto;";

                buttonsInfo += "Picker,MediaChooseExistingPhoto;";

                await UIPopupActionSheet("MediaInsertPhoto" /*title*/, "MediaUploadSource", buttonsInfo,
            async (string answer) =>
            {
                // Any other answer, such as a cancel, does nothing. A null photo result from
                // either picker is ignored inside UploadPhoto.
                if (answer.Equals("Camera"))
                {

                    var photo = await MediaPicker.CapturePhotoAsync();
                    await UploadPhoto(photo);
                }
                else if (answer.Equals("Picker"))
                {

                    var photo = await MediaPicker.PickPhotoAsync();
                    await UploadPhoto(photo);
                }

            }
            );

                buts++;
                if (buts > 5)
                    buts = 1;

            }
            );
        }

        private void Parent_OnChatIsTyping()
        {
            // Runs on a thread-pool task so the page's typing event is not held up by the socket
            // send. Any failure is only logged.
            Task t = Task.Run(async () =>
            {
                try
                {
                    await Ixlevel.Forms.Helpers.Socket.Current.SendPackageAsync(
                        new bssCommandPackage(Ixlevel.Forms.Helpers.Settings.Current.ProtocolVersion, "ChatIsTyping", new bssChatIsTyping
                        {
                            GameId = Game.GameId,
                            UserId = Session.Current.User.UserId,
                        })
                    );
                }
                catch (Exception ex)
                {
                    Log.Current.Exception(ex);
                }
            });

        }



        /// <summary>
        /// Copies the chosen photo into the cache and shrinks it to 1024 px wide as an 80-quality
        /// JPEG. It then posts that file over HTTP and, if the reply is not an error, adds the
        /// reply text as the image URL of a new own line.
        /// </summary>
        async Task UploadPhoto(FileResult photo)
        {
            if (photo != null)
            {
                Log.Current.WriteLine("Upload setting IsBusy = true");

                // The spinner has a 30-second timeout and is hidden on both the success path and
                // the exception path below.
                await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Uploading"), 30);

                string uploadResult = "";

                try
                {
                    // Source file on device
                    var photoOnDevice = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

                    // The picked file may only be readable as a stream, so it is first written to
                    // a real file that the image loader can open by path.
                    using (var stream = await photo.OpenReadAsync())
                    using (var newStream = File.Create(photoOnDevice))
                        await stream.CopyToAsync(newStream);

                    Log.Current.WriteLine("> image size BEFORE compression : " + new FileInfo(photoOnDevice).Length);

                    // Scales the image down to a width of 1024 pixels.
                    var newImg = FFImageLoading.ImageService.Instance.LoadFile(photoOnDevice).DownSample(width: 1024);
                
                
                    using var newStreamImageResized = await newImg.AsJPGStreamAsync(quality: 80);

                    // The resized copy gets a "resized_" prefix so it does not overwrite the raw
                    // copy written just before.
                    var newFileResized = Path.Combine(FileSystem.CacheDirectory, "resized_" + photo.FileName);
                
                    using (var newStream = File.Create(newFileResized))
                        await newStreamImageResized.CopyToAsync(newStream);

                    photoOnDevice = newFileResized;

                    Log.Current.WriteLine("photoOnDevice : " + photoOnDevice);

                    Log.Current.WriteLine("> image size AFTER compression : " + new FileInfo(photoOnDevice).Length);

                    Log.Current.WriteLine("Getting ready to upload image ...");
                    using WebClient client = new WebClient();

                    var results =
                        await client.UploadFileTaskAsync(Socket.Current.UploadChatUrl + "?GameId=" + Game.GameId.ToString(), photoOnDevice);

                    // The server's reply body is read as UTF-8 text. It is either an error string
                    // or the address of the stored image.
                    uploadResult = System.Text.Encoding.UTF8.GetString(results);

                    Log.Current.WriteLine("Image upload response : " + uploadResult);

                    Log.Current.WriteLine("Upload done - setting HideSpinnerUI()");
                    UIHideSpinner();

                    // A reply that starts with "ERROR" counts as a failed upload, and nothing is
                    // added to the chat.
                    if (uploadResult.StartsWith("ERROR"))
                    {
                        await UIPopupAlert("UploadError", "UploadErrorMessage", "Okay");
                        return;
                    }
                    else
                    {
                        // Success, so lets place a chatline on screen
                        ChatAddLine(false, "", 0, uploadResult);
                    }
                }
                catch (Exception ex)
                {
                    Log.Current.WriteLine("Upload exception - setting HideSpinnerUI()");
                    Log.Current.Exception(ex);

                    // On an exception the spinner is hidden, the upload error is shown and nothing
                    // is added to the chat.
                    UIHideSpinner();
                    await UIPopupAlert("UploadError", "UploadErrorMessage", "Okay");
                }

            }
        }


        #region IxlevelPage Functions - OnInit + OnPackageReceived
        // ===========================================================================
        public override async Task OnInit(bool reload)
        {
            // The spinner stays up until ChatGet handles the "ChatGetResponse" reply, or until the
            // 30-second timeout.
            await UIShowSpinner("SpinnerType.Default".Translate(), 30); // Timeout after 30 secs

            await Ixlevel.Forms.Helpers.Socket.Current.SendPackageAsync(
                new bssCommandPackage(Ixlevel.Forms.Helpers.Settings.Current.ProtocolVersion, "ChatGet", new bssUserRequest(Session.Current.User.UserId, Game.GameId))
            );
        }

        /// <summary>
        /// Sends each socket command to its handler. Each handler ignores packages whose GameId is
        /// not this game's.
        /// </summary>
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            // Calling base logs command out to debug
            base.OnPackageReceived(e);

            switch (e.Command)
            {
                case "ChatGetResponse":
                    ChatGet(e.Json);
                    break;

                case "ChatAddLine":
                    ChatAddLine(e.Json);
                    break;

                case "ChatIsTyping":
                    ChatIsTyping(e.Json);
                    break;

                case "PingResponse":
                    // A ping reply is only logged.
                    Log.Current.WriteLine(JsonConvert.DeserializeObject<bssStringResponse>(e.Json).Value, false);
                    break;

                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
                    break;
            }
        }

        #endregion



        protected void ChatIsTyping(string json)
        {
            try
            {
                bssChatIsTyping cit = JsonConvert.DeserializeObject<bssChatIsTyping>(json);

                // Typing notices for other games arrive on the same socket and are dropped here.
                if (cit.GameId == Game.GameId)
                {
                    ChatIsTypingUI(cit);
                }
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }
        }

        /// <summary>
        /// Records the notice time. If the indicator is hidden, it starts a one-second timer on the
        /// main thread and shows the indicator. Later notices only move isTypingLastPing forward.
        /// For example, with notices at 0 s and 6 s, the tick near 16 s sees 10 s of silence and
        /// hides the indicator.
        /// </summary>
        protected void ChatIsTypingUI(bssChatIsTyping cit)
        {
            try
            {
                isTypingLastPing = DateTime.Now;

                if (IsChatIsTypingVisible == false)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                        {
                            // Returning false stops the timer, so a timer whose indicator was
                            // already hidden elsewhere (for example by ChatAddLine) ends on its
                            // next tick.
                            if (IsChatIsTypingVisible == false)
                            {
                                Log.Current.WriteLine("ChatIsTyping is NOT VISIBLE - lets cancel timer");
                                return false;
                            }

                            Log.Current.WriteLine("ChatIsTyping timer tick ...");

                            // Tick. Hide once no ping has been received for isTypingTimeout seconds ...
                            if ((DateTime.Now - isTypingLastPing).TotalSeconds >= isTypingTimeout)
                            {
                                IsChatIsTypingVisible = false;
                                Propdate("IsChatIsTypingVisible");
                                return false;
                            }
                            return true;
                        });
                    });

                    Log.Current.WriteLine("ChatIsTyping is now VISIBLE");

                    // Set after the timer is scheduled on the main thread. By its first tick one
                    // second later the flag is true, so the timer keeps running.
                    IsChatIsTypingVisible = true;
                    Propdate("IsChatIsTypingVisible");
                }
                else
                {
                    Log.Current.WriteLine("ChatIsTyping is ALREADY visible");
                }

            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }
        }

        /// <summary>
        /// Handles the full history reply. It merges server messages into _chatLines by MessageId,
        /// then re-sorts and re-dates every line, rebinds and scrolls to the end. The spinner is
        /// hidden at the end even if parsing fails.
        /// </summary>
        async void ChatGet(string json)
        {
            try
            {
                bssChat chat = JsonConvert.DeserializeObject<bssChat>(json);

                if (chat.GameId != Game.GameId)
                {
                    // This is not for us ...
                    return;
                }

                // ==============================
                if (chat.UserId1Hidden || chat.UserId2Hidden)
                {
                    // Somebody wants to remove game :
                    await UIPopupAlert("GameFinished", "GameFinishedMessage", "Okay");

                    // Done, so disable chat ...
                    ChatDisabled = true;
                }
                // =================================

                if (chat.Messages != null)
                {

                    // Sorts by Created with the earlier time first, so lines are added oldest to
                    // newest.
                    chat.Messages.Sort(delegate (bssChatMessage m2, bssChatMessage m1)
                    {
                        return m2.Created.CompareTo(m1.Created);
                    });

                    foreach (bssChatMessage cm in chat.Messages)
                    {

                        // Lines already present by MessageId are skipped, so a repeated ChatGet
                        // does not duplicate history.
                        if (_chatLines.Find(l => l.MessageId == cm.MessageId) == null)
                        {
                            _chatLines.Add(new bssChatLine
                            {
                                isLeft = (cm.UserId.Equals(Ixlevel.Forms.Helpers.Session.Current.User.UserId) ? false : true),
                                Message = cm.Message,
                                Created = cm.Created,
                                MessageId = cm.MessageId,
                                ImageUrl = cm.ImageUrl
                            }
                            );
                        }
                    }

                    // Finally sort lines by date
                    _chatLines.Sort(delegate (bssChatLine m2, bssChatLine m1)
                    {
                        // A second sort is needed because lines added locally since the last load
                        // may sit between the newly merged server messages.
                        return m2.Created.CompareTo(m1.Created);
                    });


                    // Run trough all chatlines bool, so show diff date/times
                    lastMessageDate = DateTime.MinValue;
                    // ShowDate is set on a line when more than 20 minutes separate it from the
                    // line before. The first line always qualifies because the start is
                    // DateTime.MinValue. For example, lines at 10:00, 10:15 and 10:40 give true,
                    // false, true.
                    foreach (bssChatLine cl in _chatLines)
                    {
                        if ((cl.Created - lastMessageDate).TotalMinutes > 20)
                            cl.ShowDate = true;
                        else
                            cl.ShowDate = false;

                        lastMessageDate = cl.Created;
                    }


                    Propdate("ChatLines");

                    if (_chatLines.Count > 0)
                    {
                        // The index uses the count of a freshly built copy, which matches
                        // _chatLines at this point.
                        parent.ScrollTo(_chatLines[ChatLines.Count - 1], false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }

            UIHideSpinner();
        }


        /// <summary>
        /// A line pushed by the server for the other player. It is placed on the left with the
        /// server's message id, which also lets ChatAddLine skip it if it is already present.
        /// </summary>
        private void ChatAddLine(string json)
        {
            try
            {
                bssChatMessageAdd chatmessageadd = JsonConvert.DeserializeObject<bssChatMessageAdd>(json);

                if (chatmessageadd.GameId == Game.GameId)
                {
                    ChatAddLine((true), chatmessageadd.Message, chatmessageadd.MessageId, chatmessageadd.ImageUrl);
                }
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }

        }

        /// <summary>
        /// Adds one line, raises a change for ChatLines, scrolls to the end, then reports the line
        /// to the server. Own lines are sent as "ChatAdd". Left lines are acknowledged as
        /// "ChatRead" with their message id.
        /// </summary>
        public async void ChatAddLine(bool isLeft, string message, long messageId, string imageUrl)
        {
            try
            {
                
                // Is this chatline already placed ? // Messageid == 0 will always generate a new entry (used for those just typing both sides in apps)
                if (messageId > 0 && _chatLines.Find(l => l.MessageId == messageId) != null)
                {
                    // ChatLine does already exists ... bye bye !
                    Log.Current.WriteLine("Not adding chatline, as already in chat array ! Message : " + message);
                    return;
                }

                // Yeah, other wise hide chatisttying box
                if (IsChatIsTypingVisible && isLeft == true)
                {
                    IsChatIsTypingVisible = false;
                    Propdate("IsChatIsTypingVisible");
                }

                bool showDate = false;

                // Show date/time when more than 20 minutes have passed since the last message
                if ((DateTime.Now - lastMessageDate).TotalMinutes > 20)
                    showDate = true;

                lastMessageDate = DateTime.Now;

                // Add line
                _chatLines.Add(new bssChatLine { isLeft = isLeft, Message = message, Created = DateTime.Now, ShowDate = showDate, MessageId = messageId, ImageUrl = imageUrl });

                // Override message with placeholder text in case this is an image
                if (message.Equals("") && !imageUrl.Equals(""))
                    message = "ChatImage".Translate();

                Propdate("ChatLines");
                parent.ScrollTo(_chatLines[ChatLines.Count - 1], false);

                Log.Current.WriteLine("BEFORE sending line to server");

                if (isLeft == false)
                {
                    // The send is started without being awaited, so this method goes on and
                    // returns while the package is still being sent.
                    Ixlevel.Forms.Helpers.Socket.Current.SendPackageAsync(
                        new bssCommandPackage(Ixlevel.Forms.Helpers.Settings.Current.ProtocolVersion, "ChatAdd", new bssChatMessageAdd
                        {
                            UserId = Session.Current.User.UserId,
                            GameId = Game.GameId,
                            Message = message,
                            ImageUrl = imageUrl,
                        })
                    );
                }
                else
                {
                    Ixlevel.Forms.Helpers.Socket.Current.SendPackageAsync(
                        new bssCommandPackage(Ixlevel.Forms.Helpers.Settings.Current.ProtocolVersion, "ChatRead", new bssChatRead
                        {
                            GameId = Game.GameId,
                            UserId = Session.Current.User.UserId,
                            MessageId = messageId
                        })
                    );
                }

                Log.Current.WriteLine("AFTER sending line to server");
            }
            catch (Exception ex)
            {
                Log.Current.Exception(ex);
            }

        }


    }
}
