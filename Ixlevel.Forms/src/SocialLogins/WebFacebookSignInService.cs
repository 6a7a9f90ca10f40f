/*
 * Runs a browser-based Facebook sign-in through Xamarin.Essentials WebAuthenticator and turns the
 * reply into a SocialAccount. SignInAsync creates a new state, nonce and TaskCompletionSource,
 * opens the login page, then passes the returned properties back through Callback. Callback
 * completes that shared task after checking the token's nonce, so SignInAsync must run first.
 */
using System;
using System.Linq;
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

			// URLs of other schemes return false so the caller can treat them as unhandled.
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
						// Once the exception is set, the TrySetResult below has no effect, so a
						// mismatched nonce surfaces as this exception.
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
			return true;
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
			try
			{
				// Closing the browser cancels the sign-in, so the task does not wait for a callback.
				var result = await WebAuthenticator.AuthenticateAsync(new Uri(loginUrl), new Uri(CallbackUriScheme + "://"));
				// Joins each property as key=value with an escaped value after '#', forming the
				// URL that SocialAccount.FromUrl parses.
				Callback(CallbackUriScheme + "://#" + string.Join("&", result.Properties.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))));
			}
			catch (TaskCanceledException)
			{
				// A cancelled browser session yields null instead of an exception.
				return null;
			}
			return await tcsAccount.Task;
		}
	}
}
