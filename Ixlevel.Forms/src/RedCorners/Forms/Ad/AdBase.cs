/*
 * An empty abstract base with only a protected constructor, so it can be created only through a
 * subclass.
 */
namespace RedCorners.Forms.Ad
{
        public abstract class AdBase
    {
        protected AdBase()
        {
        }
    }
}
