// Stand-in for FFImageLoading's Config.Configuration: the cache settings the Android start hands to ImageService.Initialize.
using System;

namespace FFImageLoading.Config
{
	public class Configuration
	{
		public int MaxMemoryCacheSize { get; set; }
		public bool ClearMemoryCacheOnOutOfMemory { get; set; }
		public TimeSpan DiskCacheDuration { get; set; }
		public bool FadeAnimationForCachedImages { get; set; }
		public bool VerboseLogging { get; set; }
		public bool VerbosePerformanceLogging { get; set; }
		public bool VerboseMemoryCacheLogging { get; set; }
		public bool VerboseLoadingCancelledLogging { get; set; }
	}
}
