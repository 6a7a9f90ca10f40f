namespace IxlevelShared
{
    /// <summary>
    /// Tells the server which user a socket belongs to, so pushes for that user reach it.
    /// </summary>
    public class bssSetSocketUserId
    {
        public long UserId { get; set; }
        public int SessionId { get; set; }
        public int ProtocolVersion { get; set; }
        public bool IsBackgrounded { get; set; }

        public bssSetSocketUserId()
        {
        }

        public bssSetSocketUserId(long UserId, int SessionId, int ProtocolVersion, bool IsBackgrounded)
        {
            this.UserId = UserId;
            this.SessionId = SessionId;
            this.ProtocolVersion = ProtocolVersion;
            this.IsBackgrounded = IsBackgrounded;
        }
    }
}
