using System.Collections.Generic;

namespace IxlevelShared
{
    /// <summary>
    /// Answer to the tournament commands: the tournaments concerned, or the Reason it failed.
    /// </summary>
    public class bssTournementResponse
    {
        public bool IsSuccess { get; set; }
        public string Reason { get; set; } = "";
        public List<bssTournement> Tournements { get; set; } = new List<bssTournement>();

        public bssTournementResponse()
        {
        }
    }
}
