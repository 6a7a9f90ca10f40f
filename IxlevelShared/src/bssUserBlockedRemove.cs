/*
 * Request to unblock a user, carrying only the two ids; with the parameterless constructor both
 * stay 0.
 */
namespace IxlevelShared
{
    public class bssUserBlockedRemove
    {
        public long UserId;
        public long BlockedId;

        public bssUserBlockedRemove()
        {
        }

        public bssUserBlockedRemove(long UserId, long BlockedId)
        {
            this.UserId = UserId;
            this.BlockedId = BlockedId;
        }
    }
}
