using System;
using System.Windows.Data;
using Drawing = System.Drawing;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.LayerManager;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Conversion class used to convert underlying bit value in linetype to its corresponding linetype image pattern
    /// </summary>
    public class LineTypeImageConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Method to convert a bitvalue to linetype image pattern to display on forms and ribbon galleries
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>Bitmap image as source for linetype to display</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IDataItem dataItem = value as IDataItem;
            if (null == dataItem)
            {
                return null;
            }
            ObjectId id = dataItem.ObjectId;
            if (dataItem.ObjectId.IsNull)
            {
                return null;
            }
            IntPtr hBmp = Autodesk.AutoCAD.Internal.Utils.DrawLineTypePattern(dataItem.ObjectId, 0, 0, 64, 16);
            if (IntPtr.Zero != hBmp)
            {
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
        /// Method to convert back a bitmap source to underlying bit value. This method is not used.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
