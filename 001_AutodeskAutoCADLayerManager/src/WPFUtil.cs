/*
 * Converts a GDI+ image into a frozen WPF bitmap by writing it as PNG to memory and decoding it
 * back; a null image gives null.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Turns the WinForms images of the palette into WPF images for the ribbon.
    /// </summary>
    internal static class WPFUtil
    {
        public static ImageSource GetImageSource(System.Drawing.Image image)
        {
            if (image == null)
                return null;

            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Rewinds the stream so the decoder reads from its start.
                stream.Position = 0;

                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the bitmap stays usable after
                // the using block disposes the stream.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                // Freezing makes the bitmap read-only and usable from any thread.
                bitmap.Freeze();
                return bitmap;
            }
        }
    }
}
