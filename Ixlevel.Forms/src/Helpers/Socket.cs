/*
 * Gives the process one lazily created SocketHelper, reached through Socket.Current.
 */
using System;

namespace Ixlevel.Forms.Helpers
{
    public class Socket
	{

        /// <summary>
        /// PublicationOnly lets racing threads each run the factory, but only the first finished
        /// instance is stored and returned to all of them.
        /// </summary>
        static readonly Lazy<SocketHelper> SocketHelperImplementation = new Lazy<SocketHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static SocketHelper Current
        {
            get
            {
                var ret = SocketHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        private static SocketHelper CreateImplementation()
        {
            return new SocketHelper();
        }

    }
}
