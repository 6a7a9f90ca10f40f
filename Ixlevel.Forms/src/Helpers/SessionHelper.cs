/*
 * Holds the signed-in user's server session and the lists loaded for it, reachable app-wide
 * through Session.Current. Session creates one SessionHelper lazily on first access; SessionHelper
 * keeps the session object plus game, friend and tournament lists, and derives the user and lookup
 * lists from the session. Logout swaps in empty games and session and switches off autologin in
 * Settings.
 */
using System;
using System.Collections.Generic;
using IxlevelShared;
namespace Ixlevel.Forms.Helpers
{
    public class Session
    {
        public Session()
        {
        }
        /// <summary>
        /// PublicationOnly lets racing threads each run the factory, but every caller receives the
        /// one instance that was published first.
        /// </summary>
        static readonly Lazy<SessionHelper> SessionHelperImplementation = new Lazy<SessionHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static SessionHelper Current
        {
            get
            {
                var ret = SessionHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        static SessionHelper CreateImplementation()
        {
            return new SessionHelper();
        }
    }

    public class SessionHelper
    {
        private bssUserSession _session;
        private List<bssGame> _games = new List<bssGame>();
        private List<bssFriend> _friends = new List<bssFriend>();
        private List<bssTournement> _tournements = new List<bssTournement>();

        public Action OnPushRecieved;

        public SessionHelper()
        {
        }
        
        public long CurrentGameId
        {
            get;
            set;
        }

        public long RedirectGameId
        {
            get;
            set;
        }
        public bool RedirectToChat
        {
            get;
            set;
        }

        /// <summary>
        /// These four lists read _session without checking it, so Session must be assigned first;
        /// when the session's list is null a new empty list is returned on each call, so items
        /// added to it are not kept.
        /// </summary>
        public List<bssLanguageSimple> Languages
        {
            get
            {
                return _session.Languages != null ? _session.Languages : new List<bssLanguageSimple>();
            }
        }

        public List<bssCategorySimple> Categories
        {
            get
            {
                return _session.Categories != null ? _session.Categories : new List<bssCategorySimple>();
            }
        }

        public List<bssDifficultySimple> Difficulties
        {
            get
            {
                return _session.Difficulties != null ? _session.Difficulties : new List<bssDifficultySimple>();
            }
        }

        public List<bssGameType> GameTypes
        {
            get
            {
                return _session.GameTypes != null ? _session.GameTypes : new List<bssGameType>();
            }
        }

        /// <summary>
        /// True only when a session holds a user whose id is positive.
        /// </summary>
        public bool HasUser
        {
            get
            {
                if (this.User == null)
                {
                    return false;
                }
                if (this.User.UserId > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasSession
        {
            get
            {
                if (this.Session == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The getter returns null when there is no session; the setter writes into the current
        /// session object and needs one to exist.
        /// </summary>
        public bssUser User
        {
            get
            {
                if (_session == null)
                {
                    return null;
                }
                return _session.User;
            }
            set
            {
                _session.User = value;
            }
        }

        public bssUserSession Session
        {
            get
            {
                return _session;
            }
            set
            {
                _session = value;
            }
        }

        public List<bssGame> Games
        {
            get
            {
                return _games;
            }
            set
            {
                _games = value;
            }
        }
        public List<bssFriend> Friends
        {
            get
            {
                return _friends;
            }
            set
            {
                _friends = value;
            }
        }
        public List<bssTournement> Tournements
        {
            get
            {
                return _tournements;
            }
            set
            {
                _tournements = value;
            }
        }

        /// <summary>
        /// Friends and Tournements keep their contents. Session becomes a new object rather than
        /// null, so HasSession stays true after logout.
        /// </summary>
        public void Logout()
        {
            this.Games = new List<bssGame>();
            this.Session = new bssUserSession();

            // Clears what OnboardingHelper.ShowWelcome sets when it converts old login details.
            Settings.Current.Autologin = false;
            Settings.Current.AutologinProvider = "";

        }
    }
}
