using System.Collections.Generic;

namespace IxlevelShared
{
    /// <summary>
    /// A list of friends: the user's friends, or the matches of a search.
    /// </summary>
    public class bssFriendsCollection
    {
        public List<bssFriend> Friends { get; set; } = new List<bssFriend>();

        public bssFriendsCollection()
        {
        }
    }
}
