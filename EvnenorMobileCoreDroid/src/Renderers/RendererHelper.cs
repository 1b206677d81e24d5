/*
 * Shared helpers that the picker renderers use to style their native text views. One maps a Forms
 * horizontal alignment to Android gravity plus text alignment. The other loads a typeface from the
 * fonts asset folder, named by the element's FontFamily.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Evnenor.MobileCore.Droid.Renderers
{
    public static class RendererHelper
    {
        public static void SetHorizontalTextAlignment(TextView tv, Xamarin.Forms.TextAlignment alignment)
        {
            // Both the gravity and the view's TextAlignment are set. Start, and any value other
            // than Center or End, falls through to start alignment.
            switch (alignment)
            {
                case Xamarin.Forms.TextAlignment.Center:
                    tv.Gravity = GravityFlags.Center;
                    tv.TextAlignment = TextAlignment.Center;
                    break;
                case Xamarin.Forms.TextAlignment.End:
                    tv.Gravity = GravityFlags.End;
                    tv.TextAlignment = TextAlignment.TextEnd;
                    break;
                default:
                    tv.Gravity = GravityFlags.Start;
                    tv.TextAlignment = TextAlignment.TextStart;
                    break;
            }
        }

        public static Typeface GetFont(object element)
        {
            var typeface = Typeface.Default;
            // FontFamily is looked up by reflection, so any element type with that property works;
            // a missing property or a null value returns the default typeface.
            var fontProp = element.GetType().GetProperty("FontFamily");
            if (fontProp != null)
            {
                var val = fontProp.GetValue(element);
                if (val != null)
                {
                    var fileName = val.ToString();
                    // Adds .ttf unless the last dot sits four characters from the end: Roboto
                    // becomes Roboto.ttf and Roboto.otf stays as it is. A three-letter name with
                    // no dot also matches, because -1 equals 3 minus 4.
                    if (fileName.LastIndexOf(".", System.StringComparison.Ordinal) != fileName.Length - 4)
                        fileName = string.Format("{0}.ttf", fileName);
                    try
                    {
                        var path = string.Format("fonts/{0}", fileName);
                        typeface = Typeface.CreateFromAsset(CorePlatform.CurrentContext.Assets, path);
                    }
                    catch
                    {
                        // Any exception while loading, such as a missing asset, falls back to the
                        // default typeface.
                        typeface = Typeface.Default;
                    }
                }
            }
            return typeface;
        }
    }
}
