/*
 * Result of a profile update: a success flag, plus Popup to show when HasPopup is set.
 */
namespace IxlevelShared
{
    public class bssSocialLoginUpdateResponse
    {
        public bool IsSuccess { get; set; }
        public bool HasPopup { get; set; }
        public SocialLoginPopup Popup { get; set; }

        public bssSocialLoginUpdateResponse()
        {
        }
    }
}
