using System;
using System.Globalization;
using Xamarin.Forms;

namespace Evnenor.Ehsip.Converters
{
    /// <summary>
    /// The bound number divided by the parameter, e.g. a layout's width by the tiles per row.
    /// </summary>
    public class DivideConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
