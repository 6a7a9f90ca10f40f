/*
 * View model for a friends list page: its commands send requests over the shared socket, and the
 * replies come back through OnPackageReceived. That method dispatches each reply by command name
 * to a handler, which updates Session.Current.Friends and rebuilds the letter groups the list
 * binds to. ShouldReload is set before the page navigates away, so that OnAppearing fetches the
 * list again on return. DeletedFriendId ties a remove request to its later response, and
 * IsCommandBusy keeps overlapping taps from running two commands at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using JalbeZo.Helpers;
using Newtonsoft.Json;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
	internal class FriendsVM : BaseViewModelIxlevel, INotifyPropertyChanged
	{
		private bool _isRefreshing;
		/// <summary>
		/// Holds the id from the latest remove request, because the remove response carries only a
		/// boolean and FriendRemoveResponse needs to know which entry to drop.
		/// </summary>
		private long DeletedFriendId;

		private FriendsPage parent;




		public object HasFriends
		{
			get
			{

				// True once the session holds at least one friend; FriendsGetListResponse raises a
				// change notice for it after replacing the list.
				return Session.Current.Friends.Count > 0 ? true : false;
			}
		}


		public ICommand CmdBasic { get; private set; }

		public ICommand CmdFriendClicked { get; private set; }

		public ICommand CmdContextRemove { get; private set; }

		public ICommand CmdRight { get; private set; }

		public ICommand CmdPullToRefresh { get; private set; }


		public bool IsRefreshing
		{
			get
			{
				return _isRefreshing;
			}
			set
			{
				_isRefreshing = value;
				PropUpdate(nameof(IsRefreshing));
			}
		}


		public ObservableCollection<bssFriendGroup> FriendGroups
		{
			get
			{
				Log.Current.WriteLine("Fetching binding : FriendGroups");
				// Each read copies _friendGroups into a new collection, so the binding sees the
				// rebuilt groups after PropUpdate(nameof(FriendGroups)).
				return new ObservableCollection<bssFriendGroup>(_friendGroups);
			}
		}
		private List<bssFriendGroup> _friendGroups = new List<bssFriendGroup>();

		/// <summary>
		/// Starts true so the first OnAppearing fetches the list; OnAppearing clears it, and the
		/// add sheet or a profile visit sets it again.
		/// </summary>
		public bool ShouldReload = true;

		public FriendsVM(FriendsPage parentPage, bool useAsPicker)
		{
			parent = parentPage;

			CmdPullToRefresh = new Command(
				async (ctx) =>
				{
					Log.Current.WriteLine("CmdPullToRefresh();");
					IsRefreshing = true;

					// IsRefreshing stays true until FriendsGetListResponse clears it, so the
					// indicator runs until the list arrives.
					var cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "FriendsGetList", new bssUserRequest(Session.Current.User.UserId));
					// The request is sent off the UI thread; IsRefreshing is reset when the list
					// arrives in FriendsGetListResponse.
					await Task.Run(async () =>
					{
						try
						{
							await Socket.Current.SendPackageAsync(cp);
						}
						catch (Exception ex)
						{
							Log.Current.Exception(ex);
						}
					});
				}
			);

			CmdContextRemove = new Command(async (ctx) =>
			{
				// Taps arriving while another command of this view model is still running are
				// dropped.
				if (IsCommandBusy)
					return;

				IsCommandBusy = true;

				UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.Removing"));

				var f = ((bssFriend)ctx);
				var req = new bssFriendAdd(Session.Current.User.UserId, f.UserId);
				DeletedFriendId = req.FriendUserId;

				var response = await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "FriendRemove", req));

				IsCommandBusy = false;
			});

			CmdRight = new Command(async (ctx) =>
			{
				if (IsCommandBusy)
					return;

				IsCommandBusy = true;

				ShouldReload = true;
				var addPage = new FriendAddPage();
				addPage.OnCloseClicked += async () => { await parent.Navigation.PopModalAsync(); };
				await parent.PushModalSheetAsync(addPage);

				IsCommandBusy = false;
			});


			CmdFriendClicked = new Command(async (ctx) =>
			{
				if (IsCommandBusy)
					return;

				IsCommandBusy = true;

				// The list passes ItemTappedEventArgs as the command parameter, and the tapped
				// row's item is the friend.
				var friend = (bssFriend)((ItemTappedEventArgs)ctx).Item;
				if (friend != null)
				{
					// In picker mode the chosen friend goes back to the page instead of opening a
					// profile.
					if (useAsPicker)
					{
						parent.Friend_Picked(friend);
					}
					else
					{
						// navigate to user profile; the list is reloaded on return, as the profile may add or remove the friend
						ShouldReload = true;
						var page = new FriendShowPage(friend);
						await parent.Navigation.PushAsync(page);
					}
				}
				IsCommandBusy = false;
			});
		}

		public override async Task OnAppearing()
		{
			await base.OnAppearing();

			if (ShouldReload)
			{
				ShouldReload = false;

				// show spinner
				UIShowSpinner(Extensions.Extension.Translate("SpinnerType.Default"));

				// show some enthousiasm to get that data!
				Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "FriendsGetList", new bssUserRequest(Session.Current.User.UserId)));
			}

		}

		public override void OnPackageReceived(bssPackageEventArgs e)
		{
			base.OnPackageReceived(e);

			// Replies are matched by command name; unknown names are only logged.
			switch (e.Command)
			{
				case "FriendsGetListResponse":
					FriendsGetListResponse(e.Json);
					break;
				case "FriendRemoveResponse":
					FriendRemoveResponse(e.Json);
					break;
				case "PingResponse":
					Log.Current.WriteLine(JsonConvert.DeserializeObject<bssStringResponse>(e.Json).Value);
					break;
				case "FriendSearchByFacebookIdsResponse":
				case "FriendSearchByEmailsResponse":
					// do nothing 
					break;
				default:
					Log.Current.WriteLine($"> no function called ... (cmd: {e.Command})");
					break;
			}
		}

		private void FriendsGetListResponse(string json)
		{
			try
			{
				var response = JsonConvert.DeserializeObject<bssFriendsCollection>(json);

				Session.Current.Friends = response.Friends;
				PropUpdate("Friends;HasFriends");
				UIHideSpinner();
				// Clearing this ends the pull-to-refresh indicator that CmdPullToRefresh started.
				IsRefreshing = false;

				UpdateFriendGroupsAndListView();
			}
			catch (Exception ex)
			{
				Log.Current.Exception(ex);
			}
		}

		private async void FriendRemoveResponse(string json)
		{
			var response = JsonConvert.DeserializeObject<bssBooleanResponse>(json);
			if (!response.Result)
			{
				await UIPopupAlert("ErrorOccurred", "PageFriendsRemoveFriendError", "Okay");
			}
			else
			{
				// Find returns null when no entry matches, and List.Remove(null) then removes
				// nothing.
				Session.Current.Friends.Remove(Session.Current.Friends.Find((f) => { return f.UserId == DeletedFriendId; }));
				UpdateFriendGroupsAndListView();
			}
			UIHideSpinner();
		}

		private void UpdateFriendGroupsAndListView()
		{
			Log.Current.WriteLine("UpdateFriendGroupsAndListView();");
			UpdateFriendGroups();
			PropUpdate(nameof(FriendGroups));
		}

		private void UpdateFriendGroups()
		{
			Log.Current.WriteLine("UpdateFriendGroups();");
			// Sorting before grouping means each group receives its members already in username
			// order.
			Session.Current.Friends.Sort((p1, p2) => p1.Username.CompareTo(p2.Username));
			_friendGroups.Clear();
			foreach (var row in Session.Current.Friends)
			{
				// Only the first character is uppercased, so "anna" and "Alex" both land in group
				// "A".
				var groupLetter = row.Username.Substring(0, 1).ToUpper();
				// A group is created the first time its letter appears, then the row is added to
				// it.
				if (_friendGroups.Find((fg) => { return fg.CollectionName.Equals(groupLetter); }) == null)
				{
					_friendGroups.Add(new bssFriendGroup()
					{
						CollectionSort = 1,
						CollectionName = groupLetter
					});
				}
				_friendGroups.Find((fg) => { return fg.CollectionName.Equals(groupLetter); }).Add(row);
			}
			// Every group gets CollectionSort 1, so the groups are ordered by their letter here.
			_friendGroups.Sort((p1, p2) => p1.CollectionName.CompareTo(p2.CollectionName));
		}
	}
}
