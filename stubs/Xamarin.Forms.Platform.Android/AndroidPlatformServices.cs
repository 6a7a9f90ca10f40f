// Stand-in for Xamarin.Forms.Platform.Android's platform services: main thread, timers, named sizes, hashes, web streams and app storage on the device stand-in.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	class AndroidPlatformServices : IPlatformServices
	{
		static readonly HttpClient http = new HttpClient();
		readonly SynchronizationContext mainContext;
		readonly int mainThreadId = Thread.CurrentThread.ManagedThreadId;
		readonly global::Android.App.Activity activity;

		public AndroidPlatformServices(SynchronizationContext mainContext, global::Android.App.Activity activity)
		{
			this.mainContext = mainContext;
			this.activity = activity;
		}

		/// <summary>
		/// Compares against the thread that built the services, the caller of Forms.Init, where the
		/// real service asks the Android main looper.
		/// </summary>
		public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != mainThreadId;

		public string RuntimePlatform => Device.Android;

		/// <summary>
		/// Always Light, where the real service follows the device's dark-mode setting.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => mainContext.Post(_ => action(), null);

		public Ticker CreateTicker() => new MainThreadTicker(this);

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input)
		{
			using (var md5 = MD5.Create())
			{
				var builder = new StringBuilder();
				foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
					builder.Append(b.ToString("x2"));
				return builder.ToString();
			}
		}

		/// <summary>
		/// Android's text sizes in scaled pixels.
		/// </summary>
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Body: return 16;
				case NamedSize.Caption: return 12;
				case NamedSize.Header: return 96;
				case NamedSize.Subtitle: return 16;
				case NamedSize.Title: return 24;
				default: return 14;
			}
		}

		public Color GetNamedColor(string name) => Color.Default;

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
		{
			var response = await http.GetAsync(uri, cancellationToken);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStreamAsync();
		}

		public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

		/// <summary>
		/// No browser on the device stand-in: the link is written to the log.
		/// </summary>
		public void OpenUriAction(Uri uri) => Console.Error.WriteLine("OpenUri: " + uri);

		public void QuitApplication() => activity?.Finish();

		/// <summary>
		/// No native views: a view measures as its requested size, or a line of text.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
		{
			return new SizeRequest(new Size(Math.Max(view.WidthRequest, 0), Math.Max(view.HeightRequest, 20)));
		}

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => mainContext.Post(__ =>
			{
				if (callback())
					timer.Change(interval, Timeout.InfiniteTimeSpan);
				else
					timer.Dispose();
			}, null), null, interval, Timeout.InfiniteTimeSpan);
		}

		/// <summary>
		/// Animation frames every 16 ms, run on the main thread.
		/// </summary>
		class MainThreadTicker : Ticker
		{
			readonly AndroidPlatformServices services;
			Timer timer;

			public MainThreadTicker(AndroidPlatformServices services)
			{
				this.services = services;
			}

			protected override void EnableTimer()
			{
				timer = new Timer(_ => services.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
			}

			protected override void DisableTimer()
			{
				timer?.Dispose();
				timer = null;
			}
		}

		/// <summary>
		/// The app's own storage: a folder under the device's data folder (IXLEVEL_DATA_DIR).
		/// </summary>
		class AppStorage : IIsolatedStorageFile
		{
			static string Root
			{
				get
				{
					string dir = Environment.GetEnvironmentVariable("IXLEVEL_DATA_DIR");
					if (string.IsNullOrEmpty(dir))
						dir = Path.Combine(Path.GetTempPath(), "ixlevel-device");
					return Path.Combine(dir, "isolated");
				}
			}

			static string Full(string path) => Path.Combine(Root, path);

			public Task CreateDirectoryAsync(string path)
			{
				Directory.CreateDirectory(Full(path));
				return Task.CompletedTask;
			}

			public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

			public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

			public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

			public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
				return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
			}
		}
	}

	/// <summary>
	/// A phone screen: 1080 x 1920 pixels at 2.625 pixels a unit.
	/// </summary>
	class AndroidDeviceInfo : DeviceInfo
	{
		public override Size PixelScreenSize => new Size(1080, 1920);

		/// <summary>
		/// 1080 / 2.625 is about 411.4 and 1920 / 2.625 about 731.4 units; unlike the real class,
		/// the size never changes with rotation.
		/// </summary>
		public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

		public override double ScalingFactor => 2.625;
	}

	/// <summary>
	/// The system styles Device.Styles names, with Android's text sizes.
	/// </summary>
	class ResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources()
		{
			var resources = new ResourceDictionary();
			void Add(string key, NamedSize size) => resources[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } } };
			Add(Device.Styles.BodyStyleKey, NamedSize.Body);
			Add(Device.Styles.TitleStyleKey, NamedSize.Title);
			Add(Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
			Add(Device.Styles.CaptionStyleKey, NamedSize.Caption);
			Add(Device.Styles.ListItemTextStyleKey, NamedSize.Default);
			Add(Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
			return resources;
		}
	}
}
