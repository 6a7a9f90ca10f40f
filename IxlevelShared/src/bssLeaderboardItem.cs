/*
 * Plain data with settable properties and an empty constructor; nothing is computed here, the
 * sender fills every field.
 */
namespace IxlevelShared
{
    /// <summary>
    /// One row of a leaderboard.
    /// </summary>
    public class bssLeaderboardItem
    {
        public long UserId { get; set; }
        public string Username { get; set; } = "";
        public string Photo { get; set; } = "";
        public int Position { get; set; }
        public bool IsMe { get; set; }
        public bool IsUserPlus { get; set; }
        public double Stamina { get; set; }
        public int Games { get; set; }
        /// <summary>
        /// GamesWon is a separate count from Games; no relation between the two is checked here.
        /// </summary>
        public int GamesWon { get; set; }

        public bssLeaderboardItem()
        {
        }
    }
}
