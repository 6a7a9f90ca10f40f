/*
 * Carries a login request from client to server. The chosen constructor decides which credential
 * fields are filled, while the other fields keep their initial values. The parameterless
 * constructor leaves everything at those initial values, for a serializer to fill.
 */
namespace IxlevelShared
{
    /// <summary>
    /// Login request. Provider "Ixlevel" sends Username and Password; "Apple", "Facebook" and
    /// "Google" send the provider's user id, name and email.
    /// </summary>
    public class bssSocialLogin
    {
        public string Provider { get; set; } = "";
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string ProviderUserId { get; set; } = "";
        public string Name { get; set; } = "";
        public string Email { get; set; } = "";
        public bool IsApp { get; set; }
        public string DeviceUdid { get; set; } = "";
        public int AppLanguageId { get; set; }
        public string LanguageCode { get; set; } = "";
        public string CountryCode { get; set; } = "";
        public bool IsDeviceNoAds { get; set; }

        public bssSocialLogin()
        {
        }

        /// <summary>
        /// Password form: sets Username and Password and leaves ProviderUserId, Name and Email at
        /// their initial values.
        /// </summary>
        public bssSocialLogin(string Provider, string Username, string Password, bool IsApp, string DeviceUdid, int AppLanguageId, string LanguageCode, string CountryCode, bool IsDeviceNoAds)
        {
            this.Provider = Provider;
            this.Username = Username;
            this.Password = Password;
            this.IsApp = IsApp;
            this.DeviceUdid = DeviceUdid;
            this.AppLanguageId = AppLanguageId;
            this.LanguageCode = LanguageCode;
            this.CountryCode = CountryCode;
            this.IsDeviceNoAds = IsDeviceNoAds;
        }

        /// <summary>
        /// Provider form: sets ProviderUserId, Name and Email and leaves Username and Password at
        /// their initial values. The compiler tells it apart from the password form by its extra
        /// leading string, ten parameters against nine, so the argument count picks the overload.
        /// The trailing device and locale arguments are the same in both forms.
        /// </summary>
        public bssSocialLogin(string Provider, string ProviderUserId, string Name, string Email, bool IsApp, string DeviceUdid, int AppLanguageId, string LanguageCode, string CountryCode, bool IsDeviceNoAds)
        {
            this.Provider = Provider;
            this.ProviderUserId = ProviderUserId;
            this.Name = Name;
            this.Email = Email;
            this.IsApp = IsApp;
            this.DeviceUdid = DeviceUdid;
            this.AppLanguageId = AppLanguageId;
            this.LanguageCode = LanguageCode;
            this.CountryCode = CountryCode;
            this.IsDeviceNoAds = IsDeviceNoAds;
        }
    }
}
