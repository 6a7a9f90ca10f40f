using Xamarin.Forms;

namespace Ixlevel.Forms.Ad
{
    /// <summary>
    /// Banner Ads sizes
    /// </summary>
    public enum AdMobBannerSizes
    {
        /// <summary>
        /// LargeBanner is value 0, so an unset size defaults to it.
        /// </summary>
        LargeBanner,
        MediumRectangle
    }
}
