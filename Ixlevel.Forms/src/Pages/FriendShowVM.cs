/*
 * A view model for a user profile page: it shows that user's stats, head-to-head record, score and
 * rank, and offers friend, block, photo, achievement and new-game actions. OnInit sends a
 * UserStats request over the shared Socket, and every reply comes back through OnPackageReceived,
 * which routes it by command name to a handler. Each handler deserializes the JSON, updates Stats,
 * Friend or Session.Current.Friends, and raises property changes so the bindings refresh. Commands
 * run only while IsCommandBusy is false, and clear it once the request is sent, not when the reply
 * arrives. LastCommand records which command started the pending request.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using JalbeZo.Helpers;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using NavigationSam;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using Ixlevel.Forms.Templates;
using Rg.Plugins.Popup.Services;
using Ixlevel.Forms.Extensions;
using IxlevelShared;

namespace Ixlevel.Forms.Pages
{    
    /// <summary>
    /// Every computed property below reads Stats and returns "" or false while Stats is null, so
    /// the page shows nothing until the first stats reply arrives.
    /// </summary>
    class FriendShowVM: BaseViewModelIxlevel
    {
        #region --- variables and properties ---

        /// <summary>
        /// The owning page, used to close the view and to push and pop modal pages.
        /// </summary>
        FriendShowPage parent;

        public ICommand CmdClickProfile     { get; private set; }
        public ICommand CmdNewGame          { get; private set; }

        public ICommand CmdFriendAdd        { get; private set; }
        public ICommand CmdFriendRemove     { get; private set; }

        public ICommand CmdBlockAdd         { get; private set; }
        public ICommand CmdBlockRemove      { get; private set; }

        public ICommand CmdAchievementClicked { get; private set; }
        
        public ICommand CmdRight            { get; private set; }

        /// <summary>
        /// Set only by a non-null UserStatsResponse; it is never reset to false here.
        /// </summary>
        bool HasFetchedData { get; set; } = false;

        public IxlevelShared.bssUserStats Stats { get; set; }
        /// <summary>
        /// The translated template has two placeholders: [number1] gets GamesWon and [number2] gets
        /// Games.
        /// </summary>
        public string StatsWonLost => Stats == null ? "" : Ixlevel.Forms.Extensions.Extension.Translate("PageProfileWonLost").Replace("[number1]", Stats.GamesWon.ToString()).Replace("[number2]", Stats.Games.ToString());

        /// <summary>
        /// When Stats is set, exactly one of StatsVisible and BlockedVisible is true, because a
        /// block in either direction switches to the blocked view.
        /// </summary>
        public bool StatsVisible => Stats != null && !Stats.IsBlockedByMe && !Stats.IsBlockedByThem;
        public bool BlockedVisible => Stats != null && (Stats.IsBlockedByMe || Stats.IsBlockedByThem);
        public bool DuoGamesVisible => Stats != null && Stats.DuoGamesTotal > 0;


        public string DuoGamesAgainst => Ixlevel.Forms.Extensions.Extension.Translate("PageProfileGamesAgainst") + " " + UtilIxlevel.Current.GetFirstName(Friend.Username, 100);        
        public string DuoGamesAgainstValue => Stats == null ? "" : Stats.DuoGamesTotal.ToString();

        public string DuoGamesWonByMe => Stats == null ? "" : Ixlevel.Forms.Extensions.Extension.Translate("PageProfileWonGames").Replace("[games]", Stats.DuoGamesWonByMe.ToString());
        /// <summary>
        /// Percentage of DuoGamesTotal, worked in double. Example: 3 of 8 gives 37.5, and
        /// Math.Round's default round-half-to-even turns that into "38%". When DuoGamesTotal is 0
        /// the double division gives NaN instead of throwing, and DuoGamesVisible is then false.
        /// </summary>
        public string DuoGamesWonByMeValue => Stats == null ? "" : Math.Round((double)Stats.DuoGamesWonByMe * 100 / Stats.DuoGamesTotal) + "%";
        public bool DuoGamesWonByMeVisible => Stats != null && Stats.DuoGamesWonByMe > 0;
        
        public string DuoGamesTied => Stats == null ? "" : Ixlevel.Forms.Extensions.Extension.Translate("PageProfileTiedGames").Replace("[games]", Stats.DuoGamesTied.ToString());
        public string DuoGamesTiedValue => Stats == null ? "" : Math.Round((double)Stats.DuoGamesTied * 100 / Stats.DuoGamesTotal) + "%";
        public bool DuoGamesTiedVisible => Stats != null && Stats.DuoGamesTied > 0;

        public string DuoGamesWonByThem => Stats == null ? "" : UtilIxlevel.Current.GetFirstName(Friend.Username, 100) + " " + Ixlevel.Forms.Extensions.Extension.Translate("PageProfileOpponentWins").Replace("[games]", Stats.DuoGamesWonByThem.ToString());
        public string DuoGamesWonByThemValue => Stats == null ? "" : Math.Round((double)Stats.DuoGamesWonByThem * 100 / Stats.DuoGamesTotal) + "%";
        public bool DuoGamesWonByThemVisible => Stats != null && Stats.DuoGamesWonByThem > 0;

        public string IxlevelScore => Stats == null ? "" : Ixlevel.Forms.Extensions.Extension.Translate("PageProfileIxlevelScore");
        /// <summary>
        /// Example: Stamina 12.3 formatted with "###0.#0" gives "12.30". A zero or negative score
        /// shows "-".
        /// </summary>
        public string IxlevelScoreValue => Stats == null ? "" : Stats.Stamina > 0 ? Stats.Stamina.ToString("###0.#0") : "-";

        public string LeaderboardRank => Stats == null ? "" : Ixlevel.Forms.Extensions.Extension.Translate("PageProfileRankPosition");
        /// <summary>
        /// A positive rank such as 42 shows as "#42". Zero or a negative rank shows "-".
        /// </summary>
        public string LeaderboardRankValue => Stats == null ? "" :  Stats.RankGlobal <= 0 ? "-" : !Stats.RankGlobal.ToString().Contains("-") ? "#" + Stats.RankGlobal.ToString() : Stats.RankGlobal.ToString().Replace("-", ">");

        /// <summary>
        /// Social action buttons stay hidden on one's own profile, where UserId equals the session
        /// user, and whenever a block exists in either direction.
        /// </summary>
        public bool IsVisibleNewGame          => Stats != null && Stats.UserId != Session.Current.User.UserId && !Stats.IsBlockedByMe && !Stats.IsBlockedByThem;
        public bool IsVisibleFriendAdd        => Stats != null && !Stats.IsFriend && Stats.UserId != Session.Current.User.UserId  && !Stats.IsBlockedByMe && !Stats.IsBlockedByThem;
        public bool IsVisibleFriendRemove     => Stats != null &&  Stats.IsFriend && Stats.UserId != Session.Current.User.UserId  && !Stats.IsBlockedByMe && !Stats.IsBlockedByThem;
        /// <summary>
        /// The block buttons check only IsBlockedByMe. A user can therefore still block or unblock
        /// someone who has also blocked them.
        /// </summary>
        public bool IsVisibleBlockAdd         => Stats != null && !Stats.IsBlockedByMe && Stats.UserId != Session.Current.User.UserId;
        public bool IsVisibleBlockRemove      => Stats != null &&  Stats.IsBlockedByMe && Stats.UserId != Session.Current.User.UserId;

        /// <summary>
        /// Replaced in the constructor, and again by UserStatsResponse with the server's
        /// FriendInformation.
        /// </summary>
        public IxlevelShared.bssFriend Friend { get; set; } = new IxlevelShared.bssFriend();

        /// <summary>
        /// Names the command whose request is pending, so a response handler can act on the
        /// context. OnAppearing clears it.
        /// </summary>
        string LastCommand = "";

        #endregion

        #region --- constructors ---

        /// <summary>
        /// When the profile shown is the session user's own, Friend is rebuilt from
        /// Session.Current.User so the page works on the live session data.
        /// </summary>
        public FriendShowVM(FriendShowPage parentPage, IxlevelShared.bssFriend friend)
        {
            parent = parentPage;
            Friend = friend;

            if (Friend.UserId == Session.Current.User.UserId)
            {
                Friend = Session.Current.User.ToFriend();
            }

            // --------------------------------------------------
            // CmdRight
            // --------------------------------------------------
            CmdRight = new Command(async (ctx) => {
                    // Closes through the page's own close handler, passing null sender and args.
                    parent.Close_Clicked(null, null);
            });

            // --------------------------------------------------
            // CmdClickProfile
            // --------------------------------------------------
            CmdClickProfile = new Command(async (ctx) => {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;
                    // The busy flag blocks re-entry only for as long as this call takes to run.
                    UIPopupPhoto(Friend.Photo, "ProfileFull");
                    IsCommandBusy = false;
                }
            });

            // --------------------------------------------------
            // CmdAchievementClicked
            // --------------------------------------------------
            CmdAchievementClicked = new Command(async (ctx) => {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;
                    // The command parameter is cast directly, so anything other than a
                    // bssAchievement throws InvalidCastException.
                    var popup = new PopupAchievement((bssAchievement) ctx, false);
                    await PopupNavigation.Instance.PushAsync(popup, true);

                    IsCommandBusy = false;
                }
            });

            // --------------------------------------------------
            // CmdNewGame
            // --------------------------------------------------
            CmdNewGame = new Command(async (ctx) => {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;

                    // The new-game page is built from the viewed user. Its close event pops the
                    // modal from the parent's navigation stack.
                    var page = new GameAddPage(new bssUser(Friend));
                    page.OnCloseClicked += async (mode) => {
                        await parent.Navigation.PopModalAsync();
                    };
                    await parent.PushModalSheetAsync(page);

                    IsCommandBusy = false;
                }
            });

            // --------------------------------------------------
            // CmdFriendAdd
            // --------------------------------------------------
            CmdFriendAdd = new Command(async (ctx) => {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;
                    // Recorded before sending, so FriendAddResponse can be matched with this
                    // action.
                    LastCommand = "CmdFriendAdd";

                    // The spinner stays up until FriendAddResponse calls UIHideSpinner.
                    UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Adding"), 30);
                    await Socket.Current.SendPackageAsync(new IxlevelShared.bssCommandPackage(Settings.Current.ProtocolVersion, "FriendAdd", new IxlevelShared.bssFriendAdd(Session.Current.User.UserId, Friend.UserId)));
                    IsCommandBusy = false;
                }
            });

            // --------------------------------------------------
            // CmdFriendRemove
            // --------------------------------------------------
            CmdFriendRemove = new Command(async (ctx) => {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;
                    LastCommand = "CmdFriendRemove";

                    UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Removing"), 30);
                    // The remove request reuses the bssFriendAdd payload with the same two user
                    // ids.
                    await Socket.Current.SendPackageAsync(new IxlevelShared.bssCommandPackage(Settings.Current.ProtocolVersion, "FriendRemove", new IxlevelShared.bssFriendAdd(Session.Current.User.UserId, Friend.UserId)));
                    IsCommandBusy = false;
                }
            });

            // --------------------------------------------------
            // CmdBlockAdd
            // --------------------------------------------------
            CmdBlockAdd = new Command(async (ctx) => {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;
                    LastCommand = "CmdBlockAdd";
                    
                    // This path needs Stats to be set, and the block button is visible only then.
                    // An existing friendship must be confirmed and removed first. Any non-zero
                    // alert result cancels the command and clears the busy flag.
                    if (Stats.IsFriend)
                    {          
                        if (await UIPopupAlert("PageProfileFriendshipRemoveTitle", "PageProfileFriendshipRemoveMessage", "Okay", "Cancel") != 0)
                        {
                            IsCommandBusy = false;
                            return;
                        }    
                        UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Adding"), 30);
                        var fa = new IxlevelShared.bssFriendAdd(Session.Current.User.UserId, Friend.UserId);
                        // FriendRemove and UserBlockedAdd go out one after another without waiting
                        // for FriendRemoveResponse, so both replies arrive while LastCommand is
                        // "CmdBlockAdd".
                        await Socket.Current.SendPackageAsync(new IxlevelShared.bssCommandPackage(Settings.Current.ProtocolVersion, "FriendRemove", fa));                        
                    }                                        
                    // Sent on both paths. When no friendship exists, no spinner is shown before
                    // this request.
                    await Socket.Current.SendPackageAsync(new IxlevelShared.bssCommandPackage(Settings.Current.ProtocolVersion, "UserBlockedAdd", new IxlevelShared.bssUserBlockedAdd(Session.Current.User.UserId, Friend.UserId, "")));
                    IsCommandBusy = false;
                }
            });

            // --------------------------------------------------
            // CmdBlockRemove
            // --------------------------------------------------
            CmdBlockRemove = new Command(async (ctx) => {
                if (!IsCommandBusy)
                {
                    IsCommandBusy = true;
                    LastCommand = "CmdBlockRemove";
                    await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Removing"), 30);
                    await Socket.Current.SendPackageAsync(new IxlevelShared.bssCommandPackage(Settings.Current.ProtocolVersion, "UserBlockedRemove", new IxlevelShared.bssUserBlockedRemove(Session.Current.User.UserId, Friend.UserId)));
                    IsCommandBusy = false;
                }
            });
        }

        #endregion

        #region --- overrides ---

        /// <summary>
        /// The reload flag is not used. The spinner is hidden only when UserStatsResponse gets a
        /// non-null result.
        /// </summary>
        public async override Task OnInit(bool reload)
        {
            await UIShowSpinner(Ixlevel.Forms.Extensions.Extension.Translate("SpinnerType.Default"), 30);
            
            // The request carries the session user and the viewed user, so the server can return
            // the per-pair block, friend and duo-game fields.
            await Socket.Current.SendPackageAsync(new IxlevelShared.bssCommandPackage(Settings.Current.ProtocolVersion, "UserStats", new IxlevelShared.bssUserStatsRequest(Session.Current.User.UserId, Friend.UserId)));
        }

        public async override Task OnAppearing()
        {
            await base.OnAppearing();
            
            // Clearing this when the page reappears keeps an old "CmdBlockAdd" from hiding
            // friend-removal errors later.
            LastCommand = "";
        }

        /// <summary>
        /// The base class handles the package first. Then the command name picks one handler, and
        /// unknown commands are only logged.
        /// </summary>
        public override void OnPackageReceived(bssPackageEventArgs e)
        {            
            base.OnPackageReceived(e);
            switch (e.Command) 
            {
                case ("UserStatsResponse"):             UserStatsResponse(e.Json);                              break;
                case ("FriendAddResponse"):             FriendAddResponse(e.Json);                              break;                
                case ("FriendRemoveResponse"):          FriendRemoveResponse(e.Json);                           break;                                
                case ("UserBlockedAddResponse"):        UserBlockedAddResponse(e.Json);                         break;                               
                case ("UserBlockedRemoveResponse"):     UserBlockedRemoveResponse(e.Json);                      break;                               
                // A ping reply is written to the log and changes no state.
                case ("PingResponse"):                  Log.Current.WriteLine(JsonConvert.DeserializeObject<IxlevelShared.bssStringResponse>(e.Json).Value);        break;                                                                           
                default:                                Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);      break;                                
            }
        }

        /// <summary>
        /// These handlers are async void, so their exceptions cannot reach OnPackageReceived. A
        /// UserId of -1 in the reply means the add failed.
        /// </summary>
        async void FriendAddResponse(string json)
        {
            var res = JsonConvert.DeserializeObject<IxlevelShared.bssFriend>(json);

            UIHideSpinner();

            if (res.UserId == -1)
            {
                await UIPopupAlert("ErrorOccurred", "PageFriendsAddError", "Okay");
            }
            else
            {
                // The friend is added to the session list only if no entry with the same UserId
                // exists yet, which prevents duplicates.
                if (Session.Current.Friends.Find(ff => ff.UserId == Friend.UserId) == null)
                {
                    Session.Current.Friends.Add(Friend);
                }

                // Only the two friend buttons depend on IsFriend here, so just those are refreshed
                // rather than calling UpdateUI.
                Stats.IsFriend = true;
                PropUpdate("IsVisibleFriendAdd;IsVisibleFriendRemove");
            }
        }
        
        async void FriendRemoveResponse(string json)
        {
            var res = JsonConvert.DeserializeObject<IxlevelShared.bssBooleanResponse>(json);

            UIHideSpinner();

            if (res.Result == false)
            {
                // When removal is the first step of a block, a failure shows no alert, because the
                // block reply brings its own alert.
                if (!LastCommand.Equals("CmdBlockAdd"))
                {
                    await UIPopupAlert("ErrorOccurred", "PageBlockedRemoveFriendError", "Okay");
                }
            }
            else
            {
                // The session list is searched by UserId. When nothing matches, the list is left
                // as it is.
                if (Session.Current.Friends.Find(f => f.UserId == Friend.UserId) != null)
                {
                    Session.Current.Friends.Remove(Session.Current.Friends.Find(f => f.UserId == Friend.UserId));
                }

                // UpdateUI is needed here because the removal can be part of a block flow that
                // changes other visibility flags.
                Stats.IsFriend = false;
                UpdateUI();                
            }
        }

        async void UserBlockedAddResponse(string json)
        {
            var res = JsonConvert.DeserializeObject<IxlevelShared.bssBooleanResponse>(json);            

            UIHideSpinner();

            if (res.Result == false)
            {
                // An empty Reason gives the generic failure alert. A Reason starting with
                // "blocked-max-message;" is read as ';'-separated fields. Any other Reason is
                // shown as given.
                if (res.Reason.Equals(""))
                {
                    await UIPopupAlert("BlockedProfiles", "PageBlockedAddError", "Okay");
                }
                else if (res.Reason.StartsWith("blocked-max-message;"))
                {
                    if (!Session.Current.User.IsVIP)
                    {
                        // Example: "blocked-max-message;10;10;x;5" gives count "10" from field 1,
                        // max "10" from field 2, and plus "5" from field 4. Field 3 is not read.
                        // This branch needs at least five fields.
                        var arr = res.Reason.Split(';');                        
                        var message = Ixlevel.Forms.Extensions.Extension.Translate("BlockedMaxMessageFree").Replace("<blocked-count>", arr[1]).Replace("<blocked-max>", res.Reason.Split(';')[2]).Replace("<blocked-plus>", res.Reason.Split(';')[4]).Replace("<br>", Environment.NewLine);
                        await UIPopupAlert("BlockedProfiles", "!" + message, "Okay");
                    }
                    else
                    {
                        // For VIP users the message uses only the count and max fields, so three
                        // fields are enough.
                        var message = Ixlevel.Forms.Extensions.Extension.Translate("BlockedMaxMessage").Replace("<blocked-count>", res.Reason.Split(';')[1]).Replace("<blocked-max>", res.Reason.Split(';')[2]).Replace("<br>", Environment.NewLine);
                        await UIPopupAlert("BlockedProfiles", "!" + message, "Okay");
                    }
                }
                else
                {
                    await UIPopupAlert("BlockedProfiles", res.Reason, "Okay");
                }
            }
            else
            {
                await UIPopupAlert("BlockedProfiles", "PageBlockedAddSuccess", "Okay");

                // Setting IsBlockedByMe and refreshing all properties hides the stats, friend and
                // new-game buttons, and shows the blocked view and the unblock button.
                Stats.IsBlockedByMe = true;
                UpdateUI();
            }
        }

        async void UserBlockedRemoveResponse(string json)
        {
            var res = JsonConvert.DeserializeObject<IxlevelShared.bssBooleanResponse>(json);

            UIHideSpinner();

            if (res.Result == false)
            {
                await UIPopupAlert("ErrorOccurred", "PageBlockedRemoveError", "Okay");
            }
            else
            {
                await UIPopupAlert("BlockedProfiles", "PageBlockedRemoveSuccess", "Okay");

                // Clearing the flag brings back the stats and action buttons, unless the other
                // user also blocks this one.
                Stats.IsBlockedByMe = false;
                UpdateUI();
            }
        }

        void UserStatsResponse(string json)
        {
            // When the reply deserializes to null, nothing changes and the spinner from OnInit
            // stays visible.
            var res = JsonConvert.DeserializeObject<IxlevelShared.bssUserStats>(json);            

            if (res != null)
            {
                HasFetchedData = true;
                Stats = res;
                // Friend is replaced with the server's copy, so later commands and name strings
                // use its UserId and Username.
                Friend = res.FriendInformation;
                UpdateUI();
                UIHideSpinner();
            }
        }

        void UpdateUI()
        {
            // PropUpdate takes ';'-separated property names. Each name must match a property
            // exactly, or bindings to that property will not refresh.
            PropUpdate("HasFetchedData;Friend;Stats;StatsWonLost;StatsVisible;BlockedVisible;IsVisibleNewGame;IsVisibleFriendAdd;IsVisibleFriendRemove;IsVisibleBlockAdd;IsVisibleBlockRemove");
            PropUpdate("DuoGamesVisible;DuoGamesAgainst;DuoGamesAgainstValue;DuoGamesWonByMe;DuoGamesWonByMeValue;DuoGamesWonByMeVisible;DuoGamesTied;DuoGamesTiedValue;DuoGamesTiedVisible;DuoGamesWonByThem;DuoGamesWonByThemValue;DuoGamesWonByThemVisible;IxlevelScore;IxlevelScoreValue;LeaderboardRank;LeaderboardRankValue;");
        }

        #endregion
    }
}
