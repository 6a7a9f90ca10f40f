/*
 * Decides when and which ad to show. Init fetches the platform IAdmob service and preloads an
 * interstitial. AddAd and ClearAds keep a weighted ad list with its running total, and FindNewAd
 * draws CurrentAd from that list at random by weight. ShouldShowAd counts calls against
 * adFrequency, and ShowInterstitial passes a page to the same IAdmob service.
 */
using JalbeZo.Helpers;
using System;
using System.Collections.Generic;
using IxlevelShared;
using Xamarin.Forms;
using Xamarin.Essentials;


namespace Ixlevel.Forms.Helpers
{
    public class AdsHelper
    {
        //******************* FIXEDS *******************
        private IAdmob adMobDep;
        private static Random rnd = new Random(DateTime.Now.Millisecond);

        //******************* ADS KEYS *******************
        public string AdmobInterstitialAdId = "YOUR_ADMOB_INTERSTITIAL_AD_ID";
        public string AdmobInterstitialAdIdPre14 = "YOUR_ADMOB_INTERSTITIAL_AD_ID_PRE14";
        public string AdmobInterstitialAdId_Android = "YOUR_ADMOB_INTERSTITIAL_AD_ID_ANDROID";

        //******************* CURRENT AD COLLECTION *******************
        public IxlevelShared.bssAd CurrentAd;
        /// <summary>
        /// Sum of the weights in ads; AddAd and ClearAds keep it in step, but items put straight
        /// into the public ads list are not counted.
        /// </summary>
        private int totalWeight;
        public List<bssAd> ads = new List<bssAd> { };
        public int adFrequency = 5;
        public int noShows;
        public int currentCount;
        public bool LastShowAdStatus;

        public AdsHelper()
        {
            Log.Current.WriteLine("Constructor ...");
        }

        public void Init()
        {
            Log.Current.WriteLine("Init ...");

            //***************** Init ad dependecies ****************
            adMobDep = DependencyService.Get<IAdmob>();
            adMobDep.Initialize();

            // iOS below 14 gets the pre-14 unit id, Android its own id, and every other case,
            // including iOS 14 and up, the default id.
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major < 14)
            {
                adMobDep.LoadInterstitial(AdmobInterstitialAdIdPre14);
            }
            else if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                adMobDep.LoadInterstitial(AdmobInterstitialAdId_Android);
            }
            else
            {
                adMobDep.LoadInterstitial(AdmobInterstitialAdId);
            }
        }

        public void ClearAds()
        {
            Log.Current.WriteLine("Clearing ads collection and totalWeight value!");
            ads.Clear();
            totalWeight = 0;
        }

        public void AddAd(IxlevelShared.bssAd ad)
        {
            // Ads with zero or negative weight are dropped, so every listed ad can be drawn.
            if (ad.Weight > 0)
            {
                ads.Add(ad);
                totalWeight += ad.Weight;
                Log.Current.WriteLine("Added ad : " + (ad.Name.Equals("") ? "-" : ad.Name) + " (" + ad.AdType.ToString() + ", weight : " + ad.Weight.ToString() + ")");
            }

        }

        public bool ShouldShowAd()
        {
            LastShowAdStatus = false;
            if (ads.Count == 0)
            {
                Log.Current.WriteLine("ShouldShowAd : No ads in collection! Aborting!");
                return false;
            }
            if (adFrequency == 0)
            {
                Log.Current.WriteLine("ShouldShowAd : AdFrequency == 0! Aborting!");
                return false;
            }
            // An empty list or a zero frequency returns before this and leaves the count
            // untouched. With adFrequency 5 the count runs 1 to 4 returning false, then hits 5,
            // resets to 0 and returns true, so every fifth call shows an ad.
            currentCount++;

            if (currentCount >= adFrequency)
            {
                Log.Current.WriteLine("ShouldShowAd : " + currentCount.ToString() + " of " + adFrequency.ToString() + "! Lets show that ad!");
                currentCount = 0;
                
                LastShowAdStatus= true;
                return true;
            }
            else
            {
                Log.Current.WriteLine("ShouldShowAd : " + currentCount.ToString() + " of " + adFrequency.ToString() + "! Aborting!");
                return false;
            }
        }

        public void FindNewAd()
        {
            CurrentAd = null;
            // Weighted draw: with weights 1 and 3, totalWeight is 4 and randomValue is 0 to 3. A 0
            // falls below the running sum 1 and picks the first ad, while 1 to 3 fall below 4 and
            // pick the second. On an empty list CurrentAd stays null.
            int randomValue = rnd.Next(totalWeight);
            int currentWeight = 0;

            foreach (bssAd ad in ads)
            {
                currentWeight += ad.Weight;
                if (randomValue < currentWeight)
                {
                    CurrentAd = ad;
                    break;
                }
            }
            if (CurrentAd != null)
                Log.Current.WriteLine("FindNewAd : " + CurrentAd.Name + " (Type : " + CurrentAd.AdType.ToString() + ", weight : " + CurrentAd.Weight.ToString() + ")");
        }

        public void ShowInterstitial(Page page)
        {
            // Fetches the service if Init has not run, but does not call Initialize or load an
            // interstitial here.
            if (adMobDep == null)
            {
                adMobDep = DependencyService.Get<IAdmob>();
            }
            
            adMobDep.ShowInterstitial(page);                
        }
    }
}
