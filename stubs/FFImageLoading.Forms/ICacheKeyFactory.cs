// Stand-in for FFImageLoading.Forms: the app's way to name the cache entry of an image source.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	public interface ICacheKeyFactory
	{
		string GetKey(ImageSource imageSource, object bindingContext);
	}
}
