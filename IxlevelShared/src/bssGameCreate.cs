/*
 * Carries a new-game request as plain settable properties. A serializer can use the empty
 * constructor, while a caller can fill every field at once with the long one. OpponentName starts
 * empty rather than null, and the numeric fields start at 0.
 */
namespace IxlevelShared
{
    /// <summary>
    /// Request to start a game. OpponentId 0 asks the server for a random opponent; category ids
    /// are 0 when not chosen.
    /// </summary>
    public class bssGameCreate
    {
        public long UserId { get; set; }
        public long OpponentId { get; set; }
        public string OpponentName { get; set; } = "";
        public int LanguageId { get; set; }
        public int DifficultyId { get; set; }
        public int CategoryId1 { get; set; }
        public int CategoryId2 { get; set; }
        public int CategoryId3 { get; set; }
        public int CategoryId4 { get; set; }
        public int CategoryId5 { get; set; }
        public int GameTypeId { get; set; }

        public bssGameCreate()
        {
        }

        /// <summary>
        /// The parameters share the property names, so each assignment needs "this." to reach the
        /// property. The order is user, opponent, language, difficulty, five categories, then game
        /// type.
        /// </summary>
        public bssGameCreate(long UserId, long OpponentId, string OpponentName, int LanguageId, int DifficultyId, int CategoryId1, int CategoryId2, int CategoryId3, int CategoryId4, int CategoryId5, int GameTypeId)
        {
            this.UserId = UserId;
            this.OpponentId = OpponentId;
            this.OpponentName = OpponentName;
            this.LanguageId = LanguageId;
            this.DifficultyId = DifficultyId;
            this.CategoryId1 = CategoryId1;
            this.CategoryId2 = CategoryId2;
            this.CategoryId3 = CategoryId3;
            this.CategoryId4 = CategoryId4;
            this.CategoryId5 = CategoryId5;
            this.GameTypeId = GameTypeId;
        }
    }
}
