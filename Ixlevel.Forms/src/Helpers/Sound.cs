/*
 * Gives the app one shared SoundHelper through Sound.Current, created the first time it is read.
 */
using System;
using Plugin.SimpleAudioPlayer;

using System.Threading;
using FFImageLoading.Forms;

namespace Ixlevel.Forms.Helpers
{
    public class Sound
    {
        public Sound()
        {
        }

        /// <summary>
        /// PublicationOnly lets racing first reads each run CreateImplementation, but all of them
        /// get the one instance that is stored first.
        /// </summary>
        static Lazy<SoundHelper> SoundHelperImplementation = new Lazy<SoundHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Current SoundHelper object to use
        /// </summary>
        public static SoundHelper Current
        {
            get
            {
                var ret = SoundHelperImplementation.Value;
                // Throws instead of handing callers a null helper.
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }


        static SoundHelper CreateImplementation()
        {
            
					return new Ixlevel.Forms.Helpers.SoundHelper();


        }
            



    }



}
