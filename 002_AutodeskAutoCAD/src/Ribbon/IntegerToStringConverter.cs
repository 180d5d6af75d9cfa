using System;
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Internal.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Converts a int to a string value.
    /// </summary>
    public class IntegerToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Gets or sets the format used to convert the value.
        /// </summary>
        /// <value>The format.</value>
        public string Format { get; set; }

        /// <summary>
        /// Converts an int value to a string using the specified format.
        /// </summary>
        /// <param name="value">The <see cref="T:System.Int32"/> to convert.</param>
        /// <param name="targetType">Not supported.</param>
        /// <param name="parameter">Not supported.</param>
        /// <param name="culture">Not supported.</param>
        /// <returns>A <see cref="T:System.String"/> that represents the specified value using the <see cref="Format"/> string, or the original value when it is not an int.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            if (!(value is int))
                return value;

            int d = (int)value;

            if (string.IsNullOrEmpty(Format))
                return d.ToString();

            return d.ToString(Format);
        }

        /// <summary>
        /// Converts a string value to an int.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="targetType">Not supported.</param>
        /// <param name="parameter">Not supported.</param>
        /// <param name="culture">Not supported.</param>
        /// <returns>A <see cref="T:System.Int32"/> when the string can be parsed, or the original value otherwise.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int d;
            if (int.TryParse(value as string, out d))
                return d;

            return value;
        }

        #endregion
    }
}
