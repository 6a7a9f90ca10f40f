/*
 * Models friendships: a bare link between two users, a friend record for friend lists, named
 * groups of those records, and requests to add or remove a friend. bssFriend does the only real
 * work. Its Username setter puts a space before names whose first UTF-16 unit is above 256. Its
 * Name getter falls back to Username when no separate name is set. bssFriendGroup is itself a
 * list, and its Friends property returns that same instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace IxlevelShared
{
    public class bssUserFriend
    {
        public long UserId { get; set; }
        public long FriendId { get; set; }
        public String Origin { get; set; }
        public String OriginName { get; set; }
        public bool IsUserPlus { get; set; }

        public bssUserFriend()
        {

        }

        public bssUserFriend(long UserId, long FriendId, String Origin, String OriginName, bool IsUserPlus)
        {
            this.UserId = UserId;
            this.FriendId = FriendId;
            this.Origin = Origin;
            this.OriginName = OriginName;
            this.IsUserPlus = IsUserPlus;
        }
    }

    #region friendslist for users
    public class bssFriend
    {
        private String _username;
        public long UserId { get; set; }
        public String Username
        {
            get { return this._username; }
            set
            {
                // Null and empty names are stored unchanged and skip the check, so the empty array
                // below is never indexed.
                if (value == null || value.Equals("")) { this._username = value; return; }
                // If anything in the try throws, the exception is swallowed and _username keeps
                // its previous value.
                try
                {
                    // The round trip through UTF-16 bytes returns the same code units as value, so
                    // utf16[0] is the name's first unit; a surrogate pair starts with a unit above
                    // 256.
                    char[] utf16 = Encoding.Unicode.GetChars(
                                Encoding.Unicode.GetBytes(value));

                    // For example, "Émile" starts with U+00C9 (201) and is stored as is, while "李"
                    // (U+674E) becomes " 李"; U+0100 (256) itself gets no space, and an already
                    // prefixed name starts with a space (32), so it is not prefixed twice.
                    if (utf16[0] > 256)// asian language or arabic char
                        this._username = " " + value; else
                        this._username = value;
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Starts empty, so Photo is null only when a caller assigns null.
        /// </summary>
        private String _photo = "";
        public String Photo
        {
            get { return this._photo; }
            set
            {
                if (value == null)
                {
                    this._photo = value;
                    return;
                }
                this._photo = value;
            }
        }


        public long FacebookId { get; set; }
        public String Email { get; set; }
        public String Origin { get; set; }
        public String OriginName { get; set; }
        public int LanguageId { get; set; }
        public String Location { get; set; } = "";
        public String Description { get; set; } = "";
        /// <summary>
        /// Kept apart from _username: Name reads back Username, including any added space, until a
        /// non-empty value is set here.
        /// </summary>
        private String _name = "";
        public String Name
        {
            // Falls back to Username while _name is null or empty.
            get { if (String.IsNullOrEmpty(_name)) return Username; return this._name; }
            set { this._name = value; }
        }
        public String Sort = "";
        public bool IsUserPlus { get; set; }

        public bssFriend() { }

        /// <summary>
        /// Assigns through the Username and Photo setters, so the space prefix applies; Email stays
        /// null, and Name falls back to Username.
        /// </summary>
        public bssFriend(long UserId, String Username, String Photo, long FacebookId,
                        String Origin, String OriginName, int LanguageId,
                        String Location, String Description, bool IsUserPlus)
        {
            this.UserId = UserId;
            this.Username = Username;
            this.Photo = Photo;
            this.FacebookId = FacebookId;
            this.Origin = Origin;
            this.OriginName = OriginName;
            this.LanguageId = LanguageId;
            this.Location = Location;
            this.Description = Description;
            this.IsUserPlus = IsUserPlus;
        }

        /// <summary>
        /// Same as the overload above, with Email also set.
        /// </summary>
        public bssFriend(long UserId, String Username, String Photo, long FacebookId, String Email,
                        String Origin, String OriginName, int LanguageId,
                        String Location, String Description, bool IsUserPlus)
        {
            this.UserId = UserId;
            this.Username = Username;
            this.Photo = Photo;
            this.FacebookId = FacebookId;
            this.Email = Email;
            this.Origin = Origin;
            this.OriginName = OriginName;
            this.LanguageId = LanguageId;
            this.Location = Location;
            this.Description = Description;
            this.IsUserPlus = IsUserPlus;
        }

        /// <summary>
        /// Each value is preceded by "; ", so the result begins with a separator, as in "; 7; x;
        /// ..."; Email, Name, Sort and IsUserPlus are left out.
        /// </summary>
        public String Debug()
        {
            String s = "";
            s += "; " + UserId.ToString();
            s += "; " + Username;
            s += "; " + Photo;
            s += "; " + FacebookId.ToString();
            s += "; " + Origin;
            s += "; " + OriginName;
            s += "; " + LanguageId.ToString();
            s += "; " + Location;
            s += "; " + Description;

            return s;
        }
    }

    public class bssFriendGroup : List<bssFriend>
    {
        public String CollectionName { get; set; } = "";
        public int CollectionSort { get; set; }

        public float Height { get; set; } = 100;

        /// <summary>
        /// Returns the group itself, not a copy, so adding through Friends adds to the group.
        /// </summary>
        public List<bssFriend> Friends { get { return this; } }
    }
    #endregion

    #region Kickstart Friends AddRemove
    /// <summary>
    /// The add and remove requests hold the same pair of ids; only the type tells them apart.
    /// </summary>
    public class bssFriendAdd
    {
        public long UserId { get; set; }
        public long FriendUserId { get; set; }
        public bssFriendAdd()
        {

        }

        public bssFriendAdd(long UserId, long FriendUserId)
        {
            this.UserId = UserId;
            this.FriendUserId = FriendUserId;
        }

    }
    public class bssFriendRemove
    {
        public long UserId { get; set; }
        public long FriendUserId { get; set; }
        public bssFriendRemove()
        {

        }

        public bssFriendRemove(long UserId, long FriendUserId)
        {
            this.UserId = UserId;
            this.FriendUserId = FriendUserId;
        }

    }
    #endregion
}
