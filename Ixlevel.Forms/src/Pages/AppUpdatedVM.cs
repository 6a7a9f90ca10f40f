/*
 * View model for the page shown after an app update. It exposes the translated list of new-app
 * details and the app version, closes its owning page through the skip command, hides the spinner
 * on login responses and logs ping replies.
 */
using Newtonsoft.Json;
using Ixlevel.Forms.Bases;
using Ixlevel.Forms.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using IxlevelShared;
using JalbeZo.Helpers;

namespace Ixlevel.Forms.Pages
{
	class AppUpdatedVM : BaseViewModelIxlevel
	{
		AppUpdatedPage parent;
		public string[] NewLines
		{
			get
			{
				// Each semicolon-separated segment of the translation becomes one entry, and the
				// text is fetched again on every get.
				return Translation.Current.GetTranslation("OnboardNewAppDetails").Split(';');
			}
		}

		public ICommand CmdBasic { get; private set; }
		public ICommand CmdSkip { get; private set; }

		public string AppVersion
		{
			get
			{
				return Util.Current.GetAppVersion();
			}
		}
		

		public AppUpdatedVM(AppUpdatedPage parentPage)
		{
			parent = parentPage;

			CmdSkip = new Command(async (ctx) =>
			{
				// Reuses the page's close handler, passing null for both sender and event args.
				parent.Close_Clicked(null, null);
			});
		}



		public async override Task OnAppearing()
		{
			await base.OnAppearing();
		}


		public override void OnPackageReceived(bssPackageEventArgs e)
		{
			base.OnPackageReceived(e);

			switch (e.Command)
			{
				case Commands.UserLoginResponse:
					UIHideSpinner();
					break;

				case Commands.PingResponse:
					// Ping replies are deserialized as a string response, and only their Value is
					// logged.
					var response = JsonConvert.DeserializeObject<bssStringResponse>(e.Json);
					Log.Current.WriteLine(response.Value);
					break;

				default:
					// Any other command gets no handling beyond this log line.
					Log.Current.WriteLine("> no function called ... (cmd: " + e.Command + ")", true);
					break;
			}
		}
	}
}
