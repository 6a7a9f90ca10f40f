/*
 * View model for a help page that asks the server for the help document in the app language and
 * shows the reply. OnAppearing sends the request. The answer comes back through OnPackageReceived,
 * which stores it in HelpText; the setter raises a property update so the bound view refreshes.
 * The two visibility flags compare the translated "Language" value, so at most one of them is
 * true, and both are false for any other language.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using JalbeZo.Helpers;
using System.ComponentModel;
using Newtonsoft.Json;
using IxlevelShared;

namespace Ixlevel.Forms.Pages
{
    class HelpVM : BaseViewModelIxlevel, INotifyPropertyChanged
    {
        HelpPage parent;
        public ICommand CmdBasic { get; private set; }

        private string _helpText = "";
        public string HelpText
        {
            get
            {
                return _helpText;
            }
            set
            {
                _helpText = value;
                PropUpdate("HelpText");
            }
        }

        public bool HelpDanishIsVisible
        {
            get
            {
                if (!Translation.Current.GetTranslation("Language").Equals("Dansk"))
                    return false;
                return true;
            }
        }
        public bool HelpEnglishIsVisible
        {
            get
            {
                if (!Translation.Current.GetTranslation("Language").Equals("English"))
                    return false;
                return true;
            }
        }

        public HelpVM(HelpPage parentPage)
        {
            parent = parentPage;
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // The send is not awaited, so OnAppearing can return before the request is out. The
            // text arrives later in the "GetHelpDocumentResponse" case.
            Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "GetHelpDocument", Settings.Current.AppLanguageId));
        }

        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);
            switch (e.Command)
            {
                case "GetHelpDocumentResponse":
                    bssStringResponse helpDocument = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    // This goes through the setter, so the view is told about the new text before
                    // the spinner is hidden.
                    HelpText = helpDocument.Value;
                    UIHideSpinner();
                    break;
                case "PingResponse":
                    bssStringResponse pingResponse = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    Log.Current.WriteLine(pingResponse.Value, false);
                    break;
                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
                    break;
            }
        }
    }
}
