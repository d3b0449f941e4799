// Stand-in for the Plugin.Media camera plugin (CrossMedia), called members only.
// There is no camera here: TakePhotoAsync "takes" the image file named by the environment
// variable TORVANIA_CAMERA_PHOTO (read at each call). Unset or empty means the user left the
// camera without a photo, so the result is null. Each call prints "camera: <path>" or
// "camera: cancelled" through Xamarin.Essentials.DeviceLog.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly IMedia current = new MediaImplementation();

        public static IMedia Current => current;
    }

    public class MediaImplementation : IMedia
    {
        public const string PhotoVariable = "TORVANIA_CAMERA_PHOTO";

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            string path = Environment.GetEnvironmentVariable(PhotoVariable);
            if (string.IsNullOrEmpty(path))
            {
                DeviceLog.Write("camera: cancelled");
                return Task.FromResult<MediaFile>(null);
            }

            DeviceLog.Write("camera: " + path);
            return Task.FromResult(new MediaFile(path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }

    // A photo on disk. GetStream opens the file afresh on each call (a FileStream, so Length
    // works); a file that does not exist throws FileNotFoundException there.
    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Holds only the path; each stream GetStream hands out is its caller's to dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
