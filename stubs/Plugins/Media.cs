// Stands in for Xam.Plugin.Media: taking or picking a photo or video hands back the newest matching
// file in the device's gallery folder; an empty gallery is a cancelled capture or pick (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// Every take or pick returns at once with the newest gallery file of a matching extension,
    /// where the library opens the camera or picker. Their options are ignored, so a rooted
    /// Directory is not refused here as VerifyOptions would refuse it. The capability flags are
    /// fixed at true rather than read from the device.
    /// </summary>
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    class MediaImplementation : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;
        public bool IsTakeVideoSupported => true;
        public bool IsPickVideoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Newest(Bravatec.Stubs.Device.PhotoExtensions);
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Newest(Bravatec.Stubs.Device.PhotoExtensions);
        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Newest(Bravatec.Stubs.Device.VideoExtensions);
        public Task<MediaFile> PickVideoAsync() => Newest(Bravatec.Stubs.Device.VideoExtensions);

        static Task<MediaFile> Newest(string[] extensions)
        {
            var path = Bravatec.Stubs.Device.NewestInGallery(extensions);
            return Task.FromResult(path == null ? null : new MediaFile(path, () => File.OpenRead(path), path));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        bool IsTakeVideoSupported { get; }
        bool IsPickVideoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
        Task<MediaFile> PickVideoAsync();
    }

    public enum CameraDevice { Rear, Front }
    public enum PhotoSize { Full, Medium, Large }
    public enum VideoQuality { High, Medium }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool? AllowCropping { get; set; }
        public int CompressionQuality { get; set; } = 100;
        public CameraDevice DefaultCamera { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        /// <summary>The directory must be relative (it is made under the app's pictures).</summary>
        public void VerifyOptions()
        {
            if (Directory != null && Path.IsPathRooted(Directory))
                throw new ArgumentException("options.Directory must be a relative path", nameof(Directory));
        }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public VideoQuality Quality { get; set; } = VideoQuality.High;
    }

    public class MediaFile : IDisposable
    {
        readonly Func<Stream> streamGetter;
        bool disposed;

        public MediaFile(string path, Func<Stream> streamGetter, string albumPath = null)
        {
            Path = path;
            AlbumPath = albumPath;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }
        public string AlbumPath { get; }

        public Stream GetStream()
        {
            if (disposed)
                throw new ObjectDisposedException(null);
            return streamGetter();
        }

        public void Dispose() => disposed = true;
    }
}
