/*
 * Records that one user blocked another, along with a reason.
 */
using System;

namespace IxlevelShared
{
    public class bssUserBlocked
    {
        public DateTime Created { get; set; }
        public long UserId { get; set; }
        public long BlockedId { get; set; }
        public string Reason { get; set; }

        /// <summary>
        /// Created stays DateTime.MinValue here; the three-argument constructor sets the current
        /// local time after the ids.
        /// </summary>
        public bssUserBlocked()
        {
        }

        public bssUserBlocked(long UserId, long BlockedId, string Reason)
        {
            this.UserId = UserId;
            this.BlockedId = BlockedId;
            this.Reason = Reason;
            Created = DateTime.Now;
        }
    }
}
