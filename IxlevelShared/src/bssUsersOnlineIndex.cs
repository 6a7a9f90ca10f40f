/*
 * Wraps a list of online user ids.
 */
using System.Collections.Generic;

namespace IxlevelShared
{
    public class bssUsersOnlineIndex
    {
        List<long> _userIds = new List<long>();
        public List<long> UserIds
        {
            // On a null field, this returns a new empty list on each read without storing it, so
            // items added to that list are not kept.
            get { return _userIds ?? new List<long>(); }
            set { _userIds = value; }
        }
    }
}
