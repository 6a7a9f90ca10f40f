namespace Ixlevel.Forms.SocialLogins
{
	/// <summary>
	/// The Apple sign-in service a platform registers with the DependencyService
	/// (AppleSignInServiceWeb on platforms without a native one).
	/// </summary>
	public interface SocialLoginApple : ISocialLogin
	{
	}
}
