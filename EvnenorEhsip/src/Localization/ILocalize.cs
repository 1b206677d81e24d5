using System.Globalization;

namespace Evnenor.Ehsip.Localization
{
    /// <summary>
    /// Reads and sets the device's culture.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }

    /// <summary>
    /// A platform culture name, e.g. "pt-BR"; LanguageCode is its part before the dash.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
        }

        public string LanguageCode { get; }
    }
}
