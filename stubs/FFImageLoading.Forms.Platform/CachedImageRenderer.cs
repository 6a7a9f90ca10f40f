// Stand-in for FFImageLoading's Android renderer: no native renderers here, so Init has nothing to register.
namespace FFImageLoading.Forms.Platform
{
	public static class CachedImageRenderer
	{
		public static void Init(bool? enableFastRenderer)
		{
		}
	}
}
