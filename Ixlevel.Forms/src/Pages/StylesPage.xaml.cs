/*
 * Demonstration page whose buttons open sample popups or an interstitial ad, with its XAML bound
 * to a StylesVM that receives the page itself.
 */
using System;
using JalbeZo.Bases;
using FFImageLoading.Forms;
using Ixlevel.Forms.Extensions;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Templates;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ixlevel.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StylesPage : BaseContentPage
	{
		public StylesPage()
		{
			InitializeComponent();

			BindingContext = new StylesVM(this);
		}

		private void Button_Clicked(object sender, EventArgs e)
		{
			// The ad service is looked up through DependencyService on every click, so a platform
			// implementation of IAdmob must be registered.
			DependencyService.Get<IAdmob>().ShowInterstitial(this);
		}

		private async void Button_PopupAlert(object sender, EventArgs e)
		{
			var confirm = new PopupAlert("ErrorOccurred", "PageBlockedRemoveFriendError", "Okay", "Cancel");
			await PopupNavigation.Instance.PushAsync(confirm);
		}

		private async void Button_PopupActionSheet(object sender, EventArgs e)
		{
			var list = "";
			// The action sheet entries are built as one string: each is a key, a comma, then its
			// text, ending in a semicolon.
			list += "Camera,"+"MediaTakeNewPhoto"+";";
			list += "Picker,"+"MediaChooseExistingPhoto"+";";

			var confirm = new PopupActionSheet("ErrorOccurred", "PageBlockedRemoveFriendError", list);
			await PopupNavigation.Instance.PushAsync(confirm);
		}

		private async void Button_PopupGameCard(object sender, EventArgs e)
		{
			// Takes the first question of the first category of the first current game, so it
			// throws if any of those collections is empty.
			var confirm = new PopupGameCard("Tester til 100", Session.Current.Games[0].Categories[0].Questions[0], Session.Current.Games[0].GameTypeId, 60, 5);
			confirm.OnAnswerClicked += (question, answer, countdownScore) => { };
			await PopupNavigation.Instance.PushAsync(confirm);
		}
	}
}
