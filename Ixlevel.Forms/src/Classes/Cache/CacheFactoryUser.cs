using IxlevelShared;
using System;
using Xamarin.Forms;

namespace Ixlevel.Forms.Classes.Cache
{
    /// <summary>
    /// Creates a cache key for User avatars that changes based on UserId1 and the image query.
    /// </summary>
    public class CacheFactoryUser : FFImageLoading.Forms.ICacheKeyFactory
    {
        public CacheFactoryUser()
        {

        }

        /// <summary>
        /// Returns the current cache key based on the UserId1 property and the image query.
        /// </summary>
        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            if (imageSource == null)
                return null;
            // Any binding context other than bssGame gets an empty key, whatever the image source.
            var game = bindingContext as bssGame;
            if (game == null)
                return "";
            var uriImageSource = imageSource as UriImageSource;
            // Only UserId1 and the URI query form the key, so host and path are ignored; UserId1 7
            // with query "?v=2" gives "UserId:7|?v=2".
            if (uriImageSource != null)
                return "UserId:" + game.UserId1.ToString() + "|" + uriImageSource.Uri.Query;
            if (imageSource is FileImageSource)
                return "";
            if (imageSource is StreamImageSource)
                return "";
            // Any other ImageSource type throws instead of returning a key.
            throw new NotImplementedException("ImageSource type not supported");
        }
    }
}
