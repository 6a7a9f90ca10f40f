using System.Threading.Tasks;

namespace Ixlevel.Forms.SocialLogins
{
    /// <summary>
    /// Interface defining methods for the Facebook sign in service.
    /// </summary>
    public interface IFacebookSignInService
    {
        bool Callback(string url);
        /// <summary>
        /// Both async calls yield a SocialAccount; Callback takes a returned url.
        /// </summary>
        Task<SocialAccount> SignInAsync();
        Task<SocialAccount> GetLoggedInAccount();
    }
}
