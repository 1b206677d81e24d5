// Stand-in for Xam.Plugin.Media (Plugin.Media, Plugin.Media.Abstractions): CrossMedia.Current "takes" or "picks"
// the image file named by the environment variable EHSIP_PHOTO; when it is not set, the user backed out (null).

using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        MaxWidthHeight
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int? MaxWidthHeight { get; set; }

        public bool SaveMetaData { get; set; }

        public bool SaveToAlbum { get; set; }

        public string Directory { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int? MaxWidthHeight { get; set; }

        public bool SaveMetaData { get; set; }
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options);
    }

    public sealed class MediaFile : IDisposable
    {
        private bool disposed;

        public MediaFile(string path)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public string Path { get; }

        public Stream GetStream()
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(MediaFile));
            return new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        // The file is used as it is: no EXIF rotation is applied here.
        public Stream GetStreamWithImageRotatedForExternalStorage() => GetStream();

        public void Dispose() => disposed = true;
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FileMedia();

        private sealed class FileMedia : IMedia
        {
            private const string PhotoVariable = "EHSIP_PHOTO";

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(ChosenPhoto());

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => Task.FromResult(ChosenPhoto());

            private static MediaFile ChosenPhoto()
            {
                string path = Environment.GetEnvironmentVariable(PhotoVariable);
                if (string.IsNullOrWhiteSpace(path))
                    return null;
                path = System.IO.Path.GetFullPath(path.Trim());
                if (!File.Exists(path))
                    throw new FileNotFoundException($"{PhotoVariable} names a file that does not exist.", path);
                return new MediaFile(path);
            }
        }
    }
}
