/*
 * Static helpers shared by the Android renderers: one maps a Xamarin.Forms text alignment onto a
 * TextView's gravity and text alignment, the other reads a FontFamily property by reflection and
 * loads that font from the app's fonts assets, falling back to the default typeface.
 */
using System;
using System.Diagnostics.Contracts;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using AppApplication = Android.App.Application;

namespace Evnenor.Ehsip.Droid.Renderers
{
    public static class RendererHelper
    {
        public static void SetHorizontalTextAlignment(TextView tv, Xamarin.Forms.TextAlignment alignment)
        {
            switch (alignment)
            {
                case Xamarin.Forms.TextAlignment.Center:
                    tv.Gravity = Android.Views.GravityFlags.Center;
                    tv.TextAlignment = Android.Views.TextAlignment.Center;
                    break;

                case Xamarin.Forms.TextAlignment.End:
                    tv.Gravity = Android.Views.GravityFlags.End;
                    tv.TextAlignment = Android.Views.TextAlignment.ViewEnd;
                    break;

                // Start and any other value land here, so the view always gets a defined
                // alignment.
                default:
                    tv.Gravity = Android.Views.GravityFlags.Start;
                    tv.TextAlignment = Android.Views.TextAlignment.ViewStart;
                    break;
            }
        }

        public static Typeface GetFont(object element)
        {
            var typeFace = Typeface.Default;

            var type = element.GetType();
            // Reflection lets any element type be passed; types without a FontFamily property
            // simply get Typeface.Default.
            var fontFamily = type.GetProperty("FontFamily");

            if (fontFamily != null)
            {
                var fontFamilyName = fontFamily.GetValue(element);

                if (fontFamilyName != null)
                {
                    var ttfFontName = fontFamilyName.ToString();
                    // A dot four characters from the end counts as an existing extension:
                    // "Roboto.otf" is kept, while "Roboto" has no dot (-1 versus 2) and becomes
                    // "Roboto.ttf".
                    if (ttfFontName.LastIndexOf(".", StringComparison.Ordinal) != ttfFontName.Length - 4)
                    {
                        ttfFontName = $"{ttfFontName}.ttf";
                    }

                    try
                    {
                        var pathToAssets = $"fonts/{ttfFontName}";
                        typeFace = Typeface.CreateFromAsset(AppApplication.Context.Assets, pathToAssets);
                    }
                    catch
                    {
                        typeFace = Typeface.Default;
                    }
                }
            }

            return typeFace;
        }
    }//end of RendererHelper
}//end of namespace
