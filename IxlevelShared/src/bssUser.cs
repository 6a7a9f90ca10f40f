/*
 * Holds the user record and converts it to and from bssFriend. The two conversions copy different
 * sets of fields, so a round trip through bssFriend does not carry every value across.
 */
using System;

namespace IxlevelShared
{
    /// <summary>
    /// The signed-in user as the server hands it out in the session. Provider ids are "" (Apple,
    /// Google) or 0 (Facebook) when that sign-in is not used.
    /// </summary>
    public class bssUser
    {
        public long UserId { get; set; }
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Email { get; set; } = "";
        public string Name { get; set; } = "";
        public string Location { get; set; } = "";
        public string Description { get; set; } = "";
        public string Photo { get; set; } = "";
        public long FacebookId { get; set; }
        public string AppleId { get; set; } = "";
        public string GoogleId { get; set; } = "";
        public bool IsVIP { get; set; }
        public long Tokens { get; set; }
        public int ProtocolVersion { get; set; }
        public int BlockedUsersMax { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastLogin { get; set; }

        public bssUser()
        {
        }

        /// <summary>
        /// Copies the shared profile fields, with the friend's IsUserPlus becoming IsVIP. Password,
        /// AppleId, GoogleId, Tokens, ProtocolVersion, BlockedUsersMax, Created and LastLogin keep
        /// their defaults.
        /// </summary>
        public bssUser(bssFriend friend)
        {
            this.UserId = friend.UserId;
            this.Username = friend.Username;
            this.Name = friend.Name;
            this.Photo = friend.Photo;
            this.FacebookId = friend.FacebookId;
            this.Email = friend.Email;
            this.Location = friend.Location;
            this.Description = friend.Description;
            this.IsVIP = friend.IsUserPlus;
        }

        public bssFriend ToFriend()
        {
            // Name is set through the object initializer, not a constructor argument. The three
            // slots between Email and Location get "", "" and 0, so the friend never receives
            // values for them from this user.
            return new bssFriend(UserId, Username, Photo, FacebookId, Email, "", "", 0, Location, Description, IsVIP) { Name = Name };
        }
    }
}
