/*
 * Pairs a tournement id and a user id with a player snapshot; nothing checks that they match the
 * player's own ids.
 */
namespace IxlevelShared
{
    public class bssTournementPlayerUpdate
    {
        public long TournementId { get; set; }
        public long UserId { get; set; }
        public bssTournementPlayer TournementPlayer { get; set; }
    }
}
