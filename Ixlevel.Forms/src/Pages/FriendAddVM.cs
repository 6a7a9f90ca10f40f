/*
 * View model for a friend search page. The search command sends a free-text search package over
 * the socket, and the reply arrives later through OnPackageReceived, which stores the found
 * friends and raises a change so the bound list reloads. IsCommandBusy stops the commands from
 * running again while one is still in progress. Tapping a result opens a page for that friend, and
 * the right command closes the parent page.
 */
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
    class FriendAddVM : Bases.BaseViewModelIxlevel
    {
        FriendAddPage parent;

        public ICommand CmdRight { get; private set; }
        public ICommand CmdSearch { get; private set; }
        public ICommand CmdFriendClicked { get; private set; }

        string _searchFilter = "";
        public string SearchFilter
        {
            get => _searchFilter;
            // Null is stored as an empty string, so the getter never returns null.
            set => _searchFilter = value!=null ? value : "";
        }

        List<bssFriend> _friends = new List<bssFriend>();
        public ObservableCollection<bssFriend> Friends
        {
            get
            {
                JalbeZo.Helpers.Log.Current.WriteLine("Fetching binding : Friends");
                // Each read copies _friends into a new collection, so the binding gets fresh items
                // after a change, and edits to the returned collection never reach _friends.
                return new ObservableCollection<bssFriend>(_friends);
            }
        }

        public string Title => "FriendsAdd".Translate();

        public string IsBusyText { get; set; } = "Venter";

        public FriendAddVM(FriendAddPage parentPage)
        {
            parent = parentPage;
            CmdSearch = new Command(async (ctx) => 
            { 
                // Calls made while a command is running are dropped. The flag is cleared only
                // after the awaited work finishes.
                if(!IsCommandBusy)
                {
                    IsCommandBusy = true;

                    string searchText = (string)ctx;
                    // Text shorter than three characters, such as "ab", only shows an alert, and
                    // nothing is sent.
                    if (searchText.Length < 3) await UIPopupAlert("PageFriendsSearchTitle", "PageFriendsSearch3Letters");
                    else
                    {
                        // The spinner stays visible until FriendSearchResponse hides it when the
                        // reply arrives.
                        UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Searching"), 30);

                        bssFriendSearch fs = new bssFriendSearch();
                        fs.UserId = Session.Current.User.UserId;
                        // The language tag goes before the lowercased text. For example, language
                        // id 2 and "Anna" give "[AppLanguageId:2]anna".
                        fs.SearchText = "[AppLanguageId:" + Settings.Current.AppLanguageId +"]" + searchText.ToLower();

                        // This only sends the request. Results come back separately as a
                        // "FriendSearchFreeResponse" package.
                        await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "FriendSearchFree", fs));
                    }

                    IsCommandBusy = false;
                }
            });

            CmdFriendClicked = new Command(async (ctx) =>
            {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;

                    var sel = ctx as ItemTappedEventArgs;
                    var friend = sel.Item as bssFriend;

                    // Taps on items that are not a bssFriend do nothing.
                    if (friend != null)
                    {
                        FriendShowPage page = new FriendShowPage(friend, true);
                        await parent.Navigation.PushAsync(page);
                    }

                    IsCommandBusy = false;
                }
            });
            CmdRight = new Command(async (ctx) =>
            {
                parent.Close_Clicked(null, null);
            });
        }

        public async override Task OnAppearing()
        {
            await base.OnAppearing();

            parent.SetSearchFocus();
        }

        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            base.OnPackageReceived(e);

            // The dispatch goes by command name, and names not listed here are only logged.
            switch (e.Command)
            {
                case "FriendSearchFreeResponse":
                    FriendSearchResponse(e.Json);
                    break;

                case "PingResponse":
                    JalbeZo.Helpers.Log.Current.WriteLine(Newtonsoft.Json.JsonConvert.DeserializeObject<bssStringResponse>(e.Json).Value, false);
                    break;

                default:
                    JalbeZo.Helpers.Log.Current.WriteLine("> no function called ... (cmd: "+e.Command+")");
                    break;
            }
        }

        /// <summary>
        /// The method is async void, so the catch block is the only place its failures are handled.
        /// It logs them and shows an error alert.
        /// </summary>
        async void FriendSearchResponse(string json)
        {
            var fc = Newtonsoft.Json.JsonConvert.DeserializeObject<bssFriendsCollection>(json);

            try
            {
                var friends = fc!=null ? fc.Friends : new List<bssFriend>();

                await UIHideSpinner();
                // An empty result leaves the earlier list in place and only shows an alert.
                if (fc.Friends.Count == 0) await UIPopupAlert("PageFriendsSearchEmptyResultTitle", "PageFriendsSearchEmptyResult"); 
                else
                {
                    this._friends = friends;
                    // Raising the change makes the binding read Friends again, and that read
                    // copies the new list.
                    PropUpdate("Friends");
                }
            }
            catch (Exception exp)
            {
                JalbeZo.Helpers.Log.Current.Exception(exp);
                await UIPopupAlert("PageFriendsSearchTitle", "PageFriendsSearchError");
            }
        }
    }
}
