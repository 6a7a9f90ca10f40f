/*
 * Drives the shop screen: it loads the in-app product catalogue, shapes it into token packs and an
 * ad-free item for display, runs purchases and restores through Plugin.InAppBilling, and forwards
 * each finished transaction to the server as a receipt package over the socket. FetchProductsAsync
 * fills Products, using fixed sample items on a simulator or virtual device and store data
 * otherwise, then raises change notifications so TokensUI, AdFreeUI and IsProductsVisible are read
 * again. CmdBuy and CmdRestore call IAPBuyProduct or IAPRestoreProduct, and both hand the purchase
 * to CreateAndSendReceipt. The server's answer arrives later through OnPackageReceived, whose
 * handlers hide the spinner left up since the store call, update the session user and show an
 * alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Timers;
	
using IxlevelShared;

using JalbeZo.Helpers;
using Ixlevel.Forms.Helpers;
	
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.SimpleAudioPlayer;
using Rg.Plugins.Popup.Services;


namespace Ixlevel.Forms.Pages
{
	class ShopVM : Bases.BaseViewModelIxlevel
	{        				
		/// <summary>
		/// In-memory product list; the Products getter replaces it whenever a JSON list is stored
		/// in Preferences, and IsProductsVisible reads it directly.
		/// </summary>
		List<Plugin.InAppBilling.InAppBillingProduct> _products = new List<Plugin.InAppBilling.InAppBillingProduct>();
		
		/// <summary>
		/// Cached display list for token packs, rebuilt by TokensUI only while it is null or empty.
		/// </summary>
		List<IAPProduct> _tokensUI;
		/// <summary>
		/// Cached display list for the ad-free item, rebuilt by AdFreeUI only while it is null or
		/// empty.
		/// </summary>
		List<IAPProduct> _adFreeUI;

		/// <summary>
		/// Same page object as vmPage, kept with its concrete type so CmdRight can call
		/// Close_Clicked on it.
		/// </summary>
		ShopPage parent;
		/// <summary>
		/// When false, the constructor creates no commands and shows no spinner, so CmdRight,
		/// CmdBuy and CmdRestore stay null.
		/// </summary>
		bool IsShopPage;

		public ICommand CmdBasic { get; private set; }

		public ICommand CmdRight { get; private set; }

		public ICommand CmdBuy { get; private set; }
		
		public ICommand CmdRestore { get; private set; }
		
		/// <summary>
		/// Thickness takes left, top, right, bottom, so each cell gets 5 units of space on its
		/// right and bottom only.
		/// </summary>
		public Thickness CellPadding {
			get { return new Thickness(0, 0, 5, 5); }
		}
		
		public List<Plugin.InAppBilling.InAppBillingProduct> Products
		{
			get {
				// An empty string is the default for the "IAPProducts" key and marks that no list
				// has been stored yet.
				string json = Xamarin.Essentials.Preferences.Get("IAPProducts", "");
				
				// When JSON is stored, every read swaps _products for a freshly deserialized list;
				// otherwise the current in-memory list is returned.
				if (!json.Equals("")) {
					_products = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Plugin.InAppBilling.InAppBillingProduct>>(json);
					JalbeZo.Helpers.Log.Current.WriteLine("Fetched " + _products.Count.ToString() + " products from Preferences!");					
				}
			
				return _products;
			}
			
			// Keeps the field and the stored JSON under "IAPProducts" in step, so later reads of
			// the getter return the same items.
			set {
				_products = value;
				
				string json = Newtonsoft.Json.JsonConvert.SerializeObject(value);
				Xamarin.Essentials.Preferences.Set("IAPProducts", json);
			}
		}
		
		public List<IAPProduct> TokensUI
		{
			get {
				// Rebuilding only on an empty cache means a catalogue that changes after the first
				// non-empty build is not picked up here.
				if (_tokensUI == null || _tokensUI.Count == 0) {
					_tokensUI = new List<IAPProduct>();

					foreach(Plugin.InAppBilling.InAppBillingProduct product in Products) {
						// Store ids differ by platform, so each platform has its own filter and
						// its own way to pull the pack size out of the id.
						if (DeviceInfo.Platform == DevicePlatform.iOS) {
							if (product.ProductId.Contains("iap.lifelines")) {
								// Takes the text after the last dot as the pack size, e.g.
								// "...iap.lifelines.0025" gives "0025", which parses to 25 and
								// yields the title "25 " plus the translated "ShopTokens" text.
								string title = Int32.Parse(product.ProductId.Substring(product.ProductId.LastIndexOf(".") + 1)).ToString() + " " + Extensions.Extension.Translate("ShopTokens");

								// Sort left-pads the localized price to ten characters with zeros
								// so shorter prices order first, e.g. "9,00 kr." becomes "009,00
								// kr." and comes before "017,00 kr.".
								_tokensUI.Add(new IAPProduct{ ProductId = product.ProductId, Name = title, Description = product.Description, Price = product.LocalizedPrice, Sort = product.LocalizedPrice.PadLeft(10, '0') });
							}
						}
						else if (DeviceInfo.Platform == DevicePlatform.Android) {
							if (product.ProductId.Contains("lifelines")) {
								// Skips the nine characters of the "lifelines" prefix, e.g.
								// "lifelines0025" gives "0025" and so 25, and "lifelines250" gives
								// 250.
								string title = Int32.Parse(product.ProductId.Substring(9)).ToString() + " " + Extensions.Extension.Translate("ShopTokens");

								_tokensUI.Add(new IAPProduct{ ProductId = product.ProductId, Name = title, Description = product.Description, Price = product.LocalizedPrice, Sort = product.LocalizedPrice.PadLeft(10, '0') });
							}							
						}
					}					
				}

				// Sorting runs on every read, including when the cached list is returned
				// unchanged.
				_tokensUI = _tokensUI.OrderBy(x => x.Sort).ToList();

				return _tokensUI;
			}
		}
		
		public List<IAPProduct> AdFreeUI
		{
			get {
				// Same caching rule as TokensUI: the list is rebuilt only while it is null or
				// empty.
				if (_adFreeUI == null || _adFreeUI.Count == 0) {
					_adFreeUI = new List<IAPProduct>();

					foreach(Plugin.InAppBilling.InAppBillingProduct product in Products) {
						if (DeviceInfo.Platform == DevicePlatform.iOS) {
							// Offer ids such as "iap.offer.01" match neither this filter nor the
							// lifelines one, so offers appear in neither display list.
							if (product.ProductId.Contains("iap.noads")) {
								string title = Extensions.Extension.Translate("ShopPlus");

								_adFreeUI.Add(new IAPProduct{ ProductId = product.ProductId, Name = title, Description = product.Description, Price = product.LocalizedPrice, Sort = product.LocalizedPrice.PadLeft(10, '0') });
							}
							
						}
						else if (DeviceInfo.Platform == DevicePlatform.Android) {
							// On Android a plain substring test is used, so any id containing
							// "noads" lands in this list.
							if (product.ProductId.Contains("noads")) {
								string title = Extensions.Extension.Translate("ShopPlus");

								_adFreeUI.Add(new IAPProduct{ ProductId = product.ProductId, Name = title, Description = product.Description, Price = product.LocalizedPrice, Sort = product.LocalizedPrice.PadLeft(10, '0') });
							}							
						}
					}					
				}
				
				_adFreeUI = _adFreeUI.OrderBy(x => x.Sort).ToList();

				return _adFreeUI;
			}
		}
		
		public bool IsProductsVisible
		{			
			get {
				// Reads the field rather than Products, so it reflects whatever list the getter or
				// FetchProductsAsync last left in _products.
				return _products.Count > 0;
			}        
		}

		// The split between regular users and VIP users no longer exists so we can reduce the shop page by using the existing VIP copies
		public double IconSize => UtilIxlevel.Current.AvatarSmallPPI;

		public string[] ShopPlusFeatures {
			get {
				// The translated text holds all features in one string separated by semicolons;
				// each piece becomes one entry.
				return Helpers.Translation.Current.GetTranslation("ShopPlusFeatures").Split(';');
			}
		}
		
		public bool IsInAppAvailable = true;

		/// <summary>
		/// Read straight from the session user on each access; the response handlers raise "Tokens"
		/// after changing it.
		/// </summary>
		public long Tokens => Session.Current.User.Tokens;
		


		/// <summary>
		/// parentPage is stored both in the base class field vmPage and in the typed parent field.
		/// </summary>
		public ShopVM(ShopPage parentPage, bool isShopPage = true) : base()
		{
			vmPage = parentPage;
			
			parent = parentPage;
			IsShopPage = isShopPage;
									
			if (IsShopPage) {
				// The handler only forwards to the page's close handler with null sender and
				// arguments; the command parameter is ignored.
				CmdRight = new Command(async (ctx) => {
					parent.Close_Clicked(null, null);
				});
				
				// IsCommandBusy stops a second tap from starting a parallel purchase; the command
				// parameter must be the product id string.
				CmdBuy = new Command(async (ctx) => {
					if (!IsCommandBusy) {
						IsCommandBusy = true;
						
						string productId = (string)ctx;
						await IAPBuyProduct(productId);
						
						IsCommandBusy = false;
					}
				});
				
				// Uses the same busy flag as CmdBuy, so a restore and a purchase cannot overlap.
				CmdRestore = new Command(async (ctx) => {
					if (!IsCommandBusy) {
						IsCommandBusy = true;

						string productId = (string)ctx;
						await IAPRestoreProduct(productId);
						
						IsCommandBusy = false;
					}
				});
				
				// The spinner opened here is closed by FetchProductsAsync once products are known
				// or loading ends.
				UIShowSpinner(Extensions.Extension.Translate("SpinnerType.Default"), 30);
			}
		}
	
		/// <summary>
		/// The reload flag is ignored; every init fetches the catalogue again.
		/// </summary>
		public override async Task OnInit(bool reload)
		{
			await FetchProductsAsync();
		}
		
		/// <summary>
		/// Fills Products and raises change notifications for the lists derived from it; the
		/// spinner is hidden on each path that ends a fetch.
		/// </summary>
		public async Task FetchProductsAsync()
		{
			// On a simulator or virtual device no store is queried; a fixed catalogue with
			// Danish-krone prices stands in so the shop can still be laid out.
			if (UI.Current.IsSimulator || Xamarin.Essentials.DeviceInfo.DeviceType == DeviceType.Virtual) {					
				Products.Clear();
				
				if (DeviceInfo.Platform == DevicePlatform.iOS) {
					// The iOS sample ids follow the same dotted pattern that TokensUI, AdFreeUI
					// and CreateAndSendReceipt parse.
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "10 lifelines", Description = "Use lifelines to get help.", ProductId = "dk.elvolor.iphone.ixlevel.iap.lifelines.0010", LocalizedPrice = "9,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 9000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "25 lifelines", Description = "Use lifelines to get help.", ProductId = "dk.elvolor.iphone.ixlevel.iap.lifelines.0025", LocalizedPrice = "17,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 17000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "50 lifelines", Description = "Use lifelines to get help.", ProductId = "dk.elvolor.iphone.ixlevel.iap.lifelines.0050", LocalizedPrice = "25,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 25000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "100 lifelines", Description = "Use lifelines to get help.", ProductId = "dk.elvolor.iphone.ixlevel.iap.lifelines.0100", LocalizedPrice = "45,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 45000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "250 lifelines", Description = "Use lifelines to get help.", ProductId = "dk.elvolor.iphone.ixlevel.iap.lifelines.0250", LocalizedPrice = "69,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 69000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "500 lifelines", Description = "Use lifelines to get help.", ProductId = "dk.elvolor.iphone.ixlevel.iap.lifelines.0500", LocalizedPrice = "109,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 109000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "1000 lifelines", Description = "Use lifelines to get help.", ProductId = "dk.elvolor.iphone.ixlevel.iap.lifelines.1000", LocalizedPrice = "169,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 169000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "Remove ads", Description = "Removes all ads from the Ixlevel app.", ProductId = "dk.elvolor.iphone.ixlevel.iap.noads", LocalizedPrice = "25,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 25000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
				}
				else {
					// The Android sample ids match the real Android ids listed further down,
					// including "lifelines250" without a leading zero.
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "10 lifelines", Description = "Use lifelines to get help.", ProductId = "lifelines0010", LocalizedPrice = "9,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 9000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "25 lifelines", Description = "Use lifelines to get help.", ProductId = "lifelines0025", LocalizedPrice = "17,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 17000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "50 lifelines", Description = "Use lifelines to get help.", ProductId = "lifelines0050", LocalizedPrice = "25,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 25000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "100 lifelines", Description = "Use lifelines to get help.", ProductId = "lifelines0100", LocalizedPrice = "45,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 45000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "250 lifelines", Description = "Use lifelines to get help.", ProductId = "lifelines250", LocalizedPrice = "69,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 69000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "500 lifelines", Description = "Use lifelines to get help.", ProductId = "lifelines0500", LocalizedPrice = "109,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 109000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "1000 lifelines", Description = "Use lifelines to get help.", ProductId = "lifelines1000", LocalizedPrice = "169,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 169000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
					Products.Add(new Plugin.InAppBilling.InAppBillingProduct{ Name = "Remove ads", Description = "Removes all ads from the Ixlevel app.", ProductId = "noads", LocalizedPrice = "25,00\u00A0kr.", CurrencyCode = "DKK", MicrosPrice = 25000000, LocalizedIntroductoryPrice = "", IntroductoryPriceCycles = 0, MicrosIntroductoryPrice = 0 });
				}
				
				// These names are raised by hand because the list is changed in place, which by
				// itself sends no change notice to bindings.
				Propdate("Products");
				Propdate("TokensUI");
				Propdate("AdFreeUI");
				Propdate("IsProductsVisible");
				
				await UIHideSpinner();
			}
			else {
				// When a stored catalogue already exists, the spinner is hidden before the store
				// round trip so the known products show at once.
				if (Products.Count > 0) {
					await UIHideSpinner();
				}
				
				// When billing is not supported on the device, nothing is queried and no
				// notifications are raised.
				if (Plugin.InAppBilling.CrossInAppBilling.IsSupported) {					
					var billing = Plugin.InAppBilling.CrossInAppBilling.Current;

					try {
						// Added iap.offer to store ids to support the new offer packs
						string[] productIds;
						
						if (DeviceInfo.Platform == DevicePlatform.iOS) {
							productIds = new[] {"dk.elvolor.iphone.ixlevel.iap.lifelines.0010",
							                    "dk.elvolor.iphone.ixlevel.iap.lifelines.0025",
							                    "dk.elvolor.iphone.ixlevel.iap.lifelines.0050",
							                    "dk.elvolor.iphone.ixlevel.iap.lifelines.0100",
							                    "dk.elvolor.iphone.ixlevel.iap.lifelines.0250",
							                    "dk.elvolor.iphone.ixlevel.iap.lifelines.0500",
							                    "dk.elvolor.iphone.ixlevel.iap.lifelines.1000",
							                    "dk.elvolor.iphone.ixlevel.iap.noads",
							                    "dk.elvolor.iphone.ixlevel.iap.offer.01",
							                    "dk.elvolor.iphone.ixlevel.iap.offer.02",
							                    "dk.elvolor.iphone.ixlevel.iap.offer.03"};
						}
						else {
							productIds = new[] {"lifelines0010",
							                    "lifelines0025",
							                    "lifelines0050",
							                    "lifelines0100",
							                    "lifelines250",
							                    "lifelines0500",
							                    "lifelines1000",
							                    "noads",
							                    "offer01",
							                    "offer02",
							                    "offer03"};
						}
						
						// A failed connection returns from inside the try block, so the finally
						// block still disconnects and raises the notifications.
						var connected = await billing.ConnectAsync(true);
						if (!connected)
							return;
						
						var products = await billing.GetProductInfoAsync(Plugin.InAppBilling.ItemType.InAppPurchase, productIds);
						string productsData = Newtonsoft.Json.JsonConvert.SerializeObject(products);
												
						// The old entries are cleared only after the store call succeeds; if it
						// throws, the previous catalogue stays in place.
						Products.Clear();									
						
						foreach(Plugin.InAppBilling.InAppBillingProduct product in products) {
							Products.Add(product);
						}
					}
					catch (Plugin.InAppBilling.InAppBillingPurchaseException ibpEx) {
						Log.Current.Exception(ibpEx);
					}
					catch (Exception ex) {
						Log.Current.Exception(ex);
					}
					finally {
						// Runs after success, failure and the early return alike, so the billing
						// connection is always closed and bindings refreshed.
						await billing.DisconnectAsync();
						
						Propdate("Products");
						Propdate("TokensUI");
						Propdate("AdFreeUI");
						Propdate("IsProductsVisible");

						UIHideSpinner();
					}
				}
			}
		}
		
		public override async Task OnAppearing() {
			await base.OnAppearing();
		
			// Fires once about 25 ms after the page appears, since the callback returns false, and
			// raises the product and cell properties so bindings re-read them.
			Device.StartTimer(TimeSpan.FromMilliseconds(25), () => {
				Propdate("Products;CellWidth2;CellWidth3;CellWidth4;TokensUI;AdFreeUI");
				Propdate("IsProductsVisible");

				return false;
			});
		}
		
		public override void OnPackageReceived(bssPackageEventArgs e) {
			base.OnPackageReceived(e);

			// The Google variants of each response are handled by the same methods as the plain
			// ones, since the reply has the same shape.
			switch (e.Command) {
				case "TokenAddResponse":
					TokenAddResponse(e.Json);
					break;

				case "TokenAddGoogleResponse":
					TokenAddResponse(e.Json);
					break;
					
				case "NoAdsAddResponse":
					NoAdsAddResponse(e.Json);
					break;

				case "NoAdsAddGoogleResponse":
					NoAdsAddResponse(e.Json);
					break;

				case "PingResponse":
					// A ping reply is only logged.
					bssStringResponse reply = Newtonsoft.Json.JsonConvert.DeserializeObject<bssStringResponse>(e.Json);					
					Log.Current.WriteLine(reply.Value);
					break;
					
				default:
					Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
					break;
			}
		}
		
		/// <summary>
		/// Handles the server's answer to TokenAdd or TokenAddGoogle; it hides the spinner left up
		/// since the purchase and reports the result.
		/// </summary>
		public async void TokenAddResponse(string json)
		{			
			bssBooleanResponse res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssBooleanResponse>(json);
		
			await UIHideSpinner();
			
			// Reason is expected to hold the number of tokens credited, as a numeric string.
			int receivedTokens = Convert.ToInt32(res.Reason);
				
			if (res.Result)	{
				await UIPopupAlert("ShopPageTokensTitle", "ShopPageTokensMessage", "Okay");
				
				// The server's Value replaces the local balance instead of being added to it, and
				// this happens only after the alert is closed.
				Session.Current.User.Tokens = res.Value;
			}
			else {
				await UIPopupAlert("ShopPageTokensTitle", "ShopPageMessageBad", "Okay");
			}
		}
		
		/// <summary>
		/// Handles the server's answer to NoAdsAdd or NoAdsAddGoogle; on success the user is marked
		/// VIP and the device is flagged as ad-free.
		/// </summary>
		public async void NoAdsAddResponse(string json)
		{
			bssBooleanResponse res = Newtonsoft.Json.JsonConvert.DeserializeObject<bssBooleanResponse>(json);

			await UIHideSpinner();
			
			if (res.Result)	{
				Session.Current.User.IsVIP = true;
				Settings.Current.IsDeviceNoAds = true;

				// A Reason of "Offer01" marks a purchase that also carried tokens, so the balance
				// and a separate offer message are used.
				if (res.Reason.Equals("Offer01")) {
					// Over-write the default result for response. BooleanResponce has been adjusted to use long for storage 
					Session.Current.User.Tokens = res.Value; // This converts from long internal to decimal

					Propdate("Tokens");
					await UIPopupAlert("ShopPageOffer01Title", "ShopPageOffer01Success", "Okay");
				}
				else {
					await UIPopupAlert("ShopPageAdFreeTitle", "ShopPageAdFreeMessage", "Okay");
				}
			}
			else {
				await UIPopupAlert("ShopPageAdFreeTitle", "ShopPageMessageBad", "Okay");
			}
		}
		
		/// <summary>
		/// Returns true once a purchased or restored transaction has been passed on to
		/// CreateAndSendReceipt, which runs without being awaited, so the spinner stays up until a
		/// server response handler hides it.
		/// </summary>
		public async Task<bool> IAPBuyProduct(string productId, string offerId = "")
		{
			if (DeviceInfo.Platform == DevicePlatform.iOS)
				await UIShowSpinner(Extensions.Extension.Translate("SpinnerCustomIapApple"));
			else
				await UIShowSpinner(Extensions.Extension.Translate("SpinnerCustomIapGoogle"));
				

			var billing = Plugin.InAppBilling.CrossInAppBilling.Current;
			try {
				// When the connection fails, the method returns false from inside the try block,
				// so the spinner shown above is not hidden here.
				var connected = await billing.ConnectAsync(true);
				if (!connected)
					return false;
				
				var purchase = await billing.PurchaseAsync(productId, Plugin.InAppBilling.ItemType.InAppPurchase);
				
				// A null purchase gives no receipt to send, so the spinner is closed and false
				// returned.
				if (purchase == null) {
					await UIHideSpinner();
					return false;
				}
				
				// A restored transaction is sent with isRestored set to true, and nothing is
				// consumed.
				if (purchase.State == Plugin.InAppBilling.PurchaseState.Restored) {
					await UIShowSpinner(Extensions.Extension.Translate("SpinnerCustomIapIxlevel"));
					
					CreateAndSendReceipt(purchase, true, offerId);
					
					return true;
				}
				else if (purchase.State == Plugin.InAppBilling.PurchaseState.Purchased) {
					await UIShowSpinner(Extensions.Extension.Translate("SpinnerCustomIapIxlevel"));
					
					// Ios Transaction is  valid, send it to your app server for validation, and unlock features if valid
					// Android Purchase has been made
				
					// If we are on Android then let us not consume the product, e.g leave it in as a valid purchase
					// This keeps it as a valid purchase - currently
					// It seems this does not explicitly work on emulators for Android, tested on physical device
					if (Device.RuntimePlatform != Device.iOS) {
						Log.Current.WriteLine("We are on platform other that iOS - lets consume the product ...");
						
						// Consuming happens before the receipt is sent, so the same product can be
						// bought again on this platform.
						await billing.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken);
					}
					
					CreateAndSendReceipt(purchase, false, offerId);
					
					return true;
				}
			}
			catch (Plugin.InAppBilling.InAppBillingPurchaseException ibpEx) {
				// Store purchase errors, including a cancel by the user, close the spinner and
				// show a failure alert.
				Log.Current.WriteLine("Error: " + ibpEx);
				Log.Current.Exception(ibpEx);
				
				await UIHideSpinner();
				// Purchase failed, or was cancelled by the user
				await UIPopupAlert("IAPShop", "ShopPageMessageBad", "Okay");
			}
			catch (Exception ex) {
				// Any other error only closes the spinner and shows no alert.
				Log.Current.WriteLine("Issue connecting: " + ex);
				Log.Current.Exception(ex);
				
				await UIHideSpinner();
			}
			finally {
				// Disconnects on every path, including the early returns after a failed connection
				// or a null purchase.
				await billing.DisconnectAsync();
			}

			// Reached after a caught exception, or when the purchase ends in any state other than
			// Purchased or Restored.
			return false;
		}
	
		/// <summary>
		/// Restores one product by finding it among the store's recorded purchases and sending its
		/// receipt as restored; the spinner and connection handling follow IAPBuyProduct.
		/// </summary>
		public async Task<bool> IAPRestoreProduct(string productId, string offerId = "")
		{
			if (DeviceInfo.Platform == DevicePlatform.iOS)
				await UIShowSpinner(Extensions.Extension.Translate("SpinnerCustomIapApple"));
			else
				await UIShowSpinner(Extensions.Extension.Translate("SpinnerCustomIapGoogle"));

			var billing = Plugin.InAppBilling.CrossInAppBilling.Current;
			try {
				var connected = await billing.ConnectAsync(true);
				if (!connected)
					return false;

				var purchases = await billing.GetPurchasesAsync(Plugin.InAppBilling.ItemType.InAppPurchase);

				// Comparing with true makes a null purchase list count the same as no match.
				if (purchases?.Any(p => p.ProductId == productId) == true) {
					await UIShowSpinner(Extensions.Extension.Translate("SpinnerCustomIapIxlevel"));
					
					// Only the first matching purchase is sent, even when the store reports
					// several with this id.
					var prod = purchases?.FirstOrDefault(p => p.ProductId == productId);
					
					CreateAndSendReceipt(prod, true, offerId);

					return true;
				}
				else {
					// Restore was unsucessful
					await UIHideSpinner();
					
					// A missing purchase is shown to the user as a restore error rather than
					// returned silently.
					await UIPopupAlert("PageShopRestoreButton", "PageShopRestoreError", "Okay");
				}
			}
			catch (Plugin.InAppBilling.InAppBillingPurchaseException ibpEx) {
				Log.Current.WriteLine("Error: " + ibpEx);
				Log.Current.Exception(ibpEx);
				
				await UIHideSpinner();
				await UIPopupAlert("PageShopRestoreButton", "PageShopRestoreError", "Okay");
			}
			catch (Exception ex) {
				Log.Current.WriteLine("Issue connecting: " + ex);
				Log.Current.Exception(ex);
				
				await UIHideSpinner();
			}
			finally {
				await billing.DisconnectAsync();
			}
			
			return false;
		}
		
		/// <summary>
		/// Builds a receipt from the store purchase and picks the server command from the product
		/// id; async void, so callers cannot await it and its errors are only logged.
		/// </summary>
		public async void CreateAndSendReceipt(Plugin.InAppBilling.InAppBillingPurchase purchase, bool isRestored, string offerId)
		{
			Log.Current.WriteLine("IAPTransactionSucceeded : " + purchase.Id);
			Log.Current.WriteLine("IsRestored : " + isRestored);
			Log.Current.WriteLine("OfferId : " + offerId);
			
			try {
				bssReceipt rec = new bssReceipt();
				// The fields that describe the purchase type start as false and 0, so a product
				// matching no rule below sends nothing.
				rec.ProtocolVersion = Settings.Current.ProtocolVersion;
				rec.Origin = "FormBuyPage";
				rec.UserId = Session.Current.User.UserId;
				
				rec.isNoAds = false;
				rec.isTokens = false;
				rec.Tokens = 0;
				
				// The purchase token is sent as the receipt, next to the transaction id, state and
				// date, so the server can check the purchase.
				rec.IAPTransactionDate = purchase.TransactionDateUtc.ToString();
				rec.IAPTransactionIdentifier = purchase.Id;
				rec.IAPTransactionState = purchase.State.ToString();
				
				// Receipt
				rec.IAPTransactionReceipt = purchase.PurchaseToken;
				
				rec.IAPPaymentProductIdentifier = purchase.ProductId;
				// Quantity is always sent as "1".
				rec.IAPPaymentQuantity = "1";
				
				rec.OfferId = offerId;
				
				try {
					if (DeviceInfo.Platform == DevicePlatform.iOS) {
						// Token packs carry their size after the last dot, e.g.
						// "...lifelines.0100" gives 100 tokens.
						if (purchase.ProductId.Contains(".lifelines.")) {
							int units = Convert.ToInt32(purchase.ProductId.Substring(purchase.ProductId.LastIndexOf(".") + 1));
						
							rec.isTokens = true;
							rec.Tokens = units;

							Log.Current.WriteLine("Sending TokenAdd to remote server");
							await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "TokenAdd", rec));
						}
						else if (purchase.ProductId.Contains(".noads")) {
							rec.isNoAds = true;

							Log.Current.WriteLine("Sending NoAdsAdd to remote server");
							await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "NoAdsAdd", rec));
						}
					}
					else if (DeviceInfo.Platform == DevicePlatform.Android) {
						// Skips the nine characters of "lifelines", e.g. "lifelines1000" gives
						// 1000 tokens.
						if (purchase.ProductId.StartsWith("lifelines")) {
							int units = Convert.ToInt32(purchase.ProductId.Substring(9));
						
							rec.isTokens = true;
							rec.Tokens = units;

							Log.Current.WriteLine("Sending TokenAdd to remote server");
							// Android receipts use the Google command names, which
							// OnPackageReceived answers through the same handlers.
							await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "TokenAddGoogle", rec));
						}
						else if (purchase.ProductId.StartsWith("noads")) {
							rec.isNoAds = true;

							Log.Current.WriteLine("Sending NoAdsAdd to remote server");
							await Socket.Current.SendPackageAsync(new bssCommandPackage(Settings.Current.ProtocolVersion, "NoAdsAddGoogle", rec));
						}						
					}
				}
				catch (Exception ex) {
					// A failed send or a product id that cannot be parsed is only logged, so the
					// spinner stays up and no alert appears.
					Log.Current.Exception(ex);
				}
			}
			catch (Exception ex) {
				Log.Current.Exception(ex);
			}
		}
	}
}
