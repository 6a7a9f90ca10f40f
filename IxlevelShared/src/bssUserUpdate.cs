/*
 * Profile update request carrying the current username and password alongside a new username,
 * password and email, plus a Udid, location and description.
 */
namespace IxlevelShared
{
    public class bssUserUpdate
    {
        public long UserId;
        public string Username;
        public string Password;
        public string UsernameNew;
        public string PasswordNew;
        public string EmailNew;
        public string Udid;
        public string Location;
        public string Description;

        /// <summary>
        /// Stores all nine values as given; this constructor applies no checks and passes null or
        /// empty values along unchanged.
        /// </summary>
        public bssUserUpdate(long UserId, string Username, string Password, string UsernameNew, string PasswordNew, string EmailNew, string Udid, string Location, string Description)
        {
            this.UserId = UserId;
            this.Username = Username;
            this.Password = Password;
            this.UsernameNew = UsernameNew;
            this.PasswordNew = PasswordNew;
            this.EmailNew = EmailNew;
            this.Udid = Udid;
            this.Location = Location;
            this.Description = Description;
        }
    }
}
