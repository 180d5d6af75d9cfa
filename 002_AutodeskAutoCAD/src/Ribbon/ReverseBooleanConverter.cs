using System;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Converts a boolean to its opposite, in both directions; other values pass unchanged.
    /// </summary>
    public class ReverseBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
