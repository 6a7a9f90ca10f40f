// Stand-in for the mobile ads SDK's interstitials: a requested ad is loaded at once and shows as a plain full-screen page that the person closes.
using System;
using Android.Content;
using Xamarin.Forms;

namespace Ad
{
	public class AdMob
	{
		string unitId;
		bool loaded;

		public AdMob(Context context)
		{
		}

		public void CreateAndRequestInterstitial(string unitId)
		{
			this.unitId = unitId;
			loaded = true;
			Console.Error.WriteLine("Interstitial loaded: " + unitId);
		}

		/// <summary>
		/// Shows the loaded ad over the page; closing it requests the next one, as an interstitial is shown once.
		/// </summary>
		public async void ShowInterstitial(Page page)
		{
			if (!loaded)
				return;
			loaded = false;
			var close = new Button { Text = "Close ad" };
			var adPage = new ContentPage { Title = "Ad", Content = new StackLayout { Children = { new Label { Text = "Advertisement " + unitId }, close } } };
			close.Clicked += async (s, e) =>
			{
				await adPage.Navigation.PopModalAsync();
				CreateAndRequestInterstitial(unitId);
			};
			await page.Navigation.PushModalAsync(adPage);
		}
	}
}
