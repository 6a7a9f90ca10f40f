/*
 * Records a block that an admin places on a user, holding device id, user id, email and a reason,
 * plus a count of later blocked attempts.
 */
using System;

namespace IxlevelShared
{
    public class bssBlocked
    {
        public long UserId;
        public long AdminId;
        public DateTime Created { get; set; }
        public String Udid = "";
        public String Email = "";
        public String Reason = "";
        public int BlockedAttempts;
        public DateTime LastBlockedAttemt;
        /// <summary>
        /// Created and LastBlockedAttemt each take a local DateTime.Now reading at construction,
        /// and the attempt count starts at zero; no parameterless constructor exists.
        /// </summary>
        public bssBlocked(string Udid, long UserId, string Email, string Reason, long AdminId)
        {
            this.Udid = Udid;
            this.UserId = UserId;
            this.Email = Email;
            this.Reason = Reason;
            this.AdminId = AdminId;
            this.Created = DateTime.Now;
            this.BlockedAttempts = 0;
            this.LastBlockedAttemt = DateTime.Now;
        }
    }
}
