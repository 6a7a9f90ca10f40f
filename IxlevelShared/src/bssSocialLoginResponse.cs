namespace IxlevelShared
{
    /// <summary>
    /// Answer to SocialLogin: the new session on success, or a popup text to show on failure.
    /// </summary>
    public class bssSocialLoginResponse
    {
        public bool IsSuccess { get; set; }
        public bssUserSession Session { get; set; }
        public bool HasPopup { get; set; }
        public SocialLoginPopup Popup { get; set; }

        public bssSocialLoginResponse()
        {
        }
    }
}
