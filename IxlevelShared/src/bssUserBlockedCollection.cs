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
            // A null list is replaced by a stored empty one, so items added to it are kept.
            get { return _userBlocked ?? (_userBlocked = new List<bssFriend>()); }
            set { _userBlocked = value; }
        }
    }
}
