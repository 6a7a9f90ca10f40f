/*
 * Request to block a user, carrying both ids and a reason.
 */
namespace IxlevelShared
{
    public class bssUserBlockedAdd
    {
        public long UserId;
        public long BlockedId;
        /// <summary>
        /// Reason starts as an empty string, unlike bssUserBlocked, where it starts null.
        /// </summary>
        public string Reason = "";

        public bssUserBlockedAdd()
        {
        }
        public bssUserBlockedAdd(long UserId, long BlockedId, string Reason)
        {
            this.UserId = UserId;
            this.BlockedId = BlockedId;
            this.Reason = Reason;
        }
    }
}
