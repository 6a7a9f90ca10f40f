using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    /// <summary>
    /// Group of tournaments that is itself the list, shown under CollectionName and ordered by
    /// CollectionSort.
    /// </summary>
    public class bssGroupedTournement : List<bssTournement>
    {
        public string CollectionName { get; set; } = "";
        public int CollectionSort { get; set; }
        public DateTime Updated { get; set; }

        public bssGroupedTournement()
        {
        }
    }
}
