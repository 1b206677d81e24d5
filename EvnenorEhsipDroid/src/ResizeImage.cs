/*
 * Scales encoded image bytes to a given size and re-encodes them as JPEG at quality 100, for the
 * Xamarin.Forms IImageResizer dependency.
 */
using Android.Graphics;
using System.IO;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Evnenor.Ehsip.Droid.ResizeImage))]

namespace Evnenor.Ehsip.Droid
{
    public class ResizeImage : IImageResizer
    {
        public byte[] Resize(byte[] imageData, float width, float height)
        {
            // Width and height are truncated to whole pixels and the aspect ratio is not kept.
            // With filtering off, scaling uses nearest-neighbour sampling, and the output is JPEG
            // whatever the input format.
            using (var decodedImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length))
            using (var resizeImage = Bitmap.CreateScaledBitmap(decodedImage, (int)width, (int)height, false))
            using (MemoryStream ms = new MemoryStream())
            {
                resizeImage.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                return ms.ToArray();
            }
        }
    }
}
