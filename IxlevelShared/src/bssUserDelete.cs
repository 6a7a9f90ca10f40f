namespace IxlevelShared
{
    /// <summary>
    /// Request to delete the user's account, identified by its login and provider ids.
    /// </summary>
    public class bssUserDelete
    {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public long FacebookId { get; set; }
        public string AppleId { get; set; } = "";
        public string GoogleId { get; set; } = "";

        public bssUserDelete()
        {
        }

        public bssUserDelete(string Username, string Password, long FacebookId, string AppleId, string GoogleId)
        {
            this.Username = Username;
            this.Password = Password;
            this.FacebookId = FacebookId;
            this.AppleId = AppleId;
            this.GoogleId = GoogleId;
        }
    }
}
