// Stand-in for Xamarin.Essentials FileSystem: the app's folders on the device stand-in (IXLEVEL_DATA_DIR, else a temp folder).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("IXLEVEL_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "ixlevel-device");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string CacheDirectory
        {
            get
            {
                // Nested in AppDataDirectory here, unlike Xamarin.Essentials on Android, which
                // gives the app's separate cache folder.
                string dir = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
