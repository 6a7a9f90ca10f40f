/*
 * Holds a player's standing in one tournement: identity, photo, totals, position, rank, winning
 * tokens and per-question answers.
 */
using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    [Serializable]
    public class bssTournementPlayer
    {
        public long TournementId { get; set; }

        public long UserId { get; set; }
        public string Name { get; set; } = "";
        public string Photo { get; set; } = "";

        public DateTime Created { get; set; }
        /// <summary>
        /// The totals are set directly; nothing here sums them from Answers.
        /// </summary>
        public int ScoreTotal { get; set; }
        public int MillisecondsTotal { get; set; }

        /// <summary>
        /// Position starts at 1, while Rank starts at 0.
        /// </summary>
        public int TournementPosition { get; set; } = 1;

        public int Rank { get; set; }

        public int WinningTokens { get; set; }

        public List<bssTournementAnswer> Answers { get; set; } = new List<bssTournementAnswer>();
    }
}
