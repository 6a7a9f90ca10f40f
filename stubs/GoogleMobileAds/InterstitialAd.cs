// Stand-in for the mobile ads SDK's interstitials: a requested ad loads at once and shows as a plain full-screen page over the app that the person closes.
using System;
using Android.Content;
using Xamarin.Forms;

namespace Android.Gms.Ads
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class InterstitialAd : Java.Lang.Object
	{
		public InterstitialAd(Context context)
		{
		}

		public string AdUnitId { get; set; }

		public bool IsLoaded { get; private set; }

		public void LoadAd(AdRequest request)
		{
			IsLoaded = true;
			Console.Error.WriteLine("Interstitial loaded: " + AdUnitId);
		}

		/// <summary>
		/// An interstitial is shown once; the app loads another to show again.
		/// </summary>
		public void Show()
		{
			if (!IsLoaded)
				return;
			IsLoaded = false;
			var close = new Button { Text = "Close ad" };
			var adPage = new ContentPage { Title = "Ad", Content = new StackLayout { Children = { new Label { Text = "Advertisement " + AdUnitId }, close } } };
			close.Clicked += async (s, e) => await adPage.Navigation.PopModalAsync();
			Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(adPage);
		}
	}
}
