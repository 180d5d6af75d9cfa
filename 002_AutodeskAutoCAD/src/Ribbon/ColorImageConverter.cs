using System;
using System.Windows.Data;
using Drawing = System.Drawing.Drawing2D;
using ACWin = Autodesk.AutoCAD.Windows;
using ACWin2 = Autodesk.AutoCAD.Windows.Data;
using ACColor = Autodesk.AutoCAD.Colors.Color;
using DrawColor = System.Drawing.Color;
using WinMed = System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Converter class to provide valid color image source for binding with image controls
    /// </summary>
    public class ColorImageConverter : IValueConverter
    {
        #region IValueConverter Members
        
        /// <summary>
        /// Converter method to return a color image for a color value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (null == value)
            {
                return null;
            }
            ACColor acadColor = value as ACColor;
            if (null == acadColor)
            {
                return null;
            }
            return DrawColorBox(acadColor);
        }

        /// <summary>
        /// helper function to draw color square for image
        /// </summary>
        /// <param name="color"> Autodesk.AutoCAD.Colors.Color type color used to draw image</param>
        /// <returns></returns>
        private RenderTargetBitmap DrawColorBox(ACColor color)
        {
            WinMed.DrawingVisual visual = new WinMed.DrawingVisual();
            WinMed.DrawingContext drawingContext = visual.RenderOpen();
            
            System.Windows.Rect rect = new System.Windows.Rect(0, 0, 16, 16);
            if (color.IsNone)
            {
                WinMed.SolidColorBrush NoneBrush = new System.Windows.Media.SolidColorBrush(WinMed.Colors.Black);
                WinMed.Pen NonePen = new WinMed.Pen(NoneBrush, 1);
                drawingContext.DrawLine(NonePen, rect.BottomLeft, rect.TopRight);
            }
            else
            {
                WinMed.SolidColorBrush brush = new WinMed.SolidColorBrush(ConvertColor(color));
                drawingContext.DrawRectangle(brush, null, rect);
            }
            drawingContext.Close();
            RenderTargetBitmap renderTargetBitmap =
                            new RenderTargetBitmap(16, 16, 96, 96, WinMed.PixelFormats.Pbgra32);
            renderTargetBitmap.Render(visual);
            return renderTargetBitmap;
        }

        #region helper routine that convert AutoCAD's Color class to Windows Media color
        internal static WinMed.Color ConvertColor(ACColor acadColor)
        {
            WinMed.Color mediaColor = WinMed.Colors.White;
            if (acadColor.IsByColor)
            {
                mediaColor = WinMed.Color.FromRgb(acadColor.Red, acadColor.Green, acadColor.Blue);
            }
            else if(acadColor.IsNone)
            {
                mediaColor = WinMed.Color.FromRgb(255, 255, 255);               
            }
            else if (acadColor.IsByBlock)
            {
                mediaColor = WinMed.Color.FromRgb(255, 255, 255);
            }
            else if (acadColor.IsByLayer)
            {
                mediaColor = WinMed.Color.FromRgb(255, 255, 255);
            }
            else if (acadColor.IsByAci)
            {
                DrawColor aciColor = acadColor.ColorValue;
                mediaColor = WinMed.Color.FromRgb(aciColor.R, aciColor.G, aciColor.B);
            }
            return mediaColor;
        }
        #endregion

        #region helper routine that convert WinMed.Color to AutoCAD's Color class
        internal static ACColor ConvertColor(WinMed.Color wpfColor)
        {
           return ACColor.FromRgb( wpfColor.R, wpfColor.G, wpfColor.B);
        }
        #endregion
        
        /// <summary>
        /// Convert back method to convert back given color image to a color value. This method is not used in the implementation.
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
