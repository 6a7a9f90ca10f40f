using System.Collections.Generic;

namespace IxlevelShared
{
    /// <summary>
    /// Used to compile a basic leaderboard UI
    /// </summary>
    public class bssLeaderboardUI
    {
        /// <summary>
        /// Backing store for the leaderboard items
        /// </summary>
        private List<bssLeaderboardItemUI> _items = new List<bssLeaderboardItemUI>();

        /// <summary>
        /// The list of leaderboard items
        /// </summary>
        public List<bssLeaderboardItemUI> Items
        {
            get
            {
                // Rebuilding the list here means callers never receive null, even after Items was
                // set to null.
                if (_items == null)
                {
                    _items = new List<bssLeaderboardItemUI>();
                }
                return _items;
            }
            set
            {
                // Null is stored as given; the next read of Items replaces it with a new empty
                // list.
                _items = value;
            }
        }

        /// <summary>
        /// Contains the active language identifier in use
        /// </summary>
        public int LanguageId { get; set; }

        public bssLeaderboardUI()
        {

        }

    }

}
