/*
 * Draws a square preview image for a hatch pattern or gradient from six bound values. These are:
 * [0] pattern name, [1] double flag for user-defined patterns, [2] gradient angle in degrees, [3]
 * centered flag, and [4] and [5] the two gradient colors. Convert sends names listed in
 * GradientPatterns to the gradient drawer and all other names to the pattern drawer. Each drawer
 * gets a GDI bitmap handle from AutoCAD's swatch utilities, copies it into a BitmapSource, deletes
 * the handle and freezes the image. The image is null whenever no handle is produced.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows;

#pragma warning disable 1591

namespace Autodesk.AutoCAD.Ribbon
{
    public class HatchAllPatternImageConverter : System.Windows.Data.IMultiValueConverter 
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Default edge length in pixels. Only a boxed int parameter overrides it, so a string
            // parameter such as "48" from XAML is ignored and 32 is used.
            int swatchSize = 32;
            
            if (values == null || values.Length != 6)
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            if (parameter is int)
            {               
                swatchSize = (int)parameter;
            }

            string patternName = values[0] as string;
            if (patternName == null)
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            // Gradient membership is tested first, so a name listed both as a gradient and as a
            // pattern is drawn as a gradient.
            if (HatchPatterns.Instance.GradientPatterns.Contains(patternName))
            {
                return DrawGradientImage(values, swatchSize);
            }
            else
            {
                return DrawPatternImage(values, swatchSize);
            }
        }

        private System.Windows.Media.Imaging.BitmapSource DrawPatternImage(object[] values, int size)
        {
            if (values == null || values.Length != 6)
            {
                return null;
            }

            string patternName = values[0] as string;
            if (patternName == null)
            {
                return null;
            }

            // Only used for the literal "USER" pattern. A value that is not a bool, including
            // null, leaves it false.
            bool isDouble = false;
            if (values[1] is bool)
            {
                isDouble = System.Convert.ToBoolean(values[1]);
            }

            // Pattern swatches are always black on white; the bound colors in values[4] and
            // values[5] are used only for gradients.
            Autodesk.AutoCAD.Colors.Color foreColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
            Autodesk.AutoCAD.Colors.Color bkgdColor = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 255);

            IntPtr hBitmap = System.IntPtr.Zero;

            System.Windows.Media.Imaging.BitmapSource bitmapSource = null;

            // Lookup order is predefined, then custom, then an exact match on "USER". Any other
            // name gets the unknown-pattern image rather than null.
            if (HatchPatterns.Instance.PredefinedPatterns.Contains(patternName))
            {
                hBitmap = Autodesk.AutoCAD.Internal.Utils.GetPatSwatchImage(patternName, foreColor, bkgdColor, size, size);
            }
            else if (HatchPatterns.Instance.CustomPatterns.Contains(patternName))
            {
                hBitmap = Autodesk.AutoCAD.Internal.Utils.GetCustomSwatchImage(patternName, size, size);
            }
            else if (patternName == "USER")
            {
                hBitmap = Autodesk.AutoCAD.Internal.Utils.GetUserDefinedSwatchImage(isDouble, foreColor, bkgdColor, size, size);
            }
            else
            {
                hBitmap = Autodesk.AutoCAD.Internal.Utils.GetUnknownPatternSwatchImage(size, size);
            }

            if (hBitmap == System.IntPtr.Zero)
            {
                return null;
            }

            // The BitmapSource must be created before DeleteObject frees the GDI handle. Skipping
            // the delete would leave one GDI object behind for every preview drawn.
            bitmapSource = RibbonUtil.GetBitmapSourceFromHBitmap(hBitmap);
            Win32.DeleteObject(hBitmap);

            // Freezing makes the image immutable, so it can be shared and used from threads other
            // than the one that created it.
            bitmapSource.Freeze();
            return bitmapSource;
        }

        private System.Windows.Media.Imaging.BitmapSource DrawGradientImage(object[] values, int size)
        {
            if (values == null || values.Length != 6)
            {
                return null;
            }

            string patternName = values[0] as string;
            // Unlike the pattern path, an empty name is also rejected here.
            if (string.IsNullOrEmpty(patternName))
            {
                return null;
            }

            double angle = System.Convert.ToDouble(values[2]) * Math.PI / 180;

            bool isCentered = System.Convert.ToBoolean(values[3]);

            Autodesk.AutoCAD.Colors.Color foreColor = values[4] as Autodesk.AutoCAD.Colors.Color;
            Autodesk.AutoCAD.Colors.Color bkgdColor = values[5] as Autodesk.AutoCAD.Colors.Color;

            // If either color is missing, both fall back to black and white, so a single bound
            // color is discarded.
            if (foreColor == null || bkgdColor == null)
            {
                foreColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0,0,0);
                bkgdColor = Autodesk.AutoCAD.Colors.Color.FromRgb(255,255,255);
            }
            else
            {
                // Index (ACI) colors are rebuilt as true colors from their RGB ColorValue before
                // they are passed to the swatch utility.
                if (foreColor.IsByAci)
                {
                    foreColor = Autodesk.AutoCAD.Colors.Color.FromColor(foreColor.ColorValue);
                }

                if (bkgdColor.IsByAci)
                {
                    bkgdColor = Autodesk.AutoCAD.Colors.Color.FromColor(bkgdColor.ColorValue);
                }
            }

            IntPtr hBitmap = AutoCAD.Internal.Utils.GetGradientSwatchImage(patternName, angle, isCentered, foreColor, bkgdColor, size, size);

            if (hBitmap == System.IntPtr.Zero)
            {
                return null;
            }

            System.Windows.Media.Imaging.BitmapSource bitmapSource;
            bitmapSource = RibbonUtil.GetBitmapSourceFromHBitmap(hBitmap);
            Win32.DeleteObject(hBitmap);

            bitmapSource.Freeze();
            return bitmapSource;
        }
        
        /// <summary>
        /// One-way only; the images are never converted back.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
