/*
 * Provides Social.Current, a single SocialHelper built lazily on first access with the same
 * PublicationOnly pattern as Settings and Session, so racing threads may build extras but every
 * caller receives the one published instance.
 */
using System;

namespace Ixlevel.Forms.Helpers
{
    public class Social
    {
        public Social()
        {
        }
        
        static readonly Lazy<SocialHelper> SocialHelperImplementation = new Lazy<SocialHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static SocialHelper Current
        {
            get
            {
                var ret = SocialHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        static SocialHelper CreateImplementation()
        {
            return new SocialHelper();
        }

    }
}
