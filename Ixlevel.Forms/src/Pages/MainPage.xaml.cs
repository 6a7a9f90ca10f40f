/*
 * Builds the main page around a MainVM given the page itself, blocks back presses, and routes
 * game-cell right-clicks to that view model.
 */
using JalbeZo.Bases;
using JalbeZo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation ( XamlCompilationOptions.Compile )]
	public partial class MainPage : BaseContentPage
	{
		public MainPage ( )
		{
			InitializeComponent ( );
			this.BindingContext = new MainVM ( this );
			Sizer.Current.AddSizeControls ( SizeRoot );
		}

		protected override bool OnBackButtonPressed ( )
		{
			// disable back
			return true;
		}

		void lvGames_ItemTapped ( object sender, ItemTappedEventArgs e )
		{
		}

		/// <summary>
		/// The cast relies on BindingContext still holding the MainVM set in the constructor;
		/// replacing it with another type makes this throw.
		/// </summary>
		void GameViewCell_OnRightClicked ( IxlevelShared.bssGame g )
		{
			((MainVM)this.BindingContext).OnContextMenu ( g );
		}
	}
}
