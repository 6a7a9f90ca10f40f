namespace IxlevelShared
{
    /// <summary>
    /// Generic answer: Result, an optional Reason and a Value (a token total, an error code or an
    /// id, depending on the command).
    /// </summary>
    public class bssBooleanResponse
    {
        public bool Result { get; set; }
        public string Reason { get; set; } = "";
        public long Value { get; set; }

        public bssBooleanResponse()
        {
        }
    }
}
