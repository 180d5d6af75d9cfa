/*
 * Converts between AutoCAD colors and WPF media colors for data binding. Convert resolves the
 * AutoCAD color to a concrete RGB value through GetWPFColorFromAcadColor. For a by-layer color,
 * that method reads the current layer of the working database and converts the layer's color in
 * turn. ConvertBack always builds a true RGB AutoCAD color, so a by-layer, by-block or index-based
 * original does not survive a round trip.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using Autodesk.AutoCAD.Colors;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Windows
{
    [ValueConversion(typeof(Autodesk.AutoCAD.Colors.Color), 
                     typeof(System.Windows.Media.Color))]
    internal class AcadColorConverter : IValueConverter
    {
        public object Convert(object value, Type typeTarget, object param,
                              CultureInfo culture)
        {
            // The cast expects an AutoCAD color; a bound value of any other type throws
            // InvalidCastException.
            Autodesk.AutoCAD.Colors.Color acadColor = (Autodesk.AutoCAD.Colors.Color)value;
            System.Windows.Media.Color wpfColor = GetWPFColorFromAcadColor(acadColor);            
            return wpfColor;
        }

        public object ConvertBack(object value, Type typeTarget, object param,
                                  CultureInfo culture)
        {
            System.Windows.Media.Color wfpColor = (System.Windows.Media.Color)value;
            // Only R, G and B are copied, so the WPF alpha channel is dropped. A WPF color of
            // (255, 0, 0) comes back as a true-color red rather than as an index color.
            Autodesk.AutoCAD.Colors.Color acadColor = Autodesk.AutoCAD.Colors.Color.FromRgb(wfpColor.R, 
                                                                                            wfpColor.G, 
                                                                                            wfpColor.B);
            return acadColor;
        }

        private System.Windows.Media.Color GetWPFColorFromAcadColor(Autodesk.AutoCAD.Colors.Color acadColor)
        {
            // White is returned for None, for ByBlock, for a missing working database and for any
            // color method not matched below.
            System.Windows.Media.Color  wpfColor = System.Windows.Media.Colors.White;
            if (acadColor.IsByColor)
            {
                wpfColor = System.Windows.Media.Color.FromRgb(acadColor.Red, 
                                                              acadColor.Green, 
                                                              acadColor.Blue);
            }
            else if (acadColor.IsNone)
            {
                wpfColor = System.Windows.Media.Color.FromRgb(255, 255, 255);
            }
            else if (acadColor.IsByBlock)
            {
                wpfColor = System.Windows.Media.Color.FromRgb(255, 255, 255);
            }
            else if (acadColor.IsByLayer)
            {                    
                // By-layer is resolved against the layer that is current in the working database
                // (Clayer), not against the layer of any particular entity.
                Database pCurDatabase = HostApplicationServices.WorkingDatabase;
                if (pCurDatabase != null)
                {
                    Autodesk.AutoCAD.Colors.Color xAcadColor = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 255);
                        // A short read-only transaction opens the layer record; committing it ends
                        // the transaction without making changes.
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction crTransaction = pCurDatabase.TransactionManager.StartTransaction())
                        {                        
                            using (Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layerRecord = crTransaction.GetObject(pCurDatabase.Clayer, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord)
                            {
                                xAcadColor = layerRecord.Color;
                            }                            
                            crTransaction.Commit();
                        } 
                        // The layer's own color goes through this method again, so an index-based
                        // layer color is resolved by the ByAci branch below.
                        wpfColor = GetWPFColorFromAcadColor(xAcadColor);
                    }
                else
                {
                    wpfColor = System.Windows.Media.Color.FromRgb(255, 255, 255);
                }
            }
            else if (acadColor.IsByAci)
            {
                // ColorValue gives the RGB that the color index maps to, which is then copied
                // channel by channel.
                System.Drawing.Color sysColor = acadColor.ColorValue;                
                wpfColor = System.Windows.Media.Color.FromRgb(sysColor.R, sysColor.G, 
                                                              sysColor.B);
            }

            return wpfColor;
        }   
    }
}
