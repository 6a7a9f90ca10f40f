using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalbeZo.Helpers;
using Newtonsoft.Json;
using IxlevelShared;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
	/// <summary>
	/// View model for the main page: the top buttons, the title's settings/new game/debug buttons
	/// and the games list. It stays hooked to the socket while other pages are shown, so the list
	/// follows the opponents' moves (GameUpdate) and the token count follows purchases.
	/// </summary>
	internal class MainVM : BaseViewModelIxlevel, INotifyPropertyChanged
	{
		private MainPage parent;
		private bool _isRefreshing;

		public ICommand CmdLeft { get; private set; } // settings
		public ICommand CmdRight { get; private set; } // new game
		public ICommand CmdDebug { get; private set; }
		public ICommand CmdShop { get; private set; }
		public ICommand CmdLeaderboards { get; private set; }
		public ICommand CmdTournement { get; private set; }
		public ICommand CmdPullToRefresh { get; private set; }
		public ICommand CmdGameClicked { get; private set; }
		public ICommand CmdCleanupGames { get; private set; }

		public bssGame ClickedGame { get; set; }

		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set { _isRefreshing = value; PropUpdate("IsRefreshing"); }
		}

		/// <summary>
		/// The session's games in groups: your turn (1), their turn (2), finished (3, the group
		/// with the clean-up button); empty groups are left out, the last played first.
		/// </summary>
		public ObservableCollection<bssGroupedGame> GameGroups { get; private set; } = new ObservableCollection<bssGroupedGame>();

		public bool HasGames => Session.Current.Games.Count > 0;

		public string Tokens => Session.Current.User.Tokens.ToString();

		public string TokensAccessability => Tokens + " " + "ShopTokens".Translate();

		public bool ShowTournement { get; set; } = true;

		public MainVM(MainPage parentPage)
		{
			parent = parentPage;
			IsPackageHookPermanent = true;
			// A push brings the game's news: the list is reloaded and the game opened from it.
			Session.Current.OnPushRecieved = () => CmdPullToRefresh.Execute(null);

			CmdLeft = new Command(async (ctx) =>
			{
				var page = new SettingsPage();
				page.OnCloseClicked += async () => await parent.Navigation.PopAsync();
				await Open(page);
			});

			CmdRight = new Command(async (ctx) =>
			{
				if (IsCommandBusy) return; IsCommandBusy = true;
				var page = new GameAddPage(null);
				page.OnCloseClicked += async (mode) => await parent.Navigation.PopModalAsync();
				await parent.PushModalSheetAsync(page);
				IsCommandBusy = false;
			});

			CmdDebug = new Command(async (ctx) =>
			{
				var page = new StylesPage();
				page.OnCloseClicked += async () => await parent.Navigation.PopAsync();
				await Open(page);
			});

			CmdShop = new Command(async (ctx) =>
			{
				var page = new ShopPage();
				page.OnCloseClicked += async () => await parent.Navigation.PopAsync();
				await Open(page);
			});

			CmdLeaderboards = new Command(async (ctx) =>
			{
				var page = new LeaderboardsPage();
				page.OnCloseClicked += async (mode) => await parent.Navigation.PopAsync();
				await Open(page);
			});

			CmdTournement = new Command(async (ctx) =>
			{
				var page = new TourPage();
				page.OnCloseClicked += async () => await parent.Navigation.PopAsync();
				await Open(page);
			});

			// The list's tap passes the tapped row's event (ClickedGame stays unset, nothing is
			// selected).
			CmdGameClicked = new Command(async (ctx) =>
			{
				var game = ctx as bssGame ?? (ctx as ItemTappedEventArgs)?.Item as bssGame;
				if (game != null)
					await Open(new GamePlayPage(game));
			});

			CmdCleanupGames = new Command(async (ctx) =>
			{
				if (IsCommandBusy) return; IsCommandBusy = true;
				if (await UIPopupAlert("AlertAreYouSure", "CleanupGamesSure", "Yes", "No") == 0)
					foreach (var game in Session.Current.Games.FindAll(g => g.isGameFinished))
						await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "GameHide", new bssUserRequest(Session.Current.User.UserId, game.GameId)));
				IsCommandBusy = false;
			});

			CmdPullToRefresh = new Command(async (ctx) =>
			{
				IsRefreshing = true;
				await LoadGames();
			});
		}

		Task LoadGames()
		{
			return Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "GamesGetList", new bssUserRequest(Session.Current.User.UserId)));
		}

		async Task Open(Page page)
		{
			if (IsCommandBusy) return; IsCommandBusy = true;
			await parent.Navigation.PushAsync(page);
			IsCommandBusy = false;
		}

		/// <summary>
		/// The game cell's context action: hide a finished game, give up a running one.
		/// </summary>
		public async void OnContextMenu(bssGame game)
		{
			if (IsCommandBusy) return; IsCommandBusy = true;
			string command = game.isGameFinished ? "GameHide" : "GameGiveUp";
			if (await UIPopupAlert("AlertAreYouSure", command + "Sure", "Yes", "No") == 0)
				await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, command, new bssUserRequest(Session.Current.User.UserId, game.GameId)));
			IsCommandBusy = false;
		}

		/// <summary>
		/// A push named a game (MainActivity sets RedirectGameId, and RedirectToChat for rd=c) and
		/// the list has been reloaded: back to this page, then that game, and its chat over it.
		/// </summary>
		async void OpenRedirectGame()
		{
			var game = Session.Current.Games.Find(g => g.GameId == Session.Current.RedirectGameId);
			bool toChat = Session.Current.RedirectToChat;
			Session.Current.RedirectGameId = 0;
			Session.Current.RedirectToChat = false;
			if (game == null)
				return;
			await parent.Navigation.PopToRootAsync();
			await parent.Navigation.PushAsync(new GamePlayPage(game));
			if (toChat)
				await parent.Navigation.PushAsync(new ChatPage(game));
		}

		public override async Task OnInit(bool reload)
		{
			await base.OnInit(reload);
			IsRefreshing = true;
			await LoadGames();
		}

		/// <summary>
		/// Back from another page the list is shown as the session has it, then as the server
		/// has it (the chats' unread counts are the server's).
		/// </summary>
		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			UpdateGameGroups();
			Propdate("Tokens;TokensAccessability");
			if (IsInitialized)
				await LoadGames();
		}

		void UpdateGameGroups()
		{
			var groups = Session.Current.Games.OrderByDescending(g => g.LastPlayed)
				.GroupBy(g => g.isGameFinished ? 3 : g.CurrentUserId == Session.Current.User.UserId ? 1 : 2)
				.OrderBy(x => x.Key).Select(x =>
				{
					var group = new bssGroupedGame { CollectionSort = x.Key, CollectionName = new[] { "GameYourTurn", "GameTheirTurn", "GameFinished" }[x.Key - 1].Translate() };
					group.AddRange(x);
					return group;
				});
			GameGroups = new ObservableCollection<bssGroupedGame>(groups);
			Propdate("GameGroups;HasGames");
		}

		/// <summary>
		/// Puts a game the server sent in the session's list, in place of the one with its id or
		/// first.
		/// </summary>
		void SetGame(bssGame game)
		{
			int i = Session.Current.Games.FindIndex(g => g.GameId == game.GameId);
			if (i >= 0)
				Session.Current.Games[i] = game;
			else
				Session.Current.Games.Insert(0, game);
		}

		public override void OnPackageReceived(bssPackageEventArgs e)
		{
			base.OnPackageReceived(e);

			switch (e.Command)
			{
				case "GamesGetListResponse":
					var games = JsonConvert.DeserializeObject<List<bssGame>>(e.Json);
					Device.BeginInvokeOnMainThread(() =>
					{
						Session.Current.Games = games;
						IsRefreshing = false;
						UpdateGameGroups();
						// a main page left by a logout keeps its hook; the app's own page opens the game
						if (Session.Current.RedirectGameId > 0 && parent.Parent == Application.Current.MainPage)
							OpenRedirectGame();
					});
					break;
				case "GameUpdate":
				case "GameGiveUpResponse":
					var game = JsonConvert.DeserializeObject<bssGame>(e.Json);
					if (game.GameId > 0)
						Device.BeginInvokeOnMainThread(() => { SetGame(game); UpdateGameGroups(); });
					break;
				case "ChatAddLine":
					// a line for a game's chat while the list is shown: its unread count
					if (IsVisible)
						LoadGames();
					break;
				case "GameHideResponse":
					var hidden = JsonConvert.DeserializeObject<bssBooleanResponse>(e.Json);
					if (hidden.Result)
						Device.BeginInvokeOnMainThread(() => { Session.Current.Games.RemoveAll(g => g.GameId == hidden.Value); UpdateGameGroups(); });
					break;
				case "TokenAddResponse":
				case "TokenAddGoogleResponse":
				case "NoAdsAddResponse":
				case "NoAdsAddGoogleResponse":
					// ShopVM sets the count once its popup is answered; the main page shows it at once.
					var res = JsonConvert.DeserializeObject<bssBooleanResponse>(e.Json);
					if (res.Result && (e.Command.StartsWith("TokenAdd") || res.Reason == "Offer01"))
						Session.Current.User.Tokens = res.Value;
					Device.BeginInvokeOnMainThread(() => Propdate("Tokens;TokensAccessability"));
					break;
			}
		}
	}
}
