using System.Collections.Generic;

namespace IxlevelShared
{
    /// <summary>
    /// Blocked users as bssFriend entries.
    /// </summary>
    public class bssUserBlockedCollection
    {
        List<bssFriend> _userBlocked = new List<bssFriend>();
        public List<bssFriend> UserBlocked
        {
            // A null list returns an unstored empty list, so items added to it are dropped.
            get { return _userBlocked ?? new List<bssFriend>(); }
            set { _userBlocked = value; }
        }
    }
}
