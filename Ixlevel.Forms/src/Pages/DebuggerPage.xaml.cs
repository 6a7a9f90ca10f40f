/*
 * Shows a debug log page whose view model loads log lines from Log.Current once at construction
 * and filters them by a search text. The page makes itself the view model's parent and passes
 * close button clicks on to subscribers through an event. Incoming packages are first handled by
 * the base view model, then login responses hide the spinner, ping replies are written to the log,
 * and any other command is logged as unhandled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using JalbeZo.Bases;
using JalbeZo.Helpers;
using Newtonsoft.Json;
using Ixlevel.Forms.Bases;
using IxlevelShared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebuggerPage : BaseContentPage
    {
        public DebuggerPage()
        {
            InitializeComponent();

            BindingContext = new DebuggerVM(this);
        }

        public event Action OnCloseClicked;
        public void Close_Clicked(object sender, EventArgs args)
        {
            // With no subscriber attached, the click is ignored.
            OnCloseClicked?.Invoke();
        }
    }

    class DebuggerVM : BaseViewModelIxlevel
    {
        DebuggerPage parent;
        /// <summary>
        /// Runs with the filter text as its parameter; null becomes empty, which shows all lines,
        /// and then a change for DebugLogLines is raised so bindings read the list again.
        /// </summary>
        public ICommand CmdFilter { get; private set; }

        string filter = "";
        /// <summary>
        /// Matching ignores case by lowercasing both sides, so a filter of "Ping" keeps "ping ok";
        /// an empty filter returns the stored list itself instead of a filtered copy.
        /// </summary>
        public List<string> DebugLogLines { get { if (filter.Equals("")) { return _debugLogLines; } else { return _debugLogLines.FindAll(s => s.ToLower().Contains(filter.ToLower())); }} }
        List<string> _debugLogLines = new List<string>();

        public DebuggerVM(DebuggerPage parentPage)
        {
            parent = parentPage;

            //cmd
            CmdFilter = new Command(async ctx => { filter = (string)ctx ?? ""; Propdate("DebugLogLines"); });

            //properties
            _debugLogLines = Log.Current.GetCurrentLoglines(1);
        }

        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);
            switch (e.Command)
            {
                case "UserLoginResponse":
                    UIHideSpinner();
                    break;
                case "PingResponse":
                    var rspPing = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    Log.Current.WriteLine(rspPing.Value, false);
                    break;
                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
                    break;
            }
        }
    }
}
