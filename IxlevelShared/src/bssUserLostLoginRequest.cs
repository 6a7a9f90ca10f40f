/*
 * Request for lost login details by email, carrying a language id and a Udid.
 */
namespace IxlevelShared {
    public class bssUserLostLoginRequest {
        public string Email;
        /// <summary>
        /// The only constructor overwrites this default of 1 with its LanguageId argument.
        /// </summary>
        public int AppLanguageId = 1;
        public string Udid;

        public bssUserLostLoginRequest(string email, int LanguageId, string Udid) {
            this.Email = email;
            this.AppLanguageId = LanguageId;
            this.Udid = Udid;
        }
    }
}
