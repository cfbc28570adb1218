// Stands in for Xam.Plugin.Media (not served by NuGet): taking and picking a photo.
// There is no camera or gallery on this machine: the question goes to the Phone host
// (stubs/Phone) or a test through CrossMedia.AskForPhoto, which answers with the path of a
// picture file, or null/empty when the person cancels.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum PhotoSize
    {
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool? AllowCropping { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        public string Path { get; }

        public MediaFile(string path)
        {
            Path = path;
        }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        /// <summary>
        /// Asked "camera" or "gallery"; answers a picture file's path, or null/empty when
        /// cancelled. Without it there is no camera or gallery.
        /// </summary>
        public static Func<string, Task<string>> AskForPhoto { get; set; }

        public static IMedia Current { get; } = new MediaImplementation();

        private class MediaImplementation : IMedia
        {
            public bool IsCameraAvailable => AskForPhoto != null;
            public bool IsTakePhotoSupported => AskForPhoto != null;
            public bool IsPickPhotoSupported => AskForPhoto != null;

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => AskAsync("camera");

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => AskAsync("gallery");

            private static async Task<MediaFile> AskAsync(string source)
            {
                string path = AskForPhoto == null ? null : await AskForPhoto(source);
                return string.IsNullOrEmpty(path) ? null : new MediaFile(path);
            }
        }
    }
}
