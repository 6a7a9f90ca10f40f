using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using JalbeZo.Helpers;
using IxlevelShared;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using Xamarin.Forms;

namespace Ixlevel.Forms.Pages
{
	/// <summary>
	/// View model for the main page: the top buttons, the title's settings/new game/debug buttons
	/// and the games list.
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

		public ObservableCollection<bssGroupedGame> GameGroups { get; private set; } = new ObservableCollection<bssGroupedGame>();

		public bool HasGames => Session.Current.Games.Count > 0;

		public string Tokens => Session.Current.User.Tokens.ToString();

		public string TokensAccessability => Tokens + " " + "ShopTokens".Translate();

		public bool ShowTournement { get; set; } = true;

		public MainVM(MainPage parentPage)
		{
			parent = parentPage;

			CmdLeft = new Command(async (ctx) =>
			{
				if (IsCommandBusy) return; IsCommandBusy = true;
				await parent.Navigation.PushAsync(new SettingsPage());
				IsCommandBusy = false;
			});

			CmdDebug = new Command(async (ctx) =>
			{
				if (IsCommandBusy) return; IsCommandBusy = true;
				await parent.Navigation.PushAsync(new DebuggerPage());
				IsCommandBusy = false;
			});

			CmdShop = new Command(async (ctx) =>
			{
				if (IsCommandBusy) return; IsCommandBusy = true;
				await parent.Navigation.PushAsync(new ShopPage());
				IsCommandBusy = false;
			});

			CmdLeaderboards = new Command(async (ctx) =>
			{
				if (IsCommandBusy) return; IsCommandBusy = true;
				await parent.Navigation.PushAsync(new LeaderboardsPage());
				IsCommandBusy = false;
			});

			// Game add, tournaments, game play and the games list (and its refresh) come with the
			// main page's games list.
			CmdRight = new Command((ctx) => { });
			CmdTournement = new Command((ctx) => { });
			CmdGameClicked = new Command((ctx) => { });
			CmdCleanupGames = new Command((ctx) => { });

			CmdPullToRefresh = new Command((ctx) =>
			{
				IsRefreshing = false;
			});
		}

		/// <summary>
		/// The game cell's context action (hide a finished game, give up a running one).
		/// </summary>
		public void OnContextMenu(bssGame game)
		{
			Log.Current.WriteLine("Context menu on game " + game.GameId + (game.isGameFinished ? " (hide)" : " (give up)"));
		}

		public override async System.Threading.Tasks.Task OnAppearing()
		{
			await base.OnAppearing();
			Propdate("Tokens;TokensAccessability");
		}
	}
}
