/*
 * Backs a leaderboard page with three lists, indexed 0 to 2 as friends, week and global, which are
 * requested over the shared socket and filled in later when the matching response arrives in
 * OnPackageReceived. OnInit requests only the friends list; the others are requested the first
 * time CmdSelectList switches to them while they have no entries. LeaderboardResponse numbers the
 * received items, flags the current user and stores the list, and Entries exposes whichever list
 * SelectedList points to. On each switch the index of the first visible entry is saved per list in
 * leaderPos and restored by scrolling the parent page.
 */
using JalbeZo.Helpers;
using Newtonsoft.Json;
using IxlevelShared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Bases;

namespace Ixlevel.Forms.Pages
{
	class LeaderboardsVM : BaseViewModelIxlevel, INotifyPropertyChanged
	{
		private bool _isRefreshing;
		/// <summary>
		/// Index of the shown list, 0 to 2; it selects the slot in leaderboards and leaderPos and
		/// the request name used by the commands.
		/// </summary>
		private int SelectedList;
        /// <summary>
        /// One slot per list, null until its response has been parsed.
        /// </summary>
        public bssLeaderboardUI[] leaderboards = new bssLeaderboardUI[3];
		/// <summary>
		/// Saved zero-based entry index per list, used to scroll back when a list is shown again;
		/// starts at 0.
		/// </summary>
		private int[] leaderPos = new int[3];
        private LeaderboardsPage parent;

