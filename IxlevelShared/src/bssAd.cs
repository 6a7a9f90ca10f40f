/*
 * Defines the advertising data passed around as plain objects: a single ad with its display and
 * tracking values, a collection of ads with a shared frequency number, a request naming user,
 * hardware and app language, and a click report that pairs a user with an ad. The classes only
 * store values; none of them checks or transforms input. bssAd keeps its values in backing fields
 * with explicit defaults, so a fresh instance is an Html ad for language 1 with protocol version 1
 * and stats collection off.
 */
using System;
using System.Diagnostics;

namespace IxlevelShared
{ 
    public class bssAd
    {
        private int _LanguageId = 1;
        private AdTypes _AdType = AdTypes.Html;
        private int _AdId;
        /// <summary>
        /// _Name and _DestinationUrl have no initializer and stay null unless set, unlike _Html and
        /// _Image, which start empty.
        /// </summary>
        private string _Name;
        private string _Html = "";
        private int _Width;
        private int _Height;
        private string _Image = "";
        private int _Exposures;
        private bool _IsActive;
        private string _DestinationUrl;
        /// <summary>
        /// No constructor sets Created, so it keeps DateTime.MinValue until assigned; _FirstClick
        /// has no initializer and also starts at DateTime.MinValue.
        /// </summary>
        private DateTime _Created = DateTime.MinValue;
        private DateTime _FirstClick;
        private int _Clicks;
        private bool _isIpad;

        private bool _forceUser1;
        private int _Weight;
        private int _ProtocolVersion = 1;
        private bool _collectStats = false;

        public int LanguageId { get => _LanguageId; set => _LanguageId = value; }
        public AdTypes AdType { get => _AdType; set => _AdType = value; }
        public int AdId { get => _AdId; set => _AdId = value; }
        public string Name { get => _Name; set => _Name = value; }
        public string Html { get => _Html; set => _Html = value; }
        public int Width { get => _Width; set => _Width = value; }
        public int Height { get => _Height; set => _Height = value; }
        public string Image { get => _Image; set => _Image = value; }
        public int Exposures { get => _Exposures; set => _Exposures = value; }
        public bool IsActive { get => _IsActive; set => _IsActive = value; }
        public string DestinationUrl { get => _DestinationUrl; set => _DestinationUrl = value; }
        public DateTime Created { get => _Created; set => _Created = value; }
        public DateTime FirstClick { get => _FirstClick; set => _FirstClick = value; }
        public int Clicks { get => _Clicks; set => _Clicks = value; }
        public bool IsIpad { get => _isIpad; set => _isIpad = value; }
        public bool ForceUser1 { get => _forceUser1; set => _forceUser1 = value; }
        public int Weight { get => _Weight; set => _Weight = value; }
        public bool CollectStats { get => _collectStats; set => _collectStats = value; }
        public int ProtocolVersion { get => _ProtocolVersion; set => _ProtocolVersion = value; }

        public bssAd()
        {

        }

        /// <summary>
        /// The nine-argument overload below takes the same arguments in the same order, minus
        /// Weight.
        /// </summary>
        public bssAd(int LanguageId, AdTypes AdType, int AdId, string Name, string Html, int Width, int Height, string Image, int Exposures, int Weight)
        {
            this.LanguageId = LanguageId;
            this.AdType = AdType;
            this.AdId = AdId;
            this.Name = Name;
            this.Html = Html;
            this.Width = Width;
            this.Height = Height;
            this.Image = Image;
            this.Exposures = Exposures;
            this.Weight = Weight;
        }

        /// <summary>
        /// Weight keeps its default of 0 here; IsActive, Clicks, IsIpad, ForceUser1 and
        /// DestinationUrl are left at their defaults by both constructors.
        /// </summary>
        public bssAd(int LanguageId, AdTypes AdType, int AdId, string Name, string Html, int Width, int Height, string Image, int Exposures)
        {
            this.LanguageId = LanguageId;
            this.AdType = AdType;
            this.AdId = AdId;
            this.Name = Name;
            this.Html = Html;
            this.Width = Width;
            this.Height = Height;
            this.Image = Image;
            this.Exposures = Exposures;
        }
    }
    #region AD COLLECTION
    public class bssAdsCollection
    {
        /// <summary>
        /// Starts at 5; nothing in this class reads or changes it.
        /// </summary>
        public int AdFrequency = 5;
        /// <summary>
        /// A public field that starts as an empty list; callers may replace it, and no getter
        /// substitutes an empty list for null.
        /// </summary>
        public System.Collections.Generic.List<bssAd> Ads = new System.Collections.Generic.List<bssAd>();
    }
    #endregion

    #region ADS REQUEST
    public class bssAdsRequest
    {
        public long UserId;
        public string HardwareVersion = "";
        /// <summary>
        /// Defaults to language 1 when the empty constructor is used, the same default that bssAd
        /// gives LanguageId.
        /// </summary>
        public int AppLanguageId = 1;

        public bssAdsRequest()
        {

        }
        public bssAdsRequest(long UserId, string HardwareVersion, int AppLanguageId)
        {
            this.UserId = UserId;
            this.HardwareVersion = HardwareVersion;
            this.AppLanguageId = AppLanguageId;
        }
    }
    #endregion

    public class bssAdClicked
    {
        public long UserId;
        public bssAd Ad;
        /// <summary>
        /// Debug is empty both as the field default and as the optional constructor argument.
        /// </summary>
        public String Debug = "";

        public bssAdClicked()
        {

        }

        /// <summary>
        /// Ad is a class, so the reference is stored: later changes to the passed bssAd show
        /// through this object.
        /// </summary>
        public bssAdClicked(long UserId, bssAd Ad, String Debug = "")
        {
            this.UserId = UserId;
            this.Ad = Ad;
            this.Debug = Debug;
        }
    }

}
