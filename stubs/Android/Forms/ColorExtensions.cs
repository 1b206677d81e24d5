// Stand-in for Xamarin.Forms.Platform.Android.ColorExtensions: a Forms colour as an Android ARGB colour
// (Color.Default, which has no value, as Android's default text colour, opaque black).

using System;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            if (self.IsDefault)
                return global::Android.Graphics.Color.Black;
            return new global::Android.Graphics.Color(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));
        }

        private static byte Channel(double value) => (byte)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
    }
}
