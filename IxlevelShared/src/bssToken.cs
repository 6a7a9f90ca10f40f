/*
 * Records a change in a user's tokens together with its reason.
 */
using System;

namespace IxlevelShared
{
    public class bssToken
    {
        public DateTime Created { get; set; }
        public long UserId { get; set; }
        public int Tokens { get; set; }
        public string Reason { get; set; }
        public long TokenId { get; set; }

        /// <summary>
        /// Leaves Created at DateTime.MinValue, whereas the four-argument constructor stamps the
        /// current local time.
        /// </summary>
        public bssToken()
        {
        }

        public bssToken(long TokenId, long UserId, int Tokens, string Reason)
        {
            this.Created = DateTime.Now;
            this.TokenId = TokenId;
            this.UserId = UserId;
            this.Tokens = Tokens;
            this.Reason = Reason;
        }
    }
}
