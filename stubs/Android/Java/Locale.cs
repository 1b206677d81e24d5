// Stand-in for java.util.Locale (Java.Util.Locale): Default follows the current .NET culture and prints in Java's
// form (en_US, zh_TW_#Hant, old codes in/iw/ji as Android keeps them); an invariant culture gives en_US.

using System;
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
            : this(language, country, string.Empty)
        {
        }

        private Locale(string language, string country, string script)
        {
            Language = language ?? string.Empty;
            Country = country ?? string.Empty;
            Script = script ?? string.Empty;
        }

        /// <summary>Read again on each call from CultureInfo.CurrentCulture (the calling thread's culture).</summary>
        public static Locale Default => FromCulture(CultureInfo.CurrentCulture);

        public string Language { get; }

        public string Country { get; }

        public string Script { get; }

        public override string ToString()
        {
            string text = Language;
            if (Country.Length > 0 || Script.Length > 0)
                text += "_" + Country;
            if (Script.Length > 0)
                text += "_#" + Script;
            return text;
        }

        private static Locale FromCulture(CultureInfo culture)
        {
            string name = culture?.Name;
            if (string.IsNullOrEmpty(name))
                return new Locale("en", "US");

            string[] parts = name.Split('-');
            string language = ToJavaLanguage(parts[0].ToLowerInvariant());
            string country = string.Empty;
            string script = string.Empty;
            for (int i = 1; i < parts.Length; i++)
            {
                string part = parts[i];
                if (part.Length == 4 && script.Length == 0 && country.Length == 0)
                    script = char.ToUpperInvariant(part[0]) + part.Substring(1).ToLowerInvariant();
                else if ((part.Length == 2 || (part.Length == 3 && char.IsDigit(part[0]))) && country.Length == 0)
                    country = part.ToUpperInvariant();
            }
            return new Locale(language, country, script);
        }

        // Android (like old Java) still reports the withdrawn ISO codes for these three languages.
        private static string ToJavaLanguage(string language)
        {
            switch (language)
            {
                case "id": return "in";
                case "he": return "iw";
                case "yi": return "ji";
                default: return language;
            }
        }
    }
}
