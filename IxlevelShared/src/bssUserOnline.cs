/*
 * Tracks a user's online presence: timestamps, an update counter and an AppServer string that
 * starts empty.
 */
using System;

namespace IxlevelShared
{
    public class bssUserOnline
    {
        public long UserId;
        public DateTime Created;
        public DateTime Updated;
        public int Updates;
        public string AppServer = "";
    }
}
