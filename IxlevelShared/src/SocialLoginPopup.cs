namespace IxlevelShared
{
    /// <summary>
    /// Popup texts sent by the server (translation keys, or literal texts starting with "!").
    /// </summary>
    public class SocialLoginPopup
    {
        public string Title { get; set; } = "";
        public string Message { get; set; } = "";
        public string Button { get; set; } = "";

        public SocialLoginPopup()
        {
        }
    }
}
