/*
 * Backs the blocked-users page. On appearing it shows a spinner and asks the server, over the
 * shared socket, for the current user's blocked list. OnPackageReceived routes each server reply
 * by command name to a handler, which stores the list and raises change notifications for the
 * bound properties. Removing an entry sends a remove request, and its response triggers a fresh
 * list request whose handler hides the spinner. Tapping an entry pushes a friend page, and
 * IsCommandBusy keeps a second command from starting while one is running.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using JalbeZo.Helpers;
using Newtonsoft.Json;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using IxlevelShared;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Ixlevel.Forms.Bases;

namespace Ixlevel.Forms.Pages
{
	/// <summary>
	/// Blocked VM
	/// </summary>
	class BlockedVM : BaseViewModelIxlevel, INotifyPropertyChanged
	{
		// Page
		BlockedPage parent;

		// Fields
		private List<bssFriend> _blocked = new List<bssFriend>();
		/// <summary>
		/// Stays false until the first list response arrives, so until then the title shows no
		/// count and the empty-state message stays hidden.
		/// </summary>
		private bool HasFetchedData = false;
		public bool ShouldReload = true;
		private long DeletedFriendId = 0;

		#region "Commands"
		/// <summary>
		/// Command: CmdBasic
		/// </summary>
		public ICommand CmdBasic { get; private set; }

		/// <summary>
		/// Command: CmdFriendClicked
		/// </summary>
		public ICommand CmdFriendClicked { get; private set; }

		/// <summary>
		/// Command: CmdContextRemove
		/// </summary>
		public ICommand CmdContextRemove { get; private set; }
		#endregion

		#region "Binding Properties"
		/// <summary>
		/// Property Binding: Blocked
		/// </summary>
		public ObservableCollection<bssFriend> Blocked
		{
			// Each read logs and builds a new collection from the backing list, so counts taken
			// from it reflect the most recently deserialized list.
			get
			{
				Log.Current.WriteLine("Fetching binding : Blocked");
				return new ObservableCollection<bssFriend>(this._blocked);
			}
		}

		// The blocked title
		public string BlockedTitle
		{
			get
			{
				// Example: with 3 blocked users and a session limit of 10, this gives the
				// translated title followed by " (3 / 10)".
				if (this.HasFetchedData)
					return "PageBlockedTitle".Translate() + " (" + this.Blocked.Count + " / " + Session.Current.User.BlockedUsersMax + ")";
				return "PageBlockedTitle".Translate();
			}
		}

		public bool NoBlockedVisible
		{
			get
			{
				// True only once data has arrived and the list is empty, so the empty message does
				// not flash while loading.
				if (!this.HasFetchedData)
					return false;
				if (this.Blocked.Count > 0)
					return false;
				return true;
			}
		}
		#endregion


		#region "Construction/Deconstruction"
		/// <summary>
		/// Blocked View Model
		/// </summary>
		/// <param name="parentPage"></param>
		public BlockedVM(BlockedPage parentPage)
		{
			this.parent = parentPage;

			// The command parameter is cast to bssFriend, so the binding must pass the list item.
			// The busy flag clears once the request is sent, not when the server answers. The
			// spinner shown here is hidden later by the list response.
			this.CmdContextRemove = new Command(async (ctx) =>
			{
				if (this.IsCommandBusy)
					return;
				this.IsCommandBusy = true;

				await this.UIShowSpinner("SpinnerType.Default".Translate(), 30);
				await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "UserBlockedRemove", new bssUserBlockedRemove(Session.Current.User.UserId, ((bssFriend)ctx).UserId)));

				this.IsCommandBusy = false;
			});

			// Fired when the user taps on a friend in the UI
			this.CmdFriendClicked = new Command(async (ctx) =>
			{
				if (this.IsCommandBusy)
					return;
				this.IsCommandBusy = true;

				// The parameter must be ItemTappedEventArgs and its item is cast to bssFriend. A
				// null item skips navigation but still clears the busy flag.
				var itemTapped = ((Xamarin.Forms.ItemTappedEventArgs)ctx).Item;
				var item = (bssFriend)itemTapped;
				if (item != null)
				{
					var page = new FriendShowPage(item, true);

					// Launch
					await this.parent.Navigation.PushAsync(page);
				}

				this.IsCommandBusy = false;
			});
		}
		#endregion


		#region "Event Overrides"
		/// <summary>
		/// OnAppearing
		/// </summary>
		public override async Task OnAppearing()
		{
			await base.OnAppearing();

			// The spinner stays up until UserBlockedGetListResponse hides it after deserializing
			// the reply.
			await base.UIShowSpinner("SpinnerType.Default".Translate(), 30);
			await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "UserBlockedGetList", new bssUserRequest(Session.Current.User.UserId)));
		}

		/// <summary>
		/// OnPackageReceived
		/// </summary>
		/// <param name="e"></param>
		public override void OnPackageReceived(bssPackageEventArgs e)
		{
			// Invoke the base method
			base.OnPackageReceived(e);

			// Check what function they called
			switch (e.Command)
			{
				// User Blocked - Fetch List
				case "UserBlockedGetListResponse":
					UserBlockedGetListResponse(e.Json);
					break;

				// User Blocked - Remove
				case "UserBlockedRemoveResponse":
					UserBlockedRemoveResponse(e.Json);
					break;

				// Ping - Response
				case "PingResponse":
					// The ping reply's string value is only written to the log.
					Log.Current.WriteLine(JsonConvert.DeserializeObject<bssStringResponse>(e.Json).Value, false);
					break;

				// Unknown
				default:
					Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
					break;
			}
		}
		#endregion


		#region "Web Request Callbacks"
		/// <summary>
		/// UserBlockedGetListResponse
		/// </summary>
		/// <param name="json"></param>
		private void UserBlockedGetListResponse(string json)
		{
			try
			{
				this.HasFetchedData = true;
				// Replaces the backing list wholesale with the server's list before the bound
				// properties are refreshed.
				this._blocked = JsonConvert.DeserializeObject<bssUserBlockedCollection>(json).UserBlocked;
				this.PropUpdate("Blocked;BlockedTitle;NoBlockedVisible");
				base.UIHideSpinner();
			}
			catch (System.Exception e)
			{
				Log.Current.Exception(e);
			}
		}

		/// <summary>
		/// UserBlockedRemoveResponse
		/// </summary>
		/// <param name="json"></param>
		private async void UserBlockedRemoveResponse(string json)
		{
			var response = JsonConvert.DeserializeObject<bssBooleanResponse>(json);
			if (!response.Result)
				await base.UIPopupAlert("ErrorOccurred", "PageBlockedRemoveError", "Okay");
			else
			{
				this.PropUpdate("Blocked;BlockedTitle;NoBlockedVisible");
			}

			// Requests the list again whether or not the removal succeeded, without awaiting the
			// send. Its response refreshes the bindings and hides the spinner shown when the
			// removal started.
			_ = Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "UserBlockedGetList", new bssUserRequest(Session.Current.User.UserId)));
		}

		/// <summary>
		/// FriendRemoveResponse
		/// </summary>
		/// <param name="json"></param>
		private async void FriendRemoveResponse(string json)
		{
			var response = JsonConvert.DeserializeObject<bssBooleanResponse>(json);
			if (!response.Result)
				await base.UIPopupAlert("ErrorOccurred", "PageBlockedRemoveFriendError", "Okay");
			else
			{
				// Looks up the session friend whose UserId equals DeletedFriendId and removes that
				// entry from the session list.
				Session.Current.Friends.Remove(Session.Current.Friends.Find(f => f.UserId == this.DeletedFriendId));
			}

			// These steps run after either outcome, so after an error they happen only once the
			// alert has been dismissed.
			this.ShouldReload = true;
			this.PropUpdate("Blocked;BlockedTitle;NoBlockedVisible");
			base.UIHideSpinner();
		}
		#endregion
	}
}
