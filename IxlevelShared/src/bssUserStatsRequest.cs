namespace IxlevelShared
{
    /// <summary>
    /// UserId asks for the profile statistics of FriendId.
    /// </summary>
    public class bssUserStatsRequest
    {
        public long UserId { get; set; }
        public long FriendId { get; set; }

        public bssUserStatsRequest()
        {
        }

        public bssUserStatsRequest(long UserId, long FriendId)
        {
            this.UserId = UserId;
            this.FriendId = FriendId;
        }
    }
}
