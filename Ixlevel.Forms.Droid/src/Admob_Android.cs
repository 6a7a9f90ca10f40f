/*
 * Android implementation of IAdmob, registered as a Xamarin.Forms dependency, that wraps one
 * Ad.AdMob object. Initialize must run first to create it from the application context; the load
 * and show calls then forward to it, and every method returns true.
 */
using Android.App;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Ixlevel.Forms.Droid.Admob_Android))]
namespace Ixlevel.Forms.Droid
{
    public class Admob_Android : IAdmob
    {
        Ad.AdMob adMob;

        public Admob_Android()
        {

        }

        public bool Initialize()
        {
            var context = Android.App.Application.Context;
            adMob = new Ad.AdMob(context);
            return true;
        }

        public bool LoadInterstitial(string UnitId)
        {
            adMob.CreateAndRequestInterstitial(UnitId);
            return true;
        }

        public bool ShowInterstitial(Page page)
        {
            adMob.ShowInterstitial(page);
            return true;
        }
    }
}
