// Stand-in for Android.Graphics.Color (Mono.Android's ARGB colour struct): components, ToArgb and the implicit
// conversion to int that Android APIs taking colours accept.

namespace Android.Graphics
{
    public readonly partial struct Color : System.IEquatable<Color>
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public Color(int r, int g, int b, int a)
            : this((byte)r, (byte)g, (byte)b, (byte)a)
        {
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Transparent => new Color(0);

        public byte A => (byte)((argb >> 24) & 0xFF);

        public byte R => (byte)((argb >> 16) & 0xFF);

        public byte G => (byte)((argb >> 8) & 0xFF);

        public byte B => (byte)(argb & 0xFF);

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;

        public static bool operator ==(Color left, Color right) => left.argb == right.argb;

        public static bool operator !=(Color left, Color right) => left.argb != right.argb;

        public bool Equals(Color other) => argb == other.argb;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => argb;

        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }
}
