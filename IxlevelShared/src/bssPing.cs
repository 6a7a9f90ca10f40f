namespace IxlevelShared
{
    /// <summary>
    /// Keep-alive the client sends while logged in.
    /// </summary>
    public class bssPing
    {
        public long UserId { get; set; }
        public int SessionId { get; set; }
        public string Udid { get; set; } = "";

        public bssPing()
        {
        }
    }
}
