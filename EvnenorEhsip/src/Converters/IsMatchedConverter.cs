/*
 * A one-way converter that yields true when the bound value's text equals the converter
 * parameter's text, ignoring case.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Evnenor.Ehsip.Converters
{
    /// <summary>
    /// True when the bound value, as text, matches the parameter.
    /// </summary>
    public class IsMatchedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Two nulls compare equal, so a null value with no parameter gives true. Likewise,
            // value "Open" and parameter "OPEN" match.
            return string.Equals(value?.ToString(), parameter?.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
