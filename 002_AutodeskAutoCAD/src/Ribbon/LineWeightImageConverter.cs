using System;
using System.Windows.Data;
using Drawing = System.Drawing;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// A Coverter class for providing valid bitmap image as source for Lineweight controls(like ComboBox, Gallery and StatusBar item)
    /// </summary>
    public class LineWeightImageConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Converter method to return the bitmap source for given value. This method is used to show lineweight image inside drop down of ComboBox and Gallery.
        /// </summary>
        /// <param name="value">Lineweight value to convert</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>An Image that can be used as source for image control</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int || value is LineWeight)
            {
                LineWeight lwvalue = (LineWeight)value;
                IntPtr hBmp = Autodesk.AutoCAD.Internal.Utils.DrawLineWeightSquare(lwvalue, 0, 0, 64, 16);
                if (IntPtr.Zero == hBmp)
                {
                    return null;
                }
                using (Drawing.Bitmap bmp = Drawing.Image.FromHbitmap(hBmp))
                {                    
                    if (bmp == null)
                    {
                        Win32.DeleteObject(hBmp);
                        return null;
                    }
                    bmp.MakeTransparent(bmp.GetPixel(0, 0));
                    System.Windows.Media.Imaging.BitmapSource source = RibbonUtil.CreateBitmapSourceFromBitmap(bmp);
                    Win32.DeleteObject(hBmp);
                    source.Freeze();
                    return source;
                }
            }
            return null;
        }

        /// <summary>
        /// Converter method to convert back a given image source back to Lineweight value. This method is not used. 
        /// </summary>
        /// <param name="value">Image to Convert</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>lineweight value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
