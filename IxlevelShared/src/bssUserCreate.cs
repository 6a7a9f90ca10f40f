/*
 * Registration payload. The full constructor fills every field, and the parameterless one lets a
 * serializer fill them.
 */
namespace IxlevelShared
{
    /// <summary>
    /// Request to create an Ixlevel login. Device describes the phone and app version.
    /// </summary>
    public class bssUserCreate
    {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Email { get; set; } = "";
        public string Device { get; set; } = "";
        public string DeviceUdid { get; set; } = "";
        public long FacebookId { get; set; }
        public int AppLanguageId { get; set; }
        public string Name { get; set; } = "";

        public bssUserCreate()
        {
        }

        /// <summary>
        /// Sets all eight properties in declaration order, FacebookId and AppLanguageId included,
        /// with nothing defaulted.
        /// </summary>
        public bssUserCreate(string Username, string Password, string Email, string Device, string DeviceUdid, long FacebookId, int AppLanguageId, string Name)
        {
            this.Username = Username;
            this.Password = Password;
            this.Email = Email;
            this.Device = Device;
            this.DeviceUdid = DeviceUdid;
            this.FacebookId = FacebookId;
            this.AppLanguageId = AppLanguageId;
            this.Name = Name;
        }
    }
}
