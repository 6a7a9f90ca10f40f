using Android.Content;
using Android.Gms.Ads;
using Xamarin.Forms;

namespace Ixlevel.Forms.Droid.Ad
{
    /// <summary>
    /// Keeps one interstitial: a request replaces it, and it is shown only once it has loaded.
    /// </summary>
    public class AdMob
    {
        readonly Context context;
        InterstitialAd interstitial;

        public AdMob(Context context)
        {
            this.context = context;
        }

        public void CreateAndRequestInterstitial(string unitId)
        {
            interstitial = new InterstitialAd(context) { AdUnitId = unitId };
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }

        public void ShowInterstitial(Page page)
        {
            if (interstitial != null && interstitial.IsLoaded)
                interstitial.Show();
        }
    }
}
