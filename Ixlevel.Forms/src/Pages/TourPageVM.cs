/*
 * Backs the tournament list page. It asks the server for tournaments over the shared socket, keeps
 * the reply in Session.Current.Tournements, and rebuilds TournementGroups from that list into
 * active, upcoming and expired sections. The commands turn taps into TournementJoin,
 * TournementCancel and GetTournements packages and push play or shop pages onto the parent page's
 * navigation stack. Replies arrive later through OnPackageReceived, which sends each command name
 * to a handler that patches the session list and rebuilds the groups. A play-now join spans both
 * halves: the command stores the tournament id in two fields, and the join response reads them and
 * clears them to open the play page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Runtime.CompilerServices;

using JalbeZo.Helpers;

using Xamarin.Forms;

using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Extensions;

using IxlevelShared;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Ixlevel.Forms.Pages
{
    /// <summary>
    /// Needs its TourPage for navigation and closing. It keeps no tournament data of its own apart
    /// from the grouped view, because the list itself lives in Session.Current.
    /// </summary>
    public class TourPageVM : BaseViewModelIxlevel
    {
        private bool _isRefreshing;
        /// <summary>
        /// The page whose Navigation stack receives every pushed page and whose Close_Clicked
        /// handles CmdRight.
        /// </summary>
        private TourPage parent;
        /// <summary>
        /// The play page opened most recently. Each open replaces it, and its close handler pops it
        /// from the parent's stack.
        /// </summary>
        private TourPlayPage tourPlayPage;
        /// <summary>
        /// Only CmdPlayNow sets this, just before sending TournementJoin. TournementJoinResponse
        /// reads it to choose between opening the play page and showing the reserved message, and
        /// clears it after a launch or on failure.
        /// </summary>
        private bool LaunchTournementAfterJoinSuccess;
        /// <summary>
        /// The tournament to open once the join succeeds. It is reset to 0 after the launch.
        /// </summary>
        private int LaunchTournementId;
        public ICommand CmdRight { get; private set; }
        public ICommand CmdDebug { get; private set; }
        public ICommand CmdPlayNow { get; private set; }
        public ICommand CmdReserve { get; private set; }
        public ICommand CmdCancel { get; private set; }
        public ICommand CmdNotify { get; private set; }
        public ICommand CmdResult { get; private set; }
        public ICommand CmdPullToRefresh { get; private set; }
        public ICommand CmdTournementClicked { get; private set; }

        public bssTournement ClickedTournement { get; set; }


        /// <summary>
        /// Bound to the list's pull-to-refresh state. CmdPullToRefresh sets it and
        /// GetTournementsResponse clears it, and each change raises notification.
        /// </summary>
        public bool IsRefreshing {
            get {
                return this._isRefreshing;
            }
            set {
                this._isRefreshing = value;
                PropUpdate("IsRefreshing");
            }
        }

        /// <summary>
        /// The grouped source bound to the list. UpdateTournementGroups clears and refills this
        /// same instance, so the binding never has to switch to a new collection.
        /// </summary>
        public ObservableCollection<bssGroupedTournement> TournementGroups { get; set; } = new ObservableCollection<bssGroupedTournement>();

        public TourPageVM(TourPage parentPage)
        {
            this.parent = parentPage;

            // Closing is handed to the page's own handler, with no sender and no event args.
            CmdRight = new Command((ctx) => {
                this.parent.Close_Clicked(null, null);
            });

            CmdDebug = new Command((ctx) =>
            {
                // Rebuilds the groups from the current session list without asking the server.
                this.UpdateTournementGroupsAndListView();
            });

            // A join goes out as a TournementJoin package. Nothing changes locally until
            // TournementJoinResponse arrives.
            CmdPlayNow = new Command(async (ctx) =>
            {
                // The parameter may arrive as a string or, from CmdTournementClicked, as an int.
                // In both cases it goes through ToString and int.Parse, so a non-numeric parameter
                // throws here.
                int tournementId = int.Parse(ctx.ToString());

                var t = Session.Current.Tournements.Find(tr => tr.TournementId == tournementId);

                // A user who is already a player opens the play page at once. Otherwise, with
                // EntryTokens 10, a balance of 4 leads to the shop offer, a balance of 12 leads to
                // the fee prompt, and EntryTokens 0 sends the join with no prompt.
                if (t.PlayerIds.Contains(Session.Current.User.UserId))
                {
                    tourPlayPage = new TourPlayPage(tournementId);
                    tourPlayPage.OnCloseClicked += async () =>
                    {
                        await parent.Navigation.PopAsync();
                    };
                    await parent.Navigation.PushAsync(tourPlayPage);
                }
                else if (t.EntryTokens > 0 && Session.Current.User.Tokens < t.EntryTokens)
                {
                    int answer = await this.UIPopupAlert("TournementTokensNotEnoughTitle", 
                                            "!" + "TournementTokensNotEnoughMessage".Translate().Replace("<tokens>", t.EntryTokens.ToString()),
                                            "Yes",
                                            "No");
                    // Index 0 is the first button, Yes, so only that answer opens the shop. This
                    // branch sends no join.
                    if (answer.Equals(0))
                    {
                        var page = new ShopPage();
                        page.OnCloseClicked += async () => await parent.Navigation.PopAsync();
                        await parent.Navigation.PushAsync(page);
                    }
                }
                else if (t.EntryTokens > 0)
                {
                    int selected = await this.UIPopupAlert("TournementFee",
                                                        "!" + "TournementFeeDescription".Translate().Replace("<tokens>", t.EntryTokens.ToString()),
                                                        "Yes",
                                                        "No");
                    if (selected.Equals(0))
                    {
                        await this.UIShowSpinner("SpinnerType.Default".Translate(), 30);
                        // Both fields must be set before the package goes out, because the
                        // response handler reads them to decide whether to open the play page.
                        this.LaunchTournementAfterJoinSuccess = true;
                        this.LaunchTournementId = tournementId;
                        var data = new bssTournementRequest(Session.Current.User.UserId, tournementId);

                        await Socket.Current.SendPackageAsync(
                            new bssCommandPackage(Settings.Current.ProtocolVersion, "TournementJoin", data)
                        );
                    }                   
                } else 
                {
                    await this.UIShowSpinner("SpinnerType.Default".Translate(), 30);
                    this.LaunchTournementAfterJoinSuccess = true;
                    this.LaunchTournementId = tournementId;
                    var data = new bssTournementRequest(Session.Current.User.UserId, tournementId);

                    await Socket.Current.SendPackageAsync(
                        new bssCommandPackage(Settings.Current.ProtocolVersion, "TournementJoin", data)
                    );
                }
            });

            // Runs the same token checks as CmdPlayNow but leaves the launch fields alone, so a
            // successful join ends in the reserved message rather than the play page. Here the
            // not-enough-tokens prompt discards its answer and opens no shop.
            CmdReserve = new Command(
                async (ctx) =>
                {
                    int tournementId = int.Parse(ctx.ToString());

                    var t = Session.Current.Tournements.Find(tr => tr.TournementId == tournementId);

                    if (t.EntryTokens > 0 && Session.Current.User.Tokens < t.EntryTokens)
                    {
                        await this.UIPopupAlert("!Du har ikke nok tokens!",
                                                "!Det koster " + t.EntryTokens.ToString() +
                                                " tokens at deltage i denne turnering! Men du har ikke nok tokens til at kunne deltage! Ønsker du at købe flere tokens ?",
                                                "Yes",
                                                "No");
                    }
                    else if (t.EntryTokens > 0)
                    {
                        int selected = await this.UIPopupAlert("!Det koster tokens!",
                                                            "!Det koster " + t.EntryTokens.ToString() + " tokens at deltage i denne quiz! Ønsker du at fortsætte ?",
                                                            "Yes",
                                                            "No");
                        if (selected.Equals(0))
                        {
                            await this.UIShowSpinner("SpinnerType.Default".Translate(), 30);
                            var data = new bssTournementRequest(Session.Current.User.UserId, tournementId);

                            await Socket.Current.SendPackageAsync(
                                new bssCommandPackage(Settings.Current.ProtocolVersion, "TournementJoin", data)
                            );
                        }
                    }
                    else
                    {
                        await this.UIShowSpinner("SpinnerType.Default".Translate(), 30);
                        var data = new bssTournementRequest(Session.Current.User.UserId, tournementId);

                        await Socket.Current.SendPackageAsync(
                            new bssCommandPackage(Settings.Current.ProtocolVersion, "TournementJoin", data)
                        );
                    }
                }
            );

            CmdCancel = new Command(
                async (ctx) =>
                {
                    // The spinner stays up until TournementCancelResponse hides it. Any refund is
                    // sent from that handler, not from here.
                    await this.UIShowSpinner("SpinnerType.Default".Translate(), 30);
                    int tournementId = int.Parse(ctx.ToString());

                    var data = new bssTournementRequest(Session.Current.User.UserId, tournementId);

                    await Socket.Current.SendPackageAsync(
                        new bssCommandPackage(Settings.Current.ProtocolVersion, "TournementCancel", data)
                    );
                }
            );

            CmdNotify = new Command(
                (ctx) =>
                {
                }
            );

            CmdResult = new Command(
                async (ctx) =>
                {
                    // Opens the play page for the given id with no membership check, unlike
                    // CmdPlayNow.
                    tourPlayPage = new TourPlayPage(int.Parse(ctx.ToString()));
                    tourPlayPage.OnCloseClicked += async () =>
                    {
                        await parent.Navigation.PopAsync();
                    };
                    await parent.Navigation.PushAsync(tourPlayPage);
                }
            );

            // The list has no selection, so the tap brings its ItemTappedEventArgs; a player opens
            // the tournament as CmdPlayNow does.
            CmdTournementClicked = new Command(
                (ctx) =>
                {
                    // The tapped Item is cast straight to bssTournement. A tap by someone who is
                    // not a player does nothing.
                    var t = (bssTournement)((ItemTappedEventArgs)ctx).Item;
                    if (t.PlayerIds.Contains(Session.Current.User.UserId))
                    {
                        CmdPlayNow.Execute(t.TournementId);
                    }
                }
            );

            CmdPullToRefresh = new Command(
                async (ctx) =>
                {
                    Log.Current.WriteLine("PullToRefresh called on TourPage!");
                    // Stays true until the GetTournementsResponse reply clears it.
                    this.IsRefreshing = true;

                    var request = new bssCommandPackage(Settings.Current.ProtocolVersion,
                                                        "GetTournements",
                                                        new bssTournementRequest(Session.Current.User.UserId, Session.Current.User.ProtocolVersion));


                    await Socket.Current.SendPackageAsync(request);

                }

            );





        }


        #region "Overrides ..."
        /// <summary>
        /// Shows a spinner and requests the tournament list. The spinner is hidden and the groups
        /// are built only in GetTournementsResponse, so the page stays empty until that reply
        /// arrives.
        /// </summary>
        public override async Task OnInit(bool reload)
        {
            await this.UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Default"), 30);

            var request = new bssCommandPackage(Settings.Current.ProtocolVersion, "GetTournements",
                                                    new bssTournementRequest(Session.Current.User.UserId, Session.Current.User.ProtocolVersion));

            await Socket.Current.SendPackageAsync(request);

            await base.OnInit(reload);
        }

        public override async Task OnAppearing()
        {
            // Read before base.OnAppearing runs. Only a page that was already initialized counts
            // as a return and rebuilds its groups from the session list, which a play or shop page
            // shown on top may have changed. On first appearance the groups come from
            // GetTournementsResponse.
            bool wasItInitialized = this.IsInitialized;

            await base.OnAppearing();

            // if we are returning to page, refresh the tournement groups...
            if (wasItInitialized)
            {
                this.UpdateTournementGroupsAndListView();
            }


        }

        /// <summary>
        /// Dispatches on the package's command name. Commands not listed here are only logged.
        /// </summary>
        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            switch (e.Command)
            {
                case "GetTournementsResponse":
                    GetTournementsResponse(e.Json);
                    break;

                case "TournementJoinResponse":
                    TournementJoinResponse(e.Json);
                    break;

                case "TournementCancelResponse":
                    TournementCancelResponse(e.Json);
                    break;

                case "TournementPlayerAdd":
                    TournementPlayerAdd(e.Json);
                    break;

                case "TournementPlayerRemove":
                    TournementPlayerRemove(e.Json);
                    break;

                case "TournementPlayerUpdate":
                    TournementPlayerUpdate(e.Json);
                    break;

                case "TournementUpdate":
                    TournementUpdate(e.Json);
                    break;

                // OTHERS ....
                case "TokenAddResponse":
                    TokenAddResponse(e.Json);
                    break;

                default:
                    Log.Current.WriteLine($">> {e.Command} <<<<< no function found ...");
                    break;
            }
        }
        #endregion

        #region "Functions for package events received ..."

        /// <summary>
        /// Replaces the local balance with the total the server reports in Value rather than adding
        /// to it. After each TokenAdd sent by the join and cancel handlers, the balance therefore
        /// follows the server.
        /// </summary>
        public void TokenAddResponse(string json)
        {
            var res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssBooleanResponse>(json);

            var tournementId = Convert.ToInt32(res.Reason);

            Session.Current.User.Tokens = res.Value;
        }

        public void GetTournementsResponse(string json)
        {
            // Both the spinner and the refresh indicator are cleared before the data is applied.
            this.UIHideSpinner();

            if (this.IsRefreshing)
                this.IsRefreshing = false;

            var res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssTournementResponse>(json);
            // The whole session list is replaced by the server's list, dropping any local player
            // changes, before the groups are rebuilt.
            Session.Current.Tournements = res.Tournements;

            UpdateTournementGroupsAndListView();
        }

        /// <summary>
        /// Does its work on the main thread because it hides the spinner, shows alerts and
        /// navigates. A successful reply must carry the joined tournament first in Tournements; the
        /// matching session entry takes its PlayerIds and Me from that element.
        /// </summary>
        public void TournementJoinResponse(string json)
        {
            var res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssTournementResponse>(json);

            Device.BeginInvokeOnMainThread(async () =>
            {
                await this.UIHideSpinner();

                if (res.IsSuccess)
                {
                    // The lookup uses the id the server returned, not LaunchTournementId.
                    var t = Session.Current.Tournements.Find(tr => tr.TournementId == res.Tournements[0].TournementId);

                    if (t != null)
                    {
                        // subtract tokens if any ...
                        if (t.EntryTokens > 0)
                        {
                            // The entry fee is charged by asking the server to add a negative
                            // amount: EntryTokens 5 sends Tokens -5. The new balance is set only
                            // when TokenAddResponse comes back.
                            await Socket.Current.SendPackageAsync(
                                new bssCommandPackage(Settings.Current.ProtocolVersion, "TokenAdd", new bssToken
                                {
                                    UserId = Session.Current.User.UserId,
                                    Tokens = t.EntryTokens * -1,
                                    Reason = "Deltagelse i turnering (id: " + t.TournementId + ", Tokens: " + t.EntryTokens + ")"
                                })
                            );
                        }

                        // Copying the players before regrouping lets the list show the user as
                        // joined.
                        t.PlayerIds = res.Tournements[0].PlayerIds;
                        t.Me = res.Tournements[0].Me;

                        UpdateTournementGroupsAndListView();


                        // play now ??
                        if (this.LaunchTournementAfterJoinSuccess)
                        {
                            this.tourPlayPage = new TourPlayPage(this.LaunchTournementId);
                            this.tourPlayPage.OnCloseClicked += async () =>
                            {
                                await parent.Navigation.PopAsync();
                            };

                            await parent.Navigation.PushAsync(tourPlayPage);
                            // Cleared after the push, so a later reserve falls through to the
                            // reserved message.
                            this.LaunchTournementAfterJoinSuccess = false;
                            this.LaunchTournementId = 0;
                        }
                        else
                        {
                            await this.UIPopupAlert("TournementReservedTitle", "TournementReservedMessage", "Okay");
                        }
                    }
                    else
                    {
                        // A success for a tournament missing from the session list drops the
                        // pending launch and shows the server's reason instead.
                        this.LaunchTournementAfterJoinSuccess = false;
                        await this.UIPopupAlert("ErrorOccurred", "!" + res.Reason, "Okay");
                    }
                }
                else
                {
                    // A refused play-now join must not open the play page on a later reserve.
                    this.LaunchTournementAfterJoinSuccess = false;
                    await this.UIPopupAlert("ErrorOccurred", "!" + res.Reason, "Okay");
                }
            });
        }

        /// <summary>
        /// Mirrors the join handler. On success the entry fee is refunded with a positive TokenAdd
        /// (EntryTokens 5 sends 5 tokens back), PlayerIds is updated and the list is rebuilt. The
        /// launch fields are not touched here.
        /// </summary>
        public void TournementCancelResponse(string json)
        {
            var res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssTournementResponse>(json);

            Device.BeginInvokeOnMainThread(async () =>
            {
                await this.UIHideSpinner();

                if (res.IsSuccess)
                {
                    var t = Session.Current.Tournements.Find(tr => tr.TournementId == res.Tournements[0].TournementId);

                    if (t != null)
                    {
                        // add tokens if any ...
                        if (t.EntryTokens > 0)
                        {
                            await Socket.Current.SendPackageAsync(
                                new bssCommandPackage(Settings.Current.ProtocolVersion, "TokenAdd", new bssToken
                                {
                                    UserId = Session.Current.User.UserId,
                                    Tokens = t.EntryTokens,
                                    Reason = "Cancel af deltagelse i turnering (id: " + t.TournementId + ", Tokens: " + t.EntryTokens + ")"
                                })
                            );
                        }

                        t.PlayerIds = res.Tournements[0].PlayerIds;

                        UpdateTournementGroupsAndListView();

                        await this.UIPopupAlert("TournementCancelledTitle", "TournementCancelledMessage", "Okay");
                    }
                    else
                    {
                        await this.UIPopupAlert("ErrorOccurred", "!" + res.Reason, "Okay");
                    }
                }
                else
                {
                    await this.UIPopupAlert("ErrorOccurred", "!" + res.Reason, "Okay");
                }
            });
        }

        public void TournementUpdate(string json)
        {
        }

        /// <summary>
        /// Appends the player without checking for an existing entry with the same UserId. Player
        /// packages for tournaments that are not in the session list are ignored.
        /// </summary>
        public void TournementPlayerAdd(string json)
        {
            var res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssTournementPlayerUpdate>(json);
            Log.Current.WriteLine("TOURNEMENTPLAYER_ADD : " + res.UserId + " / " + res.TournementId + " (" + res.TournementPlayer.Name + ")");

            var t = Session.Current.Tournements.Find(cu => cu.TournementId == res.TournementId);
            if (t != null)
            {
                t.TournementPlayers.Add(res.TournementPlayer);

                UpdateTournementGroupsAndListView();
            }

        }

        public void TournementPlayerRemove(string json)
        {
            var res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssTournementPlayerUpdate>(json);
            Log.Current.WriteLine("TOURNEMENTPLAYER_REMOVE : " + res.UserId + " / " + res.TournementId + " (" + res.TournementPlayer.Name + ")");

            var t = Session.Current.Tournements.Find(cu => cu.TournementId == res.TournementId);
            if (t != null)
            {
                // Removes every entry for that user, so repeated adds are all cleared at once.
                t.TournementPlayers.RemoveAll(part => part.UserId == res.TournementPlayer.UserId);
                UpdateTournementGroupsAndListView();
            }
        }

        public void TournementPlayerUpdate(string json)
        {
            var res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssTournementPlayerUpdate>(json);
            Log.Current.WriteLine("TOURNEMENTPLAYER_UPDATE : " + res.UserId + " / " + res.TournementId + " (" + res.TournementPlayer.Name + ")");

            var t = Session.Current.Tournements.Find(cu => cu.TournementId == res.TournementId);
            if (t != null)
            {
                // Single throws unless exactly one player matches res.UserId. The fields are
                // copied onto that existing object, so no list entry is replaced.
                var player = t.TournementPlayers.Single(p => p.UserId == res.UserId);
                player.ScoreTotal = res.TournementPlayer.ScoreTotal;
                player.MillisecondsTotal = res.TournementPlayer.MillisecondsTotal;
                player.Name = res.TournementPlayer.Name;
                player.Photo = res.TournementPlayer.Photo;

                UpdateTournementGroupsAndListView();
            }
        }

        /// <summary>
        /// Moves the rebuild onto the main thread because TournementGroups is bound to the list. It
        /// raises HasTournements afterwards so views that depend on an empty list refresh.
        /// </summary>
        private void UpdateTournementGroupsAndListView()
        {
            Device.BeginInvokeOnMainThread(() =>
            {

                this.UpdateTournementGroups();

                this.PropUpdate("HasTournements");
            });
        }

        private void UpdateTournementGroups()
        {
            // The session list is replaced with a copy sorted by newest start first. Each bucket
            // below is then sorted again on its own.
            Session.Current.Tournements = Session.Current.Tournements.OrderByDescending(tr => tr.StartDate).ToList();

            TournementGroups.Clear();

            var activeTournements = new bssGroupedTournement() { CollectionSort = 1, CollectionName = "TournementsActive".Translate(), Updated = DateTime.Now };
            var upcommingTournements = new bssGroupedTournement() { CollectionSort = 2, CollectionName = "TournementsUpcoming".Translate(), Updated = DateTime.Now };
            var expiredTournements = new bssGroupedTournement() { CollectionSort = 4, CollectionName = "TournementsExpired".Translate(), Updated = DateTime.Now };


            var active = new List<bssTournement>();
            var upcoming = new List<bssTournement>();
            var expired = new List<bssTournement>();
            foreach (var tr in Session.Current.Tournements)
            {
                // The comparisons are strict. With StartDate 10:00 and EndDate 12:00, a Now of
                // 11:00 is active, 13:00 is expired and 09:00 is upcoming. A Now exactly at 10:00
                // or 12:00 falls into no bucket and the tournament is not shown.
                if (DateTime.Now > tr.StartDate && DateTime.Now < tr.EndDate)
                {
                    // currently active tournements ...
                    active.Add(tr);
                }
                else if (DateTime.Now > tr.EndDate)
                {
                    // expired tournements
                    expired.Add(tr);
                }
                else if (DateTime.Now < tr.StartDate)
                {
                    // upcomming tournements
                    upcoming.Add(tr);
                }
            }

            // SORT and create groups

            // active  ...


            if (active.Count > 0)
            {
                // Active tournaments run from the earliest start.
                foreach (var tr in active.OrderBy(tr => tr.StartDate))
                {
                    activeTournements.Add(tr);
                }

                // Groups are appended in the order active, upcoming, expired, and an empty bucket
                // adds no group.
                this.TournementGroups.Add(activeTournements);
            }

            // upcomming  ...
            if (upcoming.Count > 0)
            {
                // Upcoming tournaments also run from the earliest start, so the next one to begin
                // comes first.
                foreach (var tr in upcoming.OrderBy(tr => tr.StartDate))
                {
                    upcommingTournements.Add(tr);
                }

                TournementGroups.Add(upcommingTournements);
            }

            // expired ...
            if (expired.Count > 0)
            {
                // Expired tournaments run from the most recently ended.
                foreach (var tr in expired.OrderByDescending(tr => tr.EndDate))
                {
                    expiredTournements.Add(tr);
                }
                TournementGroups.Add(expiredTournements);
            }

            this.Propdate("TournementGroups");

        }



        #endregion


    }
}
