// Stand-in for the phone's display of images that come from a stream (e.g. a captcha): the image is written to a PNG
// file under the temp directory (one file per distinct image), whose path the screen prints.

using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace AndroidHost
{
    internal sealed class ImageFiles
    {
        private readonly ConditionalWeakTable<ImageSource, string> written = new ConditionalWeakTable<ImageSource, string>();

        public ImageFiles(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }

        /// <summary>The image's PNG file, written the first time; an error text in parentheses when it cannot be read.</summary>
        public string PathFor(StreamImageSource source)
        {
            if (written.TryGetValue(source, out string path))
                return path;
            try
            {
                if (source.Stream == null)
                    return "(no stream)";
                Task<Stream> task = source.Stream(CancellationToken.None);
                if (task == null || !task.Wait(TimeSpan.FromSeconds(2)))
                    return "(stream not ready)";
                byte[] bytes;
                using (var stream = task.Result)
                {
                    if (stream == null)
                        return "(no stream)";
                    using (var memory = new MemoryStream())
                    {
                        stream.CopyTo(memory);
                        bytes = memory.ToArray();
                    }
                }
                bytes = AsPng(bytes);
                if (bytes == null)
                    return "(not an image)";
                string name;
                using (var sha = SHA1.Create())
                    name = "image-" + BitConverter.ToString(sha.ComputeHash(bytes), 0, 6).Replace("-", string.Empty).ToLowerInvariant() + ".png";
                System.IO.Directory.CreateDirectory(Directory);
                path = Path.Combine(Directory, name);
                File.WriteAllBytes(path, bytes);
                written.AddOrUpdate(source, path);
                return path;
            }
            catch (Exception ex)
            {
                return "(unreadable: " + (ex.InnerException ?? ex).Message + ")";
            }
        }

        private static byte[] AsPng(byte[] bytes)
        {
            if (bytes.Length >= 8 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
                return bytes;
            using (var bitmap = SKBitmap.Decode(bytes))
            {
                if (bitmap == null)
                    return null;
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    return data.ToArray();
            }
        }
    }
}
