/*
 * Carries a user id plus an optional game id, language id, flag or long value. Each constructor
 * fills a subset and leaves the rest at 0 or false; none of them sets LongValue.
 */
using System;

namespace IxlevelShared
{
    public class bssUserRequest
    {
        public long UserId;
        public long GameId;
        public Boolean BooleanValue;
        public Int32 LanguageId;
        public long LongValue;

        public bssUserRequest()
        {
        }

        public bssUserRequest(long UserId)
        {
            this.UserId = UserId;
        }

        /// <summary>
        /// A call like new bssUserRequest(5, 2) picks this int overload and sets LanguageId;
        /// passing 2L instead selects the GameId overload.
        /// </summary>
        public bssUserRequest(long UserId, Int32 LanguageId)
        {
            this.UserId = UserId;
            this.LanguageId = LanguageId;
        }

        public bssUserRequest(long UserId, long GameId)
        {
            this.UserId = UserId;
            this.GameId = GameId;
        }
        public bssUserRequest(long UserId, long GameId, Boolean BooleanValue)
        {
            this.UserId = UserId;
            this.GameId = GameId;
            this.BooleanValue = BooleanValue;
        }

        public bssUserRequest(long UserId, Boolean BooleanValue)
        {
            this.UserId = UserId;
            this.BooleanValue = BooleanValue;
        }

    }
}
