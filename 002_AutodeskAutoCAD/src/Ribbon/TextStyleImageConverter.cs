using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows.Data;
using System.Drawing.Imaging;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Converts an <see cref="ObjectId"/> representing a TextStyle to a <see cref="BitmapSource"/> usable directly in WPF.
    /// </summary>
    public class TextStyleImageConverter : IValueConverter
    {
        /// <summary>
        /// Converts an <see cref="IDataItem"/> to a <see cref="BitmapSource"/> representing the style of an imaging device device context. 
        /// </summary>
        /// <param name="value">The <see cref="IDataItem"/> to convert. Must be a TextStyle item.</param>
        /// <param name="targetType">Not supported.</param>
        /// <param name="parameter">Not supported.</param>
        /// <param name="culture">Not supported.</param>
        /// <returns>A <see cref="BitmapSource"/>; or a <see langword="null"/> reference (<b>Nothing</b> in Visual Basic) if the id is <see cref="ObjectId.Null"/>. </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IDataItem id = value as IDataItem;
            if (id == null)
                return null;

            if (id.ObjectId == null || id.ObjectId.IsNull)
                return null;

            IntPtr hbitmap = Utils.GetFontImage(id.ObjectId);
            if (hbitmap == IntPtr.Zero)
                return null;

            BitmapSource bitmapSource = RibbonUtil.GetBitmapSourceFromHBitmap(hbitmap);
            Win32.DeleteObject(hbitmap);
            bitmapSource.Freeze();
            return bitmapSource;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">Not supported.</param>
        /// <param name="targetType">Not supported.</param>
        /// <param name="parameter">Not supported.</param>
        /// <param name="culture">Not supported.</param>
        /// <returns>Not supported; always thrown.</returns>
        /// <exception cref="NotSupportedException">Always thrown.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
