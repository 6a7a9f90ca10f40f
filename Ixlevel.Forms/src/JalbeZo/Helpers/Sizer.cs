/*
 * Exposes one lazily created SizerHelper through a static Current property. The helper is created
 * on first access and reused afterwards.
 */
using System;

namespace JalbeZo.Helpers
{
    public class Sizer
    {
        public Sizer() { }
        public static SizerHelper Current
        {
            get
            {
                var ret = SizerHelperImplementation.Value;
                if (ret == null)
                {
                    throw new Exception("Not implemented!");
                }
                return ret;
            }
        }

        private static SizerHelper CreateImplementation()
        {
            return new SizerHelper();
        }
        /// <summary>
        /// PublicationOnly lets racing first reads build extra helpers, but only one is kept and
        /// returned.
        /// </summary>
        private static readonly Lazy<SizerHelper> SizerHelperImplementation = new Lazy<SizerHelper>(() => CreateImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }
}
