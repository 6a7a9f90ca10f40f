/*
 * View model for a settings page. Its commands push sub-pages onto the owning page's navigation
 * stack, ask for confirmation before sending logout or profile-delete requests over the shared
 * socket, and close the page. The server's replies arrive later through OnPackageReceived. A
 * logout or delete reply ends the session and replaces the main page with a login page on the main
 * thread. The three guarded commands share the IsCommandBusy flag, so a second tap is ignored
 * while one of them is still awaiting.
 */
using System;
using System.ComponentModel;
using JalbeZo.Helpers;
using Xamarin.Forms;
using NavigationSam;
using System.Windows.Input;
using IxlevelShared;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using Xamarin.Essentials;

namespace Ixlevel.Forms.Pages
{
	internal class SettingsVM : BaseViewModelIxlevel, INotifyPropertyChanged
	{
		/// <summary>
		/// Supplies the Navigation used for every push and the Close_Clicked handler that CmdRight
		/// calls.
		/// </summary>
		private SettingsPage parent;
		private string _dummy = "";

		public ICommand CmdLogout { get; private set; }
		public ICommand CmdDeleteProfile { get; private set; }
		public ICommand CmdPushPage { get; private set; }
		public ICommand CmdRight { get; private set; } // right-button on basepage

		// =================================================== PROPERTIES

		public bool IsVIP => Session.Current.User.IsVIP;
		/// <summary>
		/// Reads and writes go straight through to Settings.Current, and this setter raises no
		/// change notification.
		/// </summary>
		public bool IsSoundEnabled
		{
			get { return Settings.Current.UseSound; }
			set { Settings.Current.UseSound = value; }
		}

		public string Dummy { get { return _dummy; } set { _dummy = value; PropUpdate(); } }
		public Thickness PagePadding => new Thickness(10, 10, 5, 10);

		public SettingsVM(SettingsPage parentPage)
		{
			parent = parentPage;

			// The command parameter is cast to string and compared against fixed page names. A
			// name that matches no branch pushes nothing but still clears the busy flag.
			CmdPushPage = new Command(async (ctx) =>
			{
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;

					var mode = (string)ctx;
					if (mode.Equals("About"))
					{
						var page = new AboutPage();
						await parent.Navigation.PushAsync(page);
					}

					else if (mode.Equals("Help"))
					{
						var page = new HelpPage();
						await parent.Navigation.PushAsync(page);
					}

					else if (mode.Equals("Faq"))
					{
					}

					else if (mode.Equals("Support"))
					{
						var page = new ContactPage(false);
						await parent.Navigation.PushAsync(page);
					}

					else if (mode.Equals("ProfileEdit"))
					{
						var page = new ProfileEditPage();
						await parent.Navigation.PushAsync(page);
					}

					else if (mode.Equals("ProfileShow"))
					{
						var friend = Session.Current.User.ToFriend();
						// When ToFriend yields null, no profile page is shown.
						if (friend != null)
						{
							var page = new FriendShowPage(friend, true);
							await parent.Navigation.PushAsync(page);
						}
					}

					else if (mode.Equals("Friends"))
					{
						var page = new FriendsPage(false);
						await parent.Navigation.PushAsync(page);
					}

					else if (mode.Equals("Blocked"))
					{
						var page = new BlockedPage();
						await parent.Navigation.PushAsync(page);
					}

					else if (mode.Equals("Shop"))
					{
						var page = new ShopPage();
						// The shop page's close button pops the shop page back off this navigation
						// stack.
						page.OnCloseClicked += async () => await parent.Navigation.PopAsync();
						await parent.Navigation.PushAsync(page);
					}

					IsCommandBusy = false;
				}
			});

			CmdLogout = new Command(async (ctx) =>
			{
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;

					var answer = await UIPopupAlert("AlertAreYouSure", "AlertLogoutSure", "Yes", "No");
					// Index 0 is the first button, "Yes". Any other answer cancels without sending
					// anything.
					if (answer.Equals(0))
					{
						// The spinner stays up after sending and is hidden only in
						// OnPackageReceived when the reply arrives.
						await UIShowSpinner(Extension.Translate("SpinnerType.Default"), 30);
						var pkg = new bssCommandPackage(Settings.Current.ProtocolVersion, "UserLogout", new bssUserLogout(Session.Current.User.Username, Session.Current.User.Password, Session.Current.User.FacebookId, Settings.Current.DeviceUdid));
						// The session is not ended here. That happens when UserLogoutResponse
						// comes back.
						await Socket.Current.SendPackageAsync(pkg);
					}

					IsCommandBusy = false;
				}
			});

			CmdDeleteProfile = new Command(async (ctx) =>
			{
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;

					var answer = await UIPopupAlert("AlertAreYouSure", "AlertDeleteProfileSure", "Yes", "No");
					if (answer.Equals(0))
					{
						await UIShowSpinner(Extension.Translate("SpinnerType.Default"), 30);

						Log.Current.WriteLine("Sending UserDelete package to server : " + Session.Current.User.Username + ", AppleId: " + Session.Current.User.AppleId + ", FacebookId: " + Session.Current.User.FacebookId + ", GoogleId: " + Session.Current.User.GoogleId);
						await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "UserDelete", new bssUserDelete(Session.Current.User.Username, Session.Current.User.Password, Session.Current.User.FacebookId, Session.Current.User.AppleId, Session.Current.User.GoogleId)));
					}

					IsCommandBusy = false;
				}
			});

			// Forwards the base page's right button to the page's close handler, with no sender or
			// event args.
			CmdRight = new Xamarin.Forms.Command(async (ctx) =>
			{
				parent.Close_Clicked(null, null);
			});
		}

		public override void OnPackageReceived(bssPackageEventArgs e)
		{
			base.OnPackageReceived(e);

			switch (e.Command)
			{
				// Breaks out to the shared logout code below the switch. Every other case returns
				// early.
				case "UserLogoutResponse":
					// this is the response of a valid logout
					break;

				case "UserDeleteResponse":
					// The session and MainPage changes are queued onto the main thread because
					// they touch the UI.
					MainThread.BeginInvokeOnMainThread(() =>
					{
						UIHideSpinner();

						// reset user settings
						if (!Session.Current.User.Username.Equals("")) // if it was not facebook registered
						{
							Settings.Current.Username = "";
							Settings.Current.Password = "";
						}
						Session.Current.Logout();
						// Assigning a new MainPage drops the whole existing navigation stack,
						// settings page included.
						Xamarin.Forms.Application.Current.MainPage = new NavigationPageSam(new UserLoginPage());

						// The alert task is discarded, so the queued action finishes without
						// waiting for the user.
						_ = UIPopupAlert("ProfileNowDeleted", "ProfileNowDeleted", "Okay");
					});

					return;

				case "PingResponse":
					// A ping reply carries a single string value, which is only logged.
					var reply = Newtonsoft.Json.JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
					Log.Current.WriteLine(reply.Value);
					return;

				default:
					Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
					return;
			}

			MainThread.BeginInvokeOnMainThread(() =>
			{
				Session.Current.Logout();
				Xamarin.Forms.Application.Current.MainPage = new NavigationPageSam(new UserLoginPage());
			});

			// This call runs right away on the calling thread, while the logout queued above may
			// not have run yet.
			UIHideSpinner();
		}
	}
}
