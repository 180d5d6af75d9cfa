/*
 * Converts an on/off value (a number that is 0 for off, as system variables hold it, or a bool) to
 * a bool and back to 1 or 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Windows.Framework.Converters
{
    public class OnOffConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
                return value;
            if (value == null)
                return false;
            return System.Convert.ToInt32(value, culture) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool && (bool)value) ? (short)1 : (short)0;
        }
    }
}
