/*
 * Friend search request: the searching user's id and search text, empty by default.
 */
namespace IxlevelShared
{
    public class bssFriendSearch
    {
        public long UserId { get; set; }
        public string SearchText { get; set; } = "";

        public bssFriendSearch()
        {
        }
    }
}
