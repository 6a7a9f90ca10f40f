/*
 * Carries a session's data: the user, lookup lists for languages, difficulties, categories, news,
 * game types and achievements, image server addresses, invite email text, and popup and nag
 * settings. Each list getter replaces a null backing field with a new empty list and stores it. As
 * a result, reads never return null, and items added after a null assignment are kept.
 */
using System;
using System.Collections.Generic;

namespace IxlevelShared
{
    public class bssUserSession
    {
        /// <summary>
        /// SessionId starts at 1, and both image server URLs start empty.
        /// </summary>
        public Int32 SessionId = 1;

        public string ImageServerUrl = "";
        public string ImageServerUrlFacebook = "";

        /// <summary>
        /// The setter accepts null; the getter then creates and keeps an empty list on the next
        /// read.
        /// </summary>
        List<bssLanguageSimple> _languages = new List<bssLanguageSimple>();
        public List<bssLanguageSimple> Languages
        {
            get
            {
                if (_languages == null)
                {
                    _languages = new List<bssLanguageSimple>();
                }
                return _languages;
            }
            set
            {
                _languages = value;
            }
        }

        List<bssDifficultySimple> _difficulties = new List<bssDifficultySimple>();
        public List<bssDifficultySimple> Difficulties
        {
            get
            {
                if (_difficulties == null)
                {
                    _difficulties = new List<bssDifficultySimple>();
                }
                return _difficulties;
            }
            set
            {
                _difficulties = value;
            }
        }

        List<bssCategorySimple> _categories = new List<bssCategorySimple>();
        public List<bssCategorySimple> Categories
        {
            get
            {
                if (_categories == null)
                {
                    _categories = new List<bssCategorySimple>();
                }
                return _categories;
            }
            set
            {
                _categories = value;
            }
        }

        List<bssAppNews> _appNews = new List<bssAppNews>();
        public List<bssAppNews> AppNews
        {
            get
            {
                if (_appNews == null)
                {
                    _appNews = new List<bssAppNews>();
                }
                return _appNews;
            }
            set
            {
                _appNews = value;
            }
        }

        List<bssGameType> _gameTypes = new List<bssGameType>();
        public List<bssGameType> GameTypes
        {
            get
            {
                if (_gameTypes == null)
                {
                    _gameTypes = new List<bssGameType>();
                }
                return _gameTypes;
            }
            set
            {
                _gameTypes = value;
            }
        }

        List<bssAchievement> _achievements = new List<bssAchievement>();
        public List<bssAchievement> Achievements
        {
            get
            {
                if (_achievements == null)
                {
                    _achievements = new List<bssAchievement>();
                }
                return _achievements;
            }
            set
            {
                _achievements = value;
            }
        }

        /// <summary>
        /// Null until assigned, since nothing here sets it.
        /// </summary>
        public bssUser User;

        /// <summary>
        /// Starts null, unlike the string fields that default to text.
        /// </summary>
        public String ClientDebugString { get; set; }

        /// <summary>
        /// Default invite text; the HTML body holds [to] and [from] placeholders that nothing in
        /// this class fills in.
        /// </summary>
        public String EmailInviteFriendSubject = "Vil du quizze med mig ?";
        public String EmailInviteFriendBody =
@"Hej [to],<br><br>Vil du spille Ixlevel imod mig ?<br><br>Download her : <a href='http://www.quizapp.example/downloadapp/'>Klik for at hente gratis Ixlevel</a><br><br><br>Med venlig hilsen,<br>[from]";

        public bool LifelineNagEnabled = true;
        public int LifelineNagInterval = 4320;
        public int LifelineNagMaxShown = 10;

        /// <summary>
        /// Both popups are off by default, and the ad timeout is a count of seconds.
        /// </summary>
        public int AdsTimeoutInSeconds = 5;

        public bool ShowRatePopup = false;
        public bool ShowWallPopup = false;

    }
}
