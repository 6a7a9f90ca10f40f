/*
 * Defines the chat data for a game: the chat itself with its message list and per-user flags,
 * small messages for online status, typing, unread counts and read receipts, single messages,
 * display lines, and a request to add a message. Every type except the display line carries a
 * GameId. The classes only hold values. bssChatMessage has the one constructor that stamps a time
 * by itself, using local DateTime.Now.
 */
using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    #region CHAT DATA
    public class bssChat
    {
        //Communicated
        public long GameId;

        //Local use
        public bool UserId1Dirty;       //User 1 has to be updated
        public bool UserId2Dirty;       //User 2 has to be updated
        public bool UserId1Hidden;      //User 1 has hidden this chat
        public bool UserId2Hidden;      //User 2 has hidden this chat

        public DateTime LastPlayed { get; set; }
        /// <summary>
        /// LastMessage has no initializer and is null until set; LastPlayed starts at
        /// DateTime.MinValue.
        /// </summary>
        public String LastMessage { get; set; }

        private List<bssChatMessage> _messages = new List<bssChatMessage>();
        /// <summary>
        /// The getter stores an empty list in place of null, so callers can add messages without a
        /// null check, even after Messages was set to null.
        /// </summary>
        public List<bssChatMessage> Messages
        {
            get
            {
                if (_messages == null)
                    _messages = new List<bssChatMessage>();
                return this._messages;
            }
            set { this._messages = value; }
        }
        public bssChat()
        {

        }

    }
    #endregion

    #region CHAT ONLINE STATUS
    public class bssChatStatus
    {
        public long GameId;
        public long UserId;
        public bool OnlineStatus;
        public bssChatStatus()
        {

        }
    }
    #endregion

    #region IS TYPING
    public class bssChatIsTyping
    {
        public long GameId;
        public long UserId;
        public DateTime When;
        public bssChatIsTyping()
        {

        }
    }
    #endregion

    public class bssChatUnread
    {
        public long GameId;
        /// <summary>
        /// Unread is a count for the whole game, not a message id.
        /// </summary>
        public int Unread;
        public bssChatUnread()
        {

        }
    }
    public class bssChatRead
    {
        public long GameId;
        public long UserId;
        /// <summary>
        /// MessageId names the message being marked read by UserId in that game.
        /// </summary>
        public long MessageId;
        public bssChatRead()
        {

        }
    }
    public class bssChatMessage
    {
        public long MessageId { get; set; }
        public long GameId { get; set; }
        public DateTime Created { get; set; }
        public long UserId { get; set; }
        public String Message { get; set; }
        public String ImageUrl { get; set; }
        /// <summary>
        /// Set only by the caller; nothing in the message changes it.
        /// </summary>
        public bool OpponentRead { get; set; }
        public bssChatMessage()
        {

        }

        /// <summary>
        /// Created is not a parameter and takes local DateTime.Now at construction, so rebuilding
        /// an older message with this constructor gives it the current time.
        /// </summary>
        public bssChatMessage(long MessageId, long GameId, long UserId,
                                  String Message, bool OpponentRead, String imageUrl = "")
        {
            this.MessageId = MessageId;
            this.GameId = GameId;
            this.UserId = UserId;
            this.Message = Message;
            this.ImageUrl = imageUrl;
            this.OpponentRead = OpponentRead;
            this.Created = DateTime.Now;
        }

    }

    public class bssChatLine
    {
        public long MessageId { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// isLeft is stored as given; ShowDate is not set by the constructor and starts false.
        /// </summary>
        public Boolean isLeft { get; set; }
        public String Message { get; set; }
        public String ImageUrl { get; set; }
        public Boolean ShowDate { get; set; }
        public bssChatLine()
        {

        }

        public bssChatLine(long MessageId, DateTime Created, bool isLeft, String Message, String imageUrl = "")
        {
            this.MessageId = MessageId;
            this.Created = Created;
            this.isLeft = isLeft;
            this.Message = Message;
            this.ImageUrl = imageUrl;
        }

    }

    #region ADD MESSAGE
    public class bssChatMessageAdd
    {
        public long MessageId;
        public long GameId;
        public long UserId;
        public String Message;
        /// <summary>
        /// ImageUrl is a property while the other members are public fields; the optional argument
        /// makes it empty rather than null when it is left out.
        /// </summary>
        public String ImageUrl { get; set; }
        public bssChatMessageAdd()
        {

        }

        public bssChatMessageAdd(long MessageId, long GameId, long UserId, String Message, String imageUrl = "")
        {
            this.MessageId = MessageId;
            this.GameId = GameId;
            this.UserId = UserId;
            this.Message = Message;
            this.ImageUrl = imageUrl;
        }
    }
    #endregion
}