		public ICommand CmdClose { get; private set; }
		public ICommand CmdFriendClicked { get; private set; }
		public ICommand CmdContextRemove { get; private set; }
        public ICommand CmdSelectList { get; private set; }
		public ICommand CmdPullToRefresh { get; private set; }
		public ICommand CmdLeft { get; private set; }
        public ICommand CmdRight { get; private set; }
		public ICommand CmdDebug { get; private set; }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; PropUpdate("IsRefreshing"); }
        }

        public bssLeaderboardItemUI ClickedFriend { get; set; }
        
        /// <summary>
        /// Only the button of the selected list gets the highlight colour; the other two stay
        /// transparent.
        /// </summary>
        public Color List1Background { get { if (SelectedList != 0) { return Color.Transparent; } else { return Color.FromHex("#634281"); } } }
        public Color List2Background { get { if (SelectedList != 1) { return Color.Transparent; } else { return Color.FromHex("#634281"); } } }
        public Color List3Background { get { if (SelectedList != 2) { return Color.Transparent; } else { return Color.FromHex("#634281"); } } }
		/// <summary>
		/// Each read builds a new collection from the selected list's items, or an empty one while
		/// that list has not arrived, so the view only sees new data after "Entries" is raised.
		/// </summary>
		public ObservableCollection<bssLeaderboardItemUI> Entries { 
			get 
			{ 
				if (leaderboards[SelectedList] != null)
				{
					return new ObservableCollection<bssLeaderboardItemUI>(leaderboards[SelectedList].Items); 
				}
				else
				{
					return new ObservableCollection<bssLeaderboardItemUI>(new List<bssLeaderboardItemUI>());
				}
			} 
		}

		/// <summary>
		/// Row height in the list, also used to turn the page's vertical scroll offset into a row
		/// count.
		/// </summary>
		public double CellHeight { get { return UtilIxlevel.Current.AvatarPPI + 20; } }

		public LeaderboardsVM(LeaderboardsPage parentPage)
		{
			this.parent = parentPage;

            CmdClose = new Command(async (ctx) =>
            {
            });

			CmdDebug = new Command(async (ctx) =>
			{
			});

			CmdPullToRefresh = new Command(async (ctx) =>
			{
				Log.Current.WriteLine("CmdPullToRefresh();");
				IsRefreshing = true;
				// The request name is picked by indexing with SelectedList, so index 1 sends
				// "LeaderboardWeek"; IsRefreshing is cleared only by LeaderboardResponse.
				var command = new bssCommandPackage(Settings.Current.ProtocolVersion, new[] { "LeaderboardFriends", "LeaderboardWeek", "LeaderboardGlobal" }[SelectedList], new bssUserRequest(Session.Current.User.UserId));
				// The send runs on a worker task and any exception is only logged.
				await Task.Run(async () =>
				{
					try
					{
						await Socket.Current.SendPackageAsync(command);
					}
					catch (Exception ex)
					{
						Log.Current.Exception(ex);
					}
				});
			});

            CmdSelectList = new Command(async (ctx) =>
            {
				// IsCommandBusy makes taps that arrive while a switch is still running do nothing.
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;
					Log.Current.DebugConsole("***** clicked leaderboard button *****");

					var visibleEntry = Entries.FirstOrDefault(i => i.IsVisibleList);
					// Position is 1-based, so an entry at Position 5 is saved as index 4; with no
					// visible entry index 0 is saved.
					int savePos = visibleEntry != null ? visibleEntry.Position - 1 : 0;
					// For example a 450 offset with a 90 row height gives 5; this value is only
					// logged.
					int scrollPos = (int)(parent.ScrolledY / CellHeight);

					Log.Current.DebugConsole("[List: " + SelectedList + "] Saving entry pos: " + scrollPos + " (savePos: " + savePos + ")");

                    leaderPos[SelectedList] = savePos;
                    // The command parameter is converted to the new list index, so "2" selects the
                    // global list.
                    SelectedList = Convert.ToInt32(ctx);

                    // A list that was received with no items also counts as empty here and is
                    // requested again.
                    if (Entries.Count == 0)
                    {
                        Log.Current.DebugConsole("[List: " + SelectedList + "] Entries is null - lets fetch data ...");

                        if (SelectedList.Equals(0))
                        {
                            await this.UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.GettingLeaderboard"), 30);
                            await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "LeaderboardFriends", new bssUserRequest(Session.Current.User.UserId)));
                        }
                        else if (SelectedList.Equals(1))
                        {
                            await this.UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.GettingLeaderboard"), 30);
                            await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "LeaderboardWeek", new bssUserRequest(Session.Current.User.UserId)));
                        }
                        else if (SelectedList.Equals(2))
                        {
                            await this.UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.GettingLeaderboard"), 30);
                            await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "LeaderboardGlobal", new bssUserRequest(Session.Current.User.UserId)));
                        }

                        // Several property names are passed in one string, separated by
                        // semicolons.
                        this.Propdate("List1Background;List2Background;List3Background;Entries");
                    }
                    else
                    {
						Log.Current.DebugConsole("leaderpos[0] = " + leaderPos[0]);
						Log.Current.DebugConsole("leaderpos[1] = " + leaderPos[1]);
						Log.Current.DebugConsole("leaderpos[2] = " + leaderPos[2]);

                        int restorePos = leaderPos[SelectedList];

						Log.Current.DebugConsole("[List: " + SelectedList + "] Propdate called");
						// The view is refreshed before scrolling so the entry it scrolls to
						// belongs to the list now shown.
						this.Propdate("List1Background;List2Background;List3Background;Entries");
							
						try
						{
							if (restorePos > Entries.Count)
							{
								Log.Current.DebugConsole("[List: " + SelectedList + "] Failed restoring pos: " + restorePos + " (" + Entries.Count + ")");
							}
							else
							{
								Log.Current.DebugConsole("[List: " + SelectedList + "] Restoring entry pos: " + restorePos);
								parent.ScrollToEntry(Entries[restorePos], ScrollToPosition.Start, false);
							}
						}
						catch(Exception ex)
						{
						}						
                    }

					IsCommandBusy = false;
				}
			});

            CmdFriendClicked = new Command(async (ctx) =>
            {
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;

                    // The parameter is expected to be the tap event of the list; its item is cast
                    // to bssLeaderboardItem.
                    var clickedParam = (ItemTappedEventArgs)ctx;
                    bssLeaderboardItem item = (bssLeaderboardItem)clickedParam.Item;

					if (item != null)
					{
						// Only the id, name and photo of the tapped entry are passed to the friend
						// page.
						var friend = new bssFriend()
						{
							UserId = item.UserId,
							Username = item.Username,
							Photo = item.Photo
						};

						var page = new FriendShowPage(friend, true);
						await parent.Navigation.PushAsync(page);
					}

					IsCommandBusy = false;
				}
			});

			CmdLeft = new Command(async (ctx) =>
			{
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;
					LocateMe();
					IsCommandBusy = false;
				}
			});

            CmdRight = new Command(async (ctx) =>
            {
                // Passes null sender and event args to the page's close handler.
                parent.Close_Clicked(null, null);
            });
		}

		public override async Task OnInit(bool reload)
        {
            await this.UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.GettingLeaderboard"), 30);
            // Only the friends list is requested at start; the week and global lists wait until
            // they are selected.
            await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "LeaderboardFriends", new bssUserRequest(Session.Current.User.UserId)));
        }

        public override void OnPackageReceived(bssPackageEventArgs e)
        {
            // The base handler runs first, then the command name picks the list slot to fill.
            base.OnPackageReceived(e);

            switch (e.Command)
            {
                // The three response names map to slots 0, 1 and 2, matching the request names
                // chosen by SelectedList.
                case "LeaderboardFriendsResponse": LeaderboardResponse(0, e.Json); break;
                case "LeaderboardWeekResponse": LeaderboardResponse(1, e.Json); break;
                case "LeaderboardGlobalResponse": LeaderboardResponse(2, e.Json); break;

                case "PingResponse":

                    var resp = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
                    Log.Current.WriteLine(resp.Value, false);
                    break;

                default:
                    Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
                    break;
            }
        }

		private void LeaderboardResponse(int list, string json)
		{
			try
			{
				bssLeaderboardUI leaderboard = JsonConvert.DeserializeObject<bssLeaderboardUI>(json);
				Log.Current.WriteLine("Recieved leaderboard (" + list + ") : " + leaderboard.Items.Count);
				// Positions are numbered from 1 in the order the items arrive, and IsMe marks the
				// entry whose UserId equals the session user.
				int pos = 1;
				foreach(var item in leaderboard.Items)
				{
					item.IsMe = false;
					if (item.UserId == Session.Current.User.UserId)
						item.IsMe = true;
					item.Position = pos;
					pos++;
				}

				// The slot is filled whatever list is shown; raising "Entries" updates the view
				// only through the list SelectedList points to.
				leaderboards[list] = leaderboard;
				// The spinner and the refresh indicator are cleared only on success. If parsing
				// fails, the exception is logged and the spinner stays until its timeout.
				UIHideSpinner();
				IsRefreshing = false;
                Propdate("Entries");
			}
			catch (Exception ex)
			{
				Log.Current.Exception(ex);			
			}
		}

		/// <summary>
		/// Looks for the session user's entry in the shown list and scrolls it to the centre with
		/// animation.
		/// </summary>
		private async void LocateMe()
		{
			bssLeaderboardItem foundItem = null;

			try
			{
                if (SelectedList == 0)
				{
					int j = 0;
					foreach (bssLeaderboardItem item in leaderboards[SelectedList].Items)
					{
						if (item.UserId == Helpers.Session.Current.User.UserId)
						{
							foundItem = item;
							break;
						}
						j++;
					}

					if (foundItem != null)
					{
						parent.ScrollToEntry(foundItem, ScrollToPosition.Center, true);	
					}
				}
				else if (SelectedList == 1)
				{
					int j = 0;
					foreach (bssLeaderboardItem item in leaderboards[SelectedList].Items)
					{
				 		if (item.UserId == Helpers.Session.Current.User.UserId)
						{
							foundItem = item;
							break;
						}
						j++;
					}

					if (foundItem != null)
					{
						parent.ScrollToEntry(foundItem, ScrollToPosition.Center, true);	
					}
				}
                else if (SelectedList == 2)
                {
					int j = 0;
					foreach (bssLeaderboardItem item in leaderboards[SelectedList].Items)
					{
						if (item.UserId == Helpers.Session.Current.User.UserId)
						{
							foundItem = item;
							break;
						}
						j++;
					}

					if (foundItem != null)
					{
						parent.ScrollToEntry(foundItem, ScrollToPosition.Center, true);	
					}
                }
			}
			catch (Exception ex)
            {
				// An exception, such as the shown list not having been received yet, is treated as
				// not found.
				foundItem = null;
            }

			// When the user is not in the list or the search failed, an alert is shown instead of
			// scrolling.
			if (foundItem == null)
			{
				await this.UIPopupAlert("PageLeaderboards", "PageLeaderboardsNotFound", "Okay");
			}
		}
	}
}
