// Stand-in for android.graphics.Bitmap and BitmapFactory (Android.Graphics): decoding, scaling and JPEG/PNG/WebP
// encoding really done by SkiaSharp.

using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed partial class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap native)
        {
            Native = native;
        }

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1,
            Webp = 2
        }

        /// <summary>The SkiaSharp bitmap holding the pixels.</summary>
        public SKBitmap Native { get; private set; }

        public int Width => Native.Width;

        public int Height => Native.Height;

        /// <summary>Scales to exactly dstWidth x dstHeight; filter = false samples the nearest pixel.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (src == null)
                throw new ArgumentNullException(nameof(src));
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new ArgumentException("width and height must be > 0");
            var info = new SKImageInfo(dstWidth, dstHeight, src.Native.ColorType, src.Native.AlphaType);
            var scaled = src.Native.Resize(info, filter ? SKFilterQuality.Medium : SKFilterQuality.None);
            if (scaled == null)
                throw new InvalidOperationException("The bitmap could not be scaled.");
            return new Bitmap(scaled);
        }

        /// <summary>Writes the bitmap to the stream in the format at the quality (0-100) given.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var skFormat = format == CompressFormat.Png ? SKEncodedImageFormat.Png
                : format == CompressFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Jpeg;
            // Here a quality outside 0-100 is clamped, so 150 encodes as 100 and -5 as 0.
            // Android's Bitmap.compress throws IllegalArgumentException for such a value.
            using (var image = SKImage.FromBitmap(Native))
            using (var data = image.Encode(skFormat, Math.Max(0, Math.Min(100, quality))))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Native?.Dispose();
                Native = null;
            }
            base.Dispose(disposing);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes an image (JPEG, PNG, WebP, GIF, BMP…); null when the bytes are not an image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            // A range outside the array throws ArgumentOutOfRangeException here. Android's
            // decodeByteArray throws ArrayIndexOutOfBoundsException for the same input.
            if (offset < 0 || length < 0 || offset + length > data.Length)
                throw new ArgumentOutOfRangeException(nameof(length));
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            SKBitmap native;
            try
            {
                native = SKBitmap.Decode(bytes);
            }
            catch (Exception)
            {
                native = null;
            }
            return native == null ? null : new Bitmap(native);
        }
    }
}
