/*
 * Turns a bool binding value into a tab highlight color: the fixed hex color for true and
 * transparent for false, swapped when the parameter asks for inverse.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    public class BoolToProjectTabHighlightColorConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = Color.FromHex("#337AB7");
            if (!(value is bool))
                throw new NotSupportedException();

            // The parameter check trims and lowercases first, so " Inverse " also flips the
            // result.
            if (parameter is string && ((string)parameter).Trim().ToLower() == "inverse")
                return (bool)value ? Color.Transparent : color;

            return (bool)value ? color : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
