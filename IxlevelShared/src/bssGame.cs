using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    /// <summary>
    /// One quiz game between two users. The Opponent* fields are filled for the user the game is
    /// sent to. GameId is a long, so bssUserRequest(UserId, GameId) picks the GameId overload.
    /// </summary>
    public class bssGame
    {
        public long GameId { get; set; }
        public int GameTypeId { get; set; }

        public long UserId1 { get; set; }
        public long UserId2 { get; set; }
        public string UserName1 { get; set; } = "";
        public string UserName2 { get; set; } = "";
        public string UserPhoto1 { get; set; } = "";
        public string UserPhoto2 { get; set; } = "";
        public bool IsUser1Plus { get; set; }
        public bool IsUser2Plus { get; set; }
        public int UserPoints1 { get; set; }
        public int UserPoints2 { get; set; }
        public int StrikesUser1 { get; set; }
        public int StrikesUser2 { get; set; }

        public long CurrentUserId { get; set; }
        public long OpponentId { get; set; }
        public string OpponentName { get; set; } = "";
        public string OpponentPhoto { get; set; } = "";

        /// <summary>
        /// 0 while the game runs or when it ended tied.
        /// </summary>
        public long FlagWinnerUserId { get; set; }
        public bool isGameFinished { get; set; }
        public bool isConfirmed { get; set; }
        public string FinishedMessage { get; set; } = "";

        public DateTime Created { get; set; }
        public DateTime LastPlayed { get; set; }
        public string LastPlayedMessage { get; set; } = "";
        public int ChatUnread { get; set; }

        public List<bssCategoryQuestions> Categories { get; set; } = new List<bssCategoryQuestions>();

        public bssGame()
        {
        }
    }
}
