// Stand-in for Xamarin.Essentials MediaPicker: the "picked" photo is the file named by IXLEVEL_PICK_PHOTO; unset means the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;

        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(Picked());

        /// <summary>
        /// Opens no camera, unlike Xamarin.Essentials: capture returns the same environment-named
        /// file as picking.
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(Picked());

        static FileResult Picked()
        {
            string path = Environment.GetEnvironmentVariable("IXLEVEL_PICK_PHOTO");
            return string.IsNullOrEmpty(path) ? null : new FileResult(path);
        }
    }
}
