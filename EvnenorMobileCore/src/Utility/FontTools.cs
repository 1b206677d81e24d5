namespace Evnenor.MobileCore.Utility
{
    /// <summary>
    /// The app's font sizes, smallest to largest.
    /// </summary>
    public static class FontTools
    {
        public const double FontSizeNano = 8;
        public const double FontSizeMicro = 10;
        public const double FontSizeSmall = 14;
        public const double FontSizeMedium = 17;
        public const double FontSizeLarge = 22;
        public const double FontSizeKilo = 30;
    }
}
