using System.Collections.Generic;

namespace IxlevelShared
{
    /// <summary>
    /// Group of games that is itself the list, shown under CollectionName and ordered by
    /// CollectionSort.
    /// </summary>
    public class bssGroupedGame : List<bssGame>
    {
        public string CollectionName { get; set; } = "";
        public int CollectionSort { get; set; }

        public bssGroupedGame()
        {
        }
    }
}
