namespace IxlevelShared
{
    /// <summary>
    /// Request about a tournament (TournementJoin, TournementCancel). GetTournements sends the
    /// user's protocol version in TournementId.
    /// </summary>
    public class bssTournementRequest
    {
        public long UserId { get; set; }
        public int TournementId { get; set; }

        public bssTournementRequest()
        {
        }

        public bssTournementRequest(long UserId, int TournementId)
        {
            this.UserId = UserId;
            this.TournementId = TournementId;
        }
    }
}
