using System;
using System.Threading.Tasks;
using JalbeZo.Helpers;
using Xamarin.Essentials;

namespace Ixlevel.Forms.SocialLogins
{
    public class WebFacebookSignInService : IFacebookSignInService
	{
		public const string CallbackUriScheme = "quizmoapp";

		string currentState;
		string currentNonce;
		TaskCompletionSource<SocialAccount> tcsAccount;

		// web login
		public static string ApiUri = "https://auth.login.example/MobileAuth/Facebook";

		public bool Callback(string url)
		{

			if (!url.StartsWith("quizmoapp://"))
			{
				return false;
			}
			if (tcsAccount != null && !tcsAccount.Task.IsCompleted)
			{
				try
				{
					var account = SocialAccount.FromUrl(url);

					if (!account.IdToken.Nonce.Equals(currentNonce))
					{
						tcsAccount.TrySetException(new InvalidOperationException("Invalid or non-matching nonce returned"));
					}

					tcsAccount.TrySetResult(account);
				}
				catch (Exception ex)
				{
					tcsAccount.TrySetException(ex);
				}
			}

			tcsAccount?.TrySetResult(null);
			return false;
		}

		public Task<SocialAccount> GetLoggedInAccount()
		{
			throw new NotImplementedException();
		}

		public async Task<SocialAccount> SignInAsync()
		{
			tcsAccount = new TaskCompletionSource<SocialAccount>();

			this.currentState = Util.Current.GenerateState();
			this.currentNonce = Util.Current.GenerateNonce();

			var loginUrl = ApiUri + "?state=" + currentState + "&nonce=" + currentNonce;
			await Browser.OpenAsync(loginUrl, BrowserLaunchMode.SystemPreferred);
			return await tcsAccount.Task;
		}
	}
}
