namespace IxlevelShared
{
    /// <summary>
    /// A player's answer in a tournament together with the new running totals and position.
    /// </summary>
    public class bssTournementUpdate
    {
        public long TournementId { get; set; }
        public long UserId { get; set; }
        public bssTournementAnswer TournementAnswer { get; set; }
        public int ScoreTotal { get; set; }
        public int MillisecondsTotal { get; set; }
        public int TournementPosition { get; set; }

        public bssTournementUpdate()
        {
        }
    }
}
