// Stand-in for FFImageLoading.Forms: CachedImage, an Image with the cache and placeholder settings the app gives it.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	public class CachedImage : Image
	{
		public static readonly BindableProperty CacheKeyFactoryProperty = BindableProperty.Create(nameof(CacheKeyFactory), typeof(ICacheKeyFactory), typeof(CachedImage));

		public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

		public ICacheKeyFactory CacheKeyFactory
		{
			get { return (ICacheKeyFactory)GetValue(CacheKeyFactoryProperty); }
			set { SetValue(CacheKeyFactoryProperty, value); }
		}

		public ImageSource LoadingPlaceholder
		{
			get { return (ImageSource)GetValue(LoadingPlaceholderProperty); }
			set { SetValue(LoadingPlaceholderProperty, value); }
		}
	}
}
