/*
 * Logout request carrying a username, password, Facebook id and Udid; the only constructor stores
 * all four unchanged.
 */
namespace IxlevelShared
{
    public class bssUserLogout
    {
        public string Username;
        public string Password;
        public long FacebookId;
        public string Udid;

        public bssUserLogout(string Username, string Password, long FacebookId, string Udid)
        {
            this.Username = Username;
            this.Password = Password;
            this.FacebookId = FacebookId;
            this.Udid = Udid;
        }
    }
}
