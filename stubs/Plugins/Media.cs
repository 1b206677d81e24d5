// Stand-in for Xam.Plugin.Media (Plugin.Media, Plugin.Media.Abstractions): CrossMedia.Current "takes" or "picks"
// the image file named by the environment variable EHSIP_PHOTO; when it is not set, the user backed out (null).
// With PhotoSize.MaxWidthHeight, a picture whose longer side is past MaxWidthHeight is given as a JPEG copy of
// its own scaled to fit, keeping its aspect, through SkiaSharp; the chosen file is not changed.

using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// Only MaxWidthHeight is defined here, while the plugin's PhotoSize also offers Small, Medium,
    /// Large, Full and Custom.
    /// </summary>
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

            /// <summary>
            /// SaveToAlbum, Directory and SaveMetaData are ignored here, where the plugin uses them
            /// to store the shot. No camera or gallery screen opens, and the task is already
            /// complete when it is returned.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) =>
                Task.FromResult(ChosenPhoto(options?.PhotoSize == PhotoSize.MaxWidthHeight ? options.MaxWidthHeight : null));

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) =>
                Task.FromResult(ChosenPhoto(options?.PhotoSize == PhotoSize.MaxWidthHeight ? options.MaxWidthHeight : null));

            private static MediaFile ChosenPhoto(int? maxWidthHeight)
            {
                string path = Environment.GetEnvironmentVariable(PhotoVariable);
                if (string.IsNullOrWhiteSpace(path))
                    return null;
                path = System.IO.Path.GetFullPath(path.Trim());
                if (!File.Exists(path))
                    throw new FileNotFoundException($"{PhotoVariable} names a file that does not exist.", path);
                return new MediaFile(maxWidthHeight is int max ? Resized(path, max) : path);
            }

            private static string Resized(string path, int maxWidthHeight)
            {
                using (var bitmap = SKBitmap.Decode(path) ?? throw new InvalidDataException($"{PhotoVariable} names a file that is not an image."))
                {
                    double percent = (double)maxWidthHeight / Math.Max(bitmap.Width, bitmap.Height);
                    if (percent >= 1)
                        return path;
                    var info = new SKImageInfo(Math.Max(1, (int)Math.Round(bitmap.Width * percent)), Math.Max(1, (int)Math.Round(bitmap.Height * percent)));
                    string copy = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
                    using (var scaled = bitmap.Resize(info, SKFilterQuality.High))
                    using (var data = scaled.Encode(SKEncodedImageFormat.Jpeg, 100))
                    using (var file = File.Create(copy))
                        data.SaveTo(file);
                    return copy;
                }
            }
        }
    }
}
