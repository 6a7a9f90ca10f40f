/*
 * Shows a time-limited no-ads offer to non-VIP users whose account is more than a day old, and
 * handles buying or dismissing it. The constructor binds a ShopVM and runs the availability check.
 * The check stores the offer's expiry in Preferences under a key built from CurrentOfferShown, and
 * a timer keeps the countdown label current. Tapping buy subscribes this control to socket
 * packages before the purchase starts. A successful server response, like a confirmed dismissal,
 * writes the current time as the expiry, so the next check hides the offer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JalbeZo.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

using IxlevelShared;

using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Pages;
using Ixlevel.Forms.Templates;
using Ixlevel.Forms.Controls;
using Rg.Plugins.Popup.Services;

namespace Ixlevel.Forms.Controls
{
	public partial class qOffer : ContentView
	{

		#region - Variables -

		/// <summary>
		/// Set by CheckIfOfferIsAvailable and reused by OnPackageReceived to build the Preferences
		/// key whose expiry it overwrites.
		/// </summary>
		string CurrentOfferShown = "";

		#endregion



		#region - Constructor -

		public qOffer ()
		{
			InitializeComponent ();

			this.BindingContext = new ShopVM(null, false);

			CheckIfOfferIsAvailable ();
				
		}

		#endregion



		#region - Functions -

		void CheckIfOfferIsAvailable(){
			DateTime OfferExpires;
			string Goals = "";

			bool IsVIP = Ixlevel.Forms.Helpers.Session.Current.User.IsVIP;
			// The cast truncates, so 1.9 days counts as 1 and the offer is not shown until two
			// full days have passed.
			int DaysSinceJoined = (int)((DateTime.Now - Ixlevel.Forms.Helpers.Session.Current.User.Created).TotalDays);
			double DaysSinceLastLogin = (DateTime.Now - Ixlevel.Forms.Helpers.Session.Current.User.LastLogin).TotalDays;
			int NumberOfGames = Ixlevel.Forms.Helpers.Session.Current.Games.Count;
			int NumberOfGamesStarted = Ixlevel.Forms.Helpers.Session.Current.Games.FindAll (g => g.isGameFinished == false).Count;


			// Hidden first so that every path that doesn't qualify leaves the control invisible.
			this.IsVisible = false;
			Offer01.IsVisible = false;


			if (!IsVIP || Goals.Equals("Offer01")) {

				if ( (DaysSinceJoined > 1 && DaysSinceJoined <= 10000) || Goals.Equals("Offer01") ) {

					CurrentOfferShown = "Offer01";

					OfferExpires = Preferences.Get (CurrentOfferShown+"Expires", DateTime.Now.AddDays(3));
					if (Goals.Equals(CurrentOfferShown) && OfferExpires < DateTime.Now)
						OfferExpires = DateTime.Now.AddMinutes (31);

					if (OfferExpires >= DateTime.Now) {

						Preferences.Set (CurrentOfferShown+"Expires", OfferExpires);
						lblOffer01Expire.Text = UtilIxlevel.Current.GetDateUntil (OfferExpires);
						this.IsVisible = true;
						Offer01.IsVisible = true;

						// Refreshes the countdown every five seconds; returning false stops the
						// timer and hides the offer once the captured expiry has passed.
						Device.StartTimer (TimeSpan.FromSeconds (5), () => {
							if (OfferExpires > DateTime.Now){

								lblOffer01Expire.Text = UtilIxlevel.Current.GetDateUntil (OfferExpires);
								return true;

							} else {
								this.IsVisible = false;
								Offer01.IsVisible = false;
								return false;
							}

						});

					}

				}

			}

		}

		async void Offer01_Clicked(object sender, EventArgs e){
			// Subscribes before starting the purchase so the server's confirmation packet reaches
			// this control, once however often the button is tapped.
			Socket.Current.OnPackageReceived -= OnPackageReceived;
			Socket.Current.OnPackageReceived += OnPackageReceived;

			bool sent;
			// The product id differs per platform, while both calls tag the purchase with the same
			// offer name.
			if (DeviceInfo.Platform == DevicePlatform.iOS){
				sent = await ((ShopVM)BindingContext).IAPBuyProduct ("dk.elvolor.iphone.ixlevel.iap.noads", "Offer01");
			} else {
				sent = await ((ShopVM)BindingContext).IAPBuyProduct ("noads", "Offer01");
			}
			// A cancelled or failed purchase sends nothing to the server, so no packet will come.
			if (!sent)
				Socket.Current.OnPackageReceived -= OnPackageReceived;

		}

		async void Offer01Close_Clicked(object sender, EventArgs e){


			// Stays -1 until the popup's OnAnswered callback fires; the loop below polls it every
			// 100 ms without blocking the UI thread.
			int answer = -1;
			PopupAlert popup = new PopupAlert ("AlertAreYouSure", "Offer01Close", "Yes", "No");
			popup.OnAnswered += delegate(int a) {
				answer = a;
			};
			await PopupNavigation.Instance.PushAsync (popup);

			while (answer < 0) {
				await Task.Run (() => {
					Thread.Sleep (100);
				});
			}

			if (answer == 0) {
				Log.Current.WriteLine ("Dismissing : Offer01");

				this.IsVisible = false;
				Offer01.IsVisible = false;
				Preferences.Set ("Offer01Expires", DateTime.Now);
			}
		}

		/// <summary>
		/// The four purchase responses are handled alike: the JSON goes to ShopVM, and a true
		/// Result hides the offer and expires it on the main thread.
		/// </summary>
		public void OnPackageReceived(bssPackageEventArgs  e)
		{
			bssBooleanResponse	resZ  = new bssBooleanResponse ();

			switch (e.Command) {
				case "TokenAddResponse":
					((ShopVM) BindingContext).TokenAddResponse(e.Json);

					resZ = JsonConvert.DeserializeObject<bssBooleanResponse> (e.Json);
					if (resZ.Result) { Device.BeginInvokeOnMainThread (() => {
							this.IsVisible = false;
							Preferences.Set (CurrentOfferShown+"Expires", DateTime.Now); });	}
					break;

				case "TokenAddGoogleResponse":
					((ShopVM) BindingContext).TokenAddResponse(e.Json);

					resZ = JsonConvert.DeserializeObject<bssBooleanResponse> (e.Json);
					if (resZ.Result) { Device.BeginInvokeOnMainThread (() => {
							this.IsVisible = false;
							Preferences.Set (CurrentOfferShown+"Expires", DateTime.Now); });	}
					break;

				case "NoAdsAddResponse":
					((ShopVM) BindingContext).NoAdsAddResponse(e.Json);

					resZ = JsonConvert.DeserializeObject<bssBooleanResponse> (e.Json);
					if (resZ.Result) { Device.BeginInvokeOnMainThread (() => {
							this.IsVisible = false;
							Preferences.Set (CurrentOfferShown+"Expires", DateTime.Now); });	}
					break;

				case "NoAdsAddGoogleResponse":
					((ShopVM) BindingContext).NoAdsAddResponse(e.Json);

					resZ = JsonConvert.DeserializeObject<bssBooleanResponse> (e.Json);
					if (resZ.Result) { Device.BeginInvokeOnMainThread (() => {
							this.IsVisible = false;
							Preferences.Set (CurrentOfferShown+"Expires", DateTime.Now); });	}
					break;

				// A ping reply is only logged.
				case "PingResponse":
					bssStringResponse PingResponse = JsonConvert.DeserializeObject<bssStringResponse> (e.Json);
					Log.Current.WriteLine (PingResponse.Value, false);
					break;

				default:
					Log.Current.WriteLine ("> no function called ... (cmd: "+e.Command+")");
					break;

			}
		}

		#endregion
	}
}
