/*
 * Lists a user's friend ids and, for each friend id, where the friendship came from.
 */
using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    public class bssFriendsIds
    {
        public long UserId;        
         
        private List<long> _friendsIds = new List<long>();
        /// <summary>
        /// With a null backing list, each read returns a new empty list that is never stored, so
        /// additions made to it do not persist.
        /// </summary>
        public List<long> FriendsIds { get => _friendsIds ?? new List<long>(); set => _friendsIds = value; }

        private Dictionary<long, bssFriendProperties> _friendsProperties = new Dictionary<long, bssFriendProperties>();
        public Dictionary<long, bssFriendProperties> FriendsProperties { get => _friendsProperties ?? new Dictionary<long, bssFriendProperties>(); set => _friendsProperties = value; }
    }

    public class bssFriendProperties
    {
        public String Origin = "";
        public String OriginName = "";
    }
}
