using System;
using System.Threading;
using System.Globalization;
using System.Resources;

using Java.Util;
using Evnenor.Ehsip.Localization;

[assembly: Xamarin.Forms.Dependency(typeof(Evnenor.Ehsip.Droid.Localize))]

namespace Evnenor.Ehsip.Droid
{
    public class Localize : ILocalize
    {
        /// <summary>
        /// Sets both formatting and resource lookup culture, and only for the calling thread.
        /// </summary>
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Tries the mapped full tag, then a language-only fallback, then English, so the result is
        /// never null.
        /// </summary>
        public System.Globalization.CultureInfo GetCurrentCultureInfo()
        {
            string netLanguage = "en";

            Java.Util.Locale androidLocale = Java.Util.Locale.Default;
            
            // Java locales use underscores and .NET expects hyphens, so "en_US" becomes "en-US"
            // before mapping.
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

            System.Globalization.CultureInfo ci = null;
            try
            {
                ci = new System.Globalization.CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException e1)
            {
                // Android locale not valid .NET culture (eg. "en-ES" : English in Spain)
                // fallback to first characters, in this case "en"
                try
                {
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    ci = new System.Globalization.CultureInfo(fallback);
                }
                catch (CultureNotFoundException e2)
                {
                    // Android language not valid .NET culture, falling back to English
                    ci = new System.Globalization.CultureInfo("en");
                }
            }

            return ci;
        }

        /// <summary>
        /// Rewrites Android tags that .NET rejects or names differently; any other tag is returned
        /// as is. Matching is exact and case-sensitive.
        /// </summary>
        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            //certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
                // All Traditional Chinese tags map to the older "zh-CHT" name.
                case "zh-TW":
                case "zh-HK":
                case "zh-Hant":
                    netLanguage = "zh-CHT";
                    break;
                case "zh-CN":
                    netLanguage = "zh-Hans";
                    break;
                case "es-US":
                    netLanguage = "es-MX";
                    break;
            }
            return netLanguage;
        }

        /// <summary>
        /// Called only after the full tag was rejected. Turns a listed language code into one
        /// chosen region-specific culture.
        /// </summary>
        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            switch (platCulture.LanguageCode)
            {
                case "ca":
                    netLanguage = "ca-ES";  // Catalan(Catalan) not supported .NET culture
                    break;
                case "de":
                    netLanguage = "de-DE";  // German(German) closest supported .NET culture
                    break;
                case "es":
                    netLanguage = "es-MX";  // Spanish(Spanish) closest supported .NET culture (es-ES not supported)
                    break;
                case "fr":
                    netLanguage = "fr-FR";  // French(French) closest supported .NET culture
                    break;
                case "hu":
                    netLanguage = "hu-HU";  // not supported .NET culture (hu-hu)
                    break;
                case "it":
                    netLanguage = "it-IT";  // Italian(Italian) not closest .NET culture (it-CH)
                    break;
                case "ja":
                    netLanguage = "ja-JP";  // Japanese(Japan) not closest .NET culture
                    break;
                case "pl":
                    netLanguage = "pl-PL";  // not supported .NET culture (pl-pl)
                    break;
                case "pt":
                    netLanguage = "pt-BR";  // Portuguese (Brazil) closest supported .NET culture
                    break;
                case "ru":
                    netLanguage = "ru-RU";  // Russian(Russian) not closest .NET culture
                    break;
                case "uk":
                    netLanguage = "uk-UA";  // not supported .NET culture
                    break;
                case "vi":
                    netLanguage = "vi-VN";  // not supported .NET culture
                    break;
                case "zh":
                    netLanguage = "zh-Hans";  // Chinese (zh-Hans) closest .NET culture (simplified Chinese)
                    break;
            }
            return netLanguage;
        }
    }
}
