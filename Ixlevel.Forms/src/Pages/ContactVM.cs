/*
 * View model for a contact form that sends a support ticket over the socket and handles the reply
 * when it arrives. The create command checks the form, shows a spinner and sends a "SupportCreate"
 * package. The answer comes back later through OnPackageReceived, which hides the spinner and
 * shows a success or error alert. IsCommandBusy is shared between taps so that only one send runs
 * at a time.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using JalbeZo.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using JalbeZo.Controls;
using IxlevelShared;

namespace Ixlevel.Forms.Pages
{
    class ContactVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        ContactPage parent;
        public string Message { get; set; } = "";
        public string Subject { get; set; } = "";
        public ICommand CmdCreateTicket { get; private set; }
        public ICommand CmdRight { get; private set; }

        public List<string> LogLines { get; set; } = new List<string>();

        public string Version
        {
            get
            {
                return Util.Current.GetAppVersionAndBuild();
            }
        }

        public string Device
        {
            get
            {
                return Util.Current.GetDeviceModelAndOS();
            }
        }

        public String UserId
        {
            get
            {
                if (Session.Current.User != null)
                    return Session.Current.User.UserId.ToString();
                else
                    return "";
            }
        }

        private String _name = "";
        public String Name {
            get
            {
                // Reads fill in lazily from the session user while the backing field is empty, so
                // clearing the field makes the next read refill it. With no session user the value
                // stays "".
                if (_name.Equals(""))
                    _name = Session.Current.User == null ? "" : Session.Current.User.Name;
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        private String _email = "";
        public String Email
        {
            get
            {
                // Same lazy fill as Name: an empty backing field is refilled from the session user
                // on each read.
                if (_email.Equals(""))
                    _email = Session.Current.User == null ? "" : Session.Current.User.Email;
                return _email;
            }
            set
            {
                _email = value;
            }
        }

        public int LogLinesCount { get { return LogLines.Count; } }

        public ContactVM(ContactPage parentPage, bool showClose)
        {
            var title = (Title)parentPage.FindByName("TopTitle");
            // With showClose the back button is hidden. Otherwise the back button is shown and the
            // right button text is cleared.
            if (title != null)
            {
                if (showClose)
                {
                    title.HasBackButton = false;
                }
                else
                {
                    title.HasBackButton = true;
                    title.ButtonRightText = "";
                }
            }

            parent = parentPage;
            // Log lines are taken once here. This same list goes into the ticket and is what
            // LogLinesCount reports.
            LogLines = Log.Current.GetCurrentLoglines(3);

            CmdCreateTicket = new Command(async (ctx) =>
            {
                // This guard drops taps that arrive while an earlier send is still awaiting, so a
                // ticket is not sent twice.
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;
                    try
                    {
                        // Any empty field or a malformed email shows the error alert, and nothing
                        // is sent. Because Name and Email fall back to the session user, they only
                        // fail here when both the field and the user value are empty.
                        if (Name.Equals("") || Email.Equals("") || Subject.Equals("") || Message.Equals("") || !Util.Current.IsValidEmail(Email))
                        {
                            await UIPopupAlert("ErrorOccurred", "PageContactErrorMessage", "Okay");
                        }
                        else
                        {
                            await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Default"), 30);
            
                            // A missing session user is sent as user id 0.
                            var sup = new bssSupport(Session.Current.User == null ? 0 : Session.Current.User.UserId, 
                                Util.Current.GetDeviceModelAndOS(), Util.Current.GetAppVersionAndBuild(),
                                Subject, Message, Name, Email, LogLines, TicketStatus.Created);
                            // Only the send is awaited here. The spinner stays up until the
                            // "SupportCreateResponse" case in OnPackageReceived hides it.
                            await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "SupportCreate", sup));
                        }
                    }
                    catch (Exception)
                    {
                        // The spinner may already be showing, so it is hidden before the error
                        // alert.
                        await UIHideSpinner();
                        await UIPopupAlert("ErrorOccurred", "PageContactErrorMessage", "Okay");
                    }
                    IsCommandBusy = false;
                }
            });
            
            CmdRight = new Command(async (ctx) =>
            {
                parent.Close_Clicked(null, null);
            });
        }

        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);
            switch (e.Command)
            {
                case "SupportCreateResponse":
                    // A refused ticket keeps the form and shows the error alert; only a created one
                    // clears the form and shows the success alert.
                    bssBooleanResponse response = JsonConvert.DeserializeObject<bssBooleanResponse>(e.Json);
                    UIHideSpinner();
                    if (!response.Result)
                    {
                        UIPopupAlert("ErrorOccurred", "PageContactErrorMessage", "Okay");
                        break;
                    }

                    Subject = "";
                    Message = "";
                    Propdate("Message;Subject");

                    UIPopupAlert("PageContactSuccessTitle", "PageContactSuccessMessage", "Okay");
                    break;
                case "PingResponse":
                    bssStringResponse pingResponse = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    Log.Current.WriteLine(pingResponse.Value, false);
                    break;
                default:
                    // Commands this page has no case for are only logged.
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
                    break;
            }
        }
    }
}
