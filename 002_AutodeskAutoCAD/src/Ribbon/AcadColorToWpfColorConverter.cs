using System;
using System.Windows.Media;
using System.Windows.Data;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Converts an <see cref="Autodesk.AutoCAD.Colors.Color"/> to a <see cref="System.Windows.Media.Color"/> to enable binding 
    /// to native AutoCAD APIs.
    /// </summary>
    public class AcadColorToWpfColorConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a <see cref="Autodesk.AutoCAD.Colors.Color"/> to a <see cref="System.Windows.Media.Color"/>.
        /// </summary>
        /// <param name="value">The <see cref="Autodesk.AutoCAD.Colors.Color"/> to convert.</param>
        /// <param name="targetType"><see cref="System.Windows.Media.Color"/>. Not supported will be ignored.</param>
        /// <param name="parameter">Not supported.</param>
        /// <param name="culture">Not supported.</param>
        /// <returns>A <see cref="System.Windows.Media.Color"/>.</returns>
        /// <exception cref="NotSupportedException">Thrown when the converter was unable to convert the supplied value to the required type.</exception>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value is System.Windows.Media.Color)
                return value;

            if (value is Autodesk.AutoCAD.Colors.Color)
                return ColorImageConverter.ConvertColor((Autodesk.AutoCAD.Colors.Color)value);

            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts a to a <see cref="System.Windows.Media.Color"/> to a <see cref="Autodesk.AutoCAD.Colors.Color"/>.
        /// </summary>
        /// <param name="value">The <see cref="System.Windows.Media.Color"/> or <see cref="String"/> to convert.</param>
        /// <param name="targetType">Not supported. Will be ignored</param>
        /// <param name="parameter">Not supported.</param>
        /// <param name="culture">Not supported.</param>
        /// <returns>A <see cref="Autodesk.AutoCAD.Colors.Color"/>. When <paramref name="value"/> is <see langword="null"/>, <see cref="Binding.DoNothing"/> is returned.</returns>
        /// <exception cref="NotSupportedException">Thrown when the converter was unable to convert the supplied value to the required type.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Binding.DoNothing;

            if (value is System.Windows.Media.Color)
                return ColorImageConverter.ConvertColor((System.Windows.Media.Color)value);

            if (value is string)
            {
                object c = System.Windows.Media.ColorConverter.ConvertFromString((string)value);
                if (c != null)
                    return ColorImageConverter.ConvertColor((System.Windows.Media.Color)c);
            }

            throw new NotSupportedException();
        }

        #endregion
    }
}
