using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    /// <summary>
    /// Profile statistics of UserId as seen by the asking user. The Duo* counts are the games
    /// between the two of them.
    /// </summary>
    public class bssUserStats
    {
        public long UserId { get; set; }
        public bssFriend FriendInformation { get; set; }
        public bool IsFriend { get; set; }
        public bool IsBlockedByMe { get; set; }
        public bool IsBlockedByThem { get; set; }

        public int Games { get; set; }
        public int GamesWon { get; set; }
        public int DuoGamesTotal { get; set; }
        public int DuoGamesWonByMe { get; set; }
        public int DuoGamesTied { get; set; }
        public int DuoGamesWonByThem { get; set; }

        public double Stamina { get; set; }
        public int RankGlobal { get; set; }

        public DateTime LastLogin { get; set; }
        public int Logins { get; set; }
        public List<bssAchievement> Achievements { get; set; } = new List<bssAchievement>();

        public bssUserStats()
        {
        }
    }
}
