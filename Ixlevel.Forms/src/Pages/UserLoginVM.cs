/*
 * View model for the login page. It exposes commands the page binds to, and it reads and writes
 * credentials through Settings.Current. Manual sign-in (CmdAuthSignIn) and auto-login
 * (OnSocketConnected, run from OnAppearing) both build a bssSocialLogin, wrap it in a
 * "SocialLogin" bssCommandPackage and send it through Socket.Current. The server's reply arrives
 * separately in OnPackageReceived, which stores the session in Session.Current and replaces the
 * application's MainPage when a user with a positive UserId is present. Provider state lives in
 * Social.Current, and the SocialStatus binding is refreshed after each change to it.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using IxlevelShared;
using Newtonsoft.Json;
using JalbeZo;
using JalbeZo.Helpers;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using Ixlevel.Forms.Extensions;
using Xamarin.Essentials;

namespace Ixlevel.Forms.Pages
{
	/// <summary>
	/// IsCommandBusy comes from the base view model and is used by the navigation and sign-in
	/// commands, so a second tap cannot start another run while one is still in progress.
	/// </summary>
	internal class UserLoginVM : BaseViewModelIxlevel, INotifyPropertyChanged
	{
		/// <summary>
		/// The page that owns this view model; modal sheets are pushed on it and the welcome
		/// onboarding is shown on it.
		/// </summary>
		private UserLoginPage parent;

		public ICommand CmdUserLogin { get; private set; }
		public ICommand CmdTestGameCard { get; private set; }
		public ICommand CmdTestPopupAlert { get; private set; }
		public ICommand CmdTestPopupNotification { get; private set; }
		public ICommand CmdTestEmitter { get; private set; }
		public ICommand CmdCreateProfile { get; private set; }
		public ICommand CmdAuthSignIn { get; private set; }
		public ICommand CmdRevokeAll { get; private set; }
		public ICommand CmdDebug { get; private set; }
		public ICommand CmdRight { get; private set; }

		/// <summary>
		/// Username and Password have no backing field: they read and write Settings.Current, so a
		/// typed value persists in settings and the auto-login path can use it later.
		/// </summary>
		public string Username
		{
			get { return Settings.Current.Username; }
			set { Settings.Current.Username = value; PropUpdate("Username"); }
		}

		public string Password
		{
			get { return Settings.Current.Password; }
			set { Settings.Current.Password = value; PropUpdate("Password"); }
		}

		/// <summary>
		/// Shown when the platform registers an Apple sign-in service that is available.
		/// </summary>
		public bool IsAppleSignInAvailable
		{
			// Evaluates to false both when no SocialLoginApple service is registered with
			// DependencyService and when the registered one reports it is unavailable.
			get { return DependencyService.Get<SocialLogins.SocialLoginApple>()?.IsAvailable ?? false; }
		}

		/// <summary>
		/// Recomputed from Social.Current on every read, so the binding only changes when a
		/// "SocialStatus" change notification is raised after provider state changes.
		/// </summary>
		public string SocialStatus
		{
			get { return Social.Current.GetSocialStatusAsString(); }
		}

		public UserLoginVM(UserLoginPage parentPage) : base()
		{
			parent = parentPage;
			var isLoggedIn = Social.Current.AppleIsLoggedIn;
			CmdUserLogin = new Command(async (ctx) =>
			{
			});

			// Shows the welcome onboarding on the owning page.
			CmdDebug = new Command(async (ctx) =>
			{
				Onboarding.Current.ShowWelcome(parent);
			});

			// Opens ContactPage as a modal sheet. IsCommandBusy is cleared once the push
			// completes, not when the sheet closes; the sheet's close event pops the modal.
			CmdRight = new Command(async (ctx) =>
			{
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;
					var page = new ContactPage(true);
					page.OnCloseClicked += async () =>
					{
						await parent.Navigation.PopModalAsync();
					};
					await parent.PushModalSheetAsync(page);
					IsCommandBusy = false;
				}
			});

			// Same pattern as CmdRight, but for ProfileCreatePage.
			CmdCreateProfile = new Command(async (ctx) =>
			{
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;

					var page = new ProfileCreatePage();
					page.OnCloseClicked += async () =>
					{
						await parent.Navigation.PopModalAsync();
					};
					await parent.PushModalSheetAsync(page);

					IsCommandBusy = false;
				}
			});

			// The command parameter is cast to the provider name: "Ixlevel", "Apple", "Facebook"
			// or "Google". Each branch is a separate if, so a name matching none of them does
			// nothing. The finally block clears IsCommandBusy on every exit path, including the
			// exception thrown for an empty name.
			CmdAuthSignIn = new Command(async (ctx) =>
			{
				if (!IsCommandBusy)
				{
					IsCommandBusy = true;
					try
					{
						string provider = (string)ctx;

						if (provider.Equals(""))
						{
							throw new Exception("You must set af provider string!");
						}

						if (provider.Equals("Ixlevel"))
						{
							// Both stored credentials must be non-empty; otherwise an alert is
							// shown and nothing is sent.
							if (Username.Equals("") || Password.Equals(""))
							{
								await UIPopupAlert("PageProfileEditLoginError", "PageProfileCreateLogin3Letters", "Okay");
							}
							else
							{
								await UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.LoggingIn"), 30);
								// The provider is recorded before sending, so OnSocketConnected
								// takes the same branch on a later auto-login.
								Settings.Current.AutologinProvider = "Ixlevel";
								bssSocialLogin s = new bssSocialLogin("Ixlevel", Username, Password, true, Settings.Current.DeviceUdid, Settings.Current.AppLanguageId, Settings.Current.LanguageCode, Settings.Current.CountryCode, Settings.Current.IsDeviceNoAds);
								Log.Current.WriteLine($"SocialLogin (Ixlevel) user : {Username}");
								bssCommandPackage cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "SocialLogin", s);
								// Only the request is sent here; the reply is handled in
								// OnPackageReceived, which also hides the spinner.
								await Socket.Current.SendPackageAsync(cp);
							}
						}

						// If not yet signed in, Apple sign-in is attempted first. Login state is
						// then read again, because the sign-in call can finish without logging the
						// user in.
						if (provider.Equals("Apple"))
						{
							if (!Social.Current.AppleIsLoggedIn)
							{
								await Social.Current.AppleSignInAsync();
							}

							Propdate("SocialStatus");

							if (Social.Current.AppleIsLoggedIn)
							{
								UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.LoggingIn"), 30);
								Settings.Current.AutologinProvider = "Apple";
								bssSocialLogin s = new bssSocialLogin("Apple", Social.Current.AppleUserId, Social.Current.AppleName, Social.Current.AppleEmail, true, Settings.Current.DeviceUdid, Settings.Current.AppLanguageId, Settings.Current.LanguageCode, Settings.Current.CountryCode, Settings.Current.IsDeviceNoAds);
								Log.Current.WriteLine($"SocialLogin (Apple) json : {JsonConvert.SerializeObject(s)}");
								bssCommandPackage cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "SocialLogin", s);
								await Socket.Current.SendPackageAsync(cp);

							}
							else
							{
								await UIPopupAlert("SigninWithApple", "SigninWithIxlevelError", "Okay");
							}
						}

						// Same flow as the Apple branch, using the Facebook identity from
						// Social.Current.
						if (provider.Equals("Facebook"))
						{
							if (!Social.Current.FacebookIsLoggedIn)
							{
								await Social.Current.FacebookSignInAsync();
							}

							Propdate("SocialStatus");

							if (Social.Current.FacebookIsLoggedIn)
							{
								UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.LoggingIn"), 30);
								Settings.Current.AutologinProvider = "Facebook";
								bssSocialLogin s = new bssSocialLogin("Facebook", Social.Current.FacebookUserId, Social.Current.FacebookName, Social.Current.FacebookEmail, true, Settings.Current.DeviceUdid, Settings.Current.AppLanguageId, Settings.Current.LanguageCode, Settings.Current.CountryCode, Settings.Current.IsDeviceNoAds);
								Log.Current.WriteLine($"SocialLogin (Facebook) json : {JsonConvert.SerializeObject(s)}");
								bssCommandPackage cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "SocialLogin", s);
								await Socket.Current.SendPackageAsync(cp);

							}
							else
							{
								await UIPopupAlert("SignInWithFacebook", "SignInWithFacebookError", "Okay");
							}
						}

						// Same flow as the Apple branch, using the Google identity from
						// Social.Current.
						if (provider.Equals("Google"))
						{
							if (!Social.Current.GoogleIsLoggedIn)
							{
								await Social.Current.GoogleSignInAsync();
							}

							Propdate("SocialStatus");

							if (Social.Current.GoogleIsLoggedIn)
							{
								UIShowSpinner(Translation.Current.GetTranslation("SpinnerType.LoggingIn"), 30);
								Settings.Current.AutologinProvider = "Google";
								bssSocialLogin s = new bssSocialLogin("Google", Social.Current.GoogleUserId, Social.Current.GoogleName, Social.Current.GoogleEmail, true, Settings.Current.DeviceUdid, Settings.Current.AppLanguageId, Settings.Current.LanguageCode, Settings.Current.CountryCode, Settings.Current.IsDeviceNoAds);
								Log.Current.WriteLine($"SocialLogin (Google) json : {JsonConvert.SerializeObject(s)}");
								bssCommandPackage cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "SocialLogin", s);
								await Socket.Current.SendPackageAsync(cp);

							}
							else
							{
								await UIPopupAlert("SigninWithGoogle", "SigninWithGoogleError", "Okay");
							}
						}
					}
					finally
					{
						IsCommandBusy = false;
					}
				}
			});

			// Revokes Apple, Facebook and Google credentials one after another, then refreshes the
			// status text. This command has no IsCommandBusy guard.
			CmdRevokeAll = new Command(async (ctx) =>
			{
				await Social.Current.AppleRevokeCredentialState();
				await Social.Current.FacebookRevokeCredentialState();
				await Social.Current.GoogleRevokeCredentialState();
				Propdate("SocialStatus");
			});
		}

		/// <summary>
		/// Both credential bindings are refreshed in one call, then the auto-login check runs with
		/// null arguments, which OnSocketConnected does not read.
		/// </summary>
		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			Log.Current.WriteLine("UserLogin OnAppearing!");
			Propdate("Username;Password");
			OnSocketConnected(null);
		}

		public override Task OnDisappearing()
		{
			Log.Current.WriteLine("UserLogin OnDisappearing!");
			return base.OnDisappearing();
		}

		/// <summary>
		/// Fetches provider status, then returns early if the session already has a user. Otherwise
		/// it tries auto-login through the stored provider. The provider checks run in sequence,
		/// and a failing branch clears AutologinProvider to "", so later branches no longer match.
		/// For example, with "Apple" stored but AppleIsLoggedIn false, Autologin becomes false, the
		/// provider becomes "", and the Facebook and Google checks are skipped.
		/// </summary>
		private void OnSocketConnected(bssConnectionEventArgs args)
		{
			Social.Current.FetchSocialStatusAll();
			Propdate("SocialStatus");

			if (Session.Current.HasUser)
			{
				var gamecount = Session.Current.Games.Count;
				Log.Current.WriteLine($"User is already logged in and we have {gamecount} games loaded!");
				return;
			}

			// ShowWelcome is evaluated first, so it runs even when Autologin is off. Auto-login
			// proceeds only when ShowWelcome returns false.
			if (!Onboarding.Current.ShowWelcome(parent) && Settings.Current.Autologin)
			{
				// An empty provider is treated as the built-in account, so settings with no
				// recorded provider still use the stored username and password.
				if (Settings.Current.AutologinProvider.Equals("") || Settings.Current.AutologinProvider.Equals("Ixlevel"))
				{
					if (!Settings.Current.Username.Equals("") && !Settings.Current.Password.Equals(""))
					{
						Log.Current.WriteLine("AUTO Logging in via Ixlevel!");
						base.UIShowSpinner("Logger ind", 30);
						bssSocialLogin s = new bssSocialLogin("Ixlevel", Username, Password, true, Settings.Current.DeviceUdid, Settings.Current.AppLanguageId, Settings.Current.LanguageCode, Settings.Current.CountryCode, Settings.Current.IsDeviceNoAds);
						Log.Current.WriteLine($"SocialLogin (Ixlevel) user : {Username}");
						bssCommandPackage cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "SocialLogin", s);
						// The send is fire-and-forget so this method stays synchronous. Nothing
						// awaits the task, so send failures are caught and logged inside it.
						Task.Run(async () =>
						{
							try
							{
								await Socket.Current.SendPackageAsync(cp);
							}
							catch (Exception ex)
							{
								Log.Current.Exception(ex);
							}
						});
					}
					else
					{
						Settings.Current.Autologin = false;
						Settings.Current.AutologinProvider = "";
					}
				}

				if (Settings.Current.AutologinProvider.Equals("Apple"))
				{
					if (Social.Current.AppleIsLoggedIn)
					{
						Log.Current.WriteLine("AUTO Logging in via Apple!");
						base.UIShowSpinner("Logger ind", 30);
						bssSocialLogin s = new bssSocialLogin("Apple", Social.Current.AppleUserId, Social.Current.AppleName, Social.Current.AppleEmail, true, Settings.Current.DeviceUdid, Settings.Current.AppLanguageId, Settings.Current.LanguageCode, Settings.Current.CountryCode, Settings.Current.IsDeviceNoAds);
						Log.Current.WriteLine($"SocialLogin (Apple) json : {JsonConvert.SerializeObject(s)}");
						bssCommandPackage cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "SocialLogin", s);
						Task.Run(async () =>
						{
							try
							{
								await Socket.Current.SendPackageAsync(cp);
							}
							catch (Exception ex)
							{
								Log.Current.Exception(ex);
							}
						});
					}
					else
					{
						Settings.Current.Autologin = false;
						Settings.Current.AutologinProvider = "";
					}
				}

				if (Settings.Current.AutologinProvider.Equals("Facebook"))
				{
					if (Social.Current.FacebookIsLoggedIn)
					{
						Log.Current.WriteLine("AUTO Logging in via Facebook!");
						base.UIShowSpinner("Logger ind", 30);
						bssSocialLogin s = new bssSocialLogin("Facebook", Social.Current.FacebookUserId, Social.Current.FacebookName, Social.Current.FacebookEmail, true, Settings.Current.DeviceUdid, Settings.Current.AppLanguageId, Settings.Current.LanguageCode, Settings.Current.CountryCode, Settings.Current.IsDeviceNoAds);
						Log.Current.WriteLine($"SocialLogin (Facebook) json : {JsonConvert.SerializeObject(s)}");
						bssCommandPackage cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "SocialLogin", s);
						Task.Run(async () =>
						{
							try
							{
								await Socket.Current.SendPackageAsync(cp);
							}
							catch (Exception ex)
							{
								Log.Current.Exception(ex);
							}
						});
					}
					else
					{
						Settings.Current.Autologin = false;
						Settings.Current.AutologinProvider = "";
					}
				}

				if (Settings.Current.AutologinProvider.Equals("Google"))
				{
					if (Social.Current.GoogleIsLoggedIn)
					{
						Log.Current.WriteLine("AUTO Logging in via Google!");
						base.UIShowSpinner("SpinnerType.Default".Translate(), 30);
						bssSocialLogin s = new bssSocialLogin("Google", Social.Current.GoogleUserId, Social.Current.GoogleName, Social.Current.GoogleEmail, true, Settings.Current.DeviceUdid, Settings.Current.AppLanguageId, Settings.Current.LanguageCode, Settings.Current.CountryCode, Settings.Current.IsDeviceNoAds);
						Log.Current.WriteLine($"SocialLogin (Google) json : {JsonConvert.SerializeObject(s)}");
						bssCommandPackage cp = new bssCommandPackage(Settings.Current.ProtocolVersion, "SocialLogin", s);
						Task.Run(async () =>
						{
							try
							{
								await Socket.Current.SendPackageAsync(cp);
							}
							catch (Exception ex)
							{
								Log.Current.Exception(ex);
							}
						});
					}
					else
					{
						Settings.Current.Autologin = false;
						Settings.Current.AutologinProvider = "";
					}
				}
			}
		}

		/// <summary>
		/// The base handler runs first; this override then handles the two login replies by command
		/// name.
		/// </summary>
		public override void OnPackageReceived(bssPackageEventArgs e)
		{
			base.OnPackageReceived(e);

			switch (e.Command)
			{
				// The handlers are async void, so UIHideSpinner runs as soon as a handler first
				// yields (for example at an alert), not when it completes.
				case "UserLoginResponse":
					{
						var us = JsonConvert.DeserializeObject<bssUserSession>(e.Json);
						UserLoginResponse(us);
						base.UIHideSpinner();
					}
					break;

				case "SocialLoginResponse":
					{
						SocialLoginResponse(e.Json);
						base.UIHideSpinner();
					}
					break;
				default:
					// Any other command is only logged here.
					Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")");
					break;
			}
		}

		/// <summary>
		/// Success is judged by Session.Current.User having a positive UserId after the session is
		/// stored, not by slr.IsSuccess, which is only written to the log.
		/// </summary>
		private async void SocialLoginResponse(string json)
		{
			bssSocialLoginResponse slr = JsonConvert.DeserializeObject<bssSocialLoginResponse>(json);

			try
			{
				Session.Current.Session = slr.Session;

				if (Session.Current.User != null && Session.Current.User.UserId > 0)
				{
					Log.Current.WriteLine($"SocialLoginResponse (IsSuccess: {slr.IsSuccess}, UserId: {Session.Current.User.UserId})");

					// Replacing MainPage is a UI change, so it is marshalled to the main thread.
					Device.BeginInvokeOnMainThread(() =>
					{
						Log.Current.WriteLine("(On mainthread) Replacing Xamarin.Forms page => new MainPage()");
						Xamarin.Forms.Application.Current.MainPage = new NavigationSam.NavigationPageSam(new MainPage());
						Log.Current.WriteLine("Replacing Xamarin.Forms page => Done!");
					});
				}
				else
				{
					Log.Current.WriteLine($"SocialLoginResponse failed - json : {json}");
					// A popup supplied in the response takes precedence over the generic login
					// error alert.
					if(slr.HasPopup)
					{
						await UIPopupAlert(slr.Popup);
					}
					else
					{
						await UIPopupAlert("PageProfileEditLoginError", "PageCreateLoginError", "Okay");
					}
				}
			}
			catch (Exception ex)
			{
				Log.Current.Exception(ex);
			}

			// "CurrentUser" is raised on success, on failure and after a caught exception alike.
			base.PropUpdate("CurrentUser");
		}

		/// <summary>
		/// Uses the same success test as SocialLoginResponse, but the reply is a bssUserSession
		/// that is stored directly as the session.
		/// </summary>
		private async void UserLoginResponse(bssUserSession us)
		{
			try
			{
				Session.Current.Session = us;

				if (Session.Current.User != null && Session.Current.User.UserId > 0)
				{
					// On the main thread, the current credentials are written back to
					// Settings.Current before MainPage is replaced.
					Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
					{
						Settings.Current.Username = Username;
						Settings.Current.Password = Password;
						Application.Current.MainPage = new NavigationSam.NavigationPageSam(new MainPage());
					});
				}
				else
				{
					// The failure message includes the provider currently recorded in
					// Settings.Current.AutologinProvider.
					await UIPopupAlert("Fejl ved login", "Der skete en fejl ved login! (" + Settings.Current.AutologinProvider + ")", "Bummer");
				}
			}
			catch (Exception ex)
			{
				Log.Current.Exception(ex);
			}

			base.PropUpdate("CurrentUser");
		}
	}
}
