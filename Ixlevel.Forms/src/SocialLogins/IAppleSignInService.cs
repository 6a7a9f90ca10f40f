using System.Threading.Tasks;

namespace Ixlevel.Forms.SocialLogins
{
	/// <summary>
	/// GetCredentialStateAsync takes forceCheck and reports one of the CredentialState values
	/// below.
	/// </summary>
	public interface ISocialLogin
	{
		bool IsAvailable { get; }

		// Returns the state of the credential
		Task<CredentialState> GetCredentialStateAsync(bool forceCheck);

		// Revokes the credential
		Task<bool> RevokeCredentialStateAsync();

		// Requests the login process
		Task<SocialAccount> SignInAsync();

		/// <summary>
		/// Same url callback shape as IFacebookSignInService, returning bool.
		/// </summary>
		bool Callback(string url);
	}

	/// <summary>
	/// Apple sign in credential states
	/// </summary>
	public enum CredentialState
	{
		// The Apple ID credential is valid.
		Authorized,
		
		// Apple ID Credential revoked.
		Revoked,
			
		// No credential was found.
		NotFound,
		
		// Unknown state.
		Unknown
	}
}
