using System;
using System.Collections.Generic;
using System.Linq;

namespace IxlevelShared
{
    /// <summary>
    /// A tournament: a fixed row of questions every player answers in turn between StartDate and
    /// EndDate. PlayerIds lists who joined; Me is the asking user's own entry.
    /// </summary>
    public class bssTournement
    {
        public int TournementId { get; set; }
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public int EntryTokens { get; set; }
        public int PriceTokens { get; set; }
        public int PlayersMax { get; set; }

        public int StartPoint { get; set; }
        public int EndPoint { get; set; }
        public int QuestionCount { get; set; }

        public List<long> PlayerIds { get; set; } = new List<long>();
        public bssTournementPlayer Me { get; set; } = new bssTournementPlayer();
        public List<bssTournementPlayer> TournementPlayers { get; set; } = new List<bssTournementPlayer>();
        public List<bssTournementQuestion> TournementQuestions { get; set; } = new List<bssTournementQuestion>();

        /// <summary>
        /// Counts TournementPlayers, which the player pushes keep current (PlayerIds only the
        /// user's own join and cancel).
        /// </summary>
        public int PlayersCount { get => TournementPlayers.Count; }

        /// <summary>
        /// The question the user has come to (see bssTournementPlayer.TournementPosition); 0 without
        /// an entry of the user's own.
        /// </summary>
        public int TournementPosition { get => Me == null ? 0 : Me.TournementPosition; }

        public bssTournement()
        {
        }

        /// <summary>
        /// The pool: every player's entry fee plus the prize tokens.
        /// </summary>
        public int GetTotalTokens()
        {
            return PlayersCount * EntryTokens + PriceTokens;
        }

        /// <summary>
        /// Players by score (then by least time), numbered in Rank, at most count of them. With
        /// includeUser the player userId is added at the end when outside the first count.
        /// </summary>
        public List<bssTournementPlayer> GetToplist(int count, bool includeUser, long userId)
        {
            List<bssTournementPlayer> all = TournementPlayers.OrderByDescending(p => p.ScoreTotal).ThenBy(p => p.MillisecondsTotal).ToList();
            for (int i = 0; i < all.Count; i++)
                all[i].Rank = i + 1;

            List<bssTournementPlayer> top = all.Take(count).ToList();
            bssTournementPlayer user = all.Find(p => p.UserId == userId);
            if (includeUser && user != null && !top.Contains(user))
                top.Add(user);
            return top;
        }
    }
}
