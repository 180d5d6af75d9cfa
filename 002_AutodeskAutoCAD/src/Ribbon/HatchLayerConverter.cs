/*
 * Converts between a hatch layer setting and the layer items shown in the ribbon. Convert takes
 * either an INamedValue or a plain string. It looks the name up case-insensitively in the UI layer
 * collection and, failing that, wraps it in a HatchLayerItem if the working database has the
 * layer; otherwise it falls back to a use-current item. ConvertBack reads HATCHCREATION. When that
 * is true it returns the layer name to the source. Otherwise it queues a -hatchedit command that
 * changes the layer and returns UnsetValue, so nothing is written back directly.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class HatchLayerConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Autodesk.AutoCAD.Windows.Data.INamedValue namedLayerValue = value as INamedValue;

            // A named item supplies its Name; otherwise the value is used only if it is already a
            // string.
            string layerName = null;
            if (namedLayerValue != null)
                layerName = namedLayerValue.Name;
            else
                layerName = value as string;

            // This is the current layer.
            if (string.IsNullOrEmpty(layerName))
                return null;

            // Check if layer name exists in collection.
            foreach (INamedValue layer in Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Layers)
            {
                // Compared case-insensitively, so "WALLS" matches a layer named "Walls". The
                // collection's own item is returned rather than a copy.
                if (string.Compare(layer.Name, layerName, true) == 0)
                    return layer;
            }

            // We do not have this layer in our collection. This shouldn't happen unless a "wrong" hatch or hatchedit was executed.
            // We need to create a fake layer item if we got an actual character from ourselves.
            HatchLayerItem ret  = new HatchLayerItem(layerName);
            // IsValid queries the working database, so a name that is not in the UI collection but
            // exists in the drawing still gets an item. Names found in neither give the
            // use-current item.
            if (ret.IsValid)
                return ret;

            // We will get here if we just got junk.  Just return Use Current Layer.
            return new HatchLayerUseCurrentItem();
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not named items leave the source unset.
            Autodesk.AutoCAD.Windows.Data.INamedValue namedLayerValue = value as Autodesk.AutoCAD.Windows.Data.INamedValue;
            
            if (namedLayerValue == null)
                return System.Windows.DependencyProperty.UnsetValue;

            // The system variable is converted to bool, so 0 gives false and any nonzero number
            // gives true.
            bool single = System.Convert.ToBoolean(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("HATCHCREATION"));

            if (single == true)
            {
                return namedLayerValue.Name;
            }
            else
            {
                //Hatch is already created, so change using hatchedit
                string command = string.Format("^R^C^C_-hatchedit\n_layer\n\"{0}\"\n", namedLayerValue.Name);

                // Set before the command string is queued.
                Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
                // The layer name is wrapped in double quotes in the command text, so a name
                // containing spaces reaches the command as one answer.
                RibbonUtil.SendStringToExecute(command, true, false, false, true, null);
                // The layer change happens through the queued command, so the binding source
                // itself is not written.
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Stands in for a layer that is missing from the UI collection. Each read of IsValid or
        /// Color opens a fresh read-only transaction on the working database, so results follow the
        /// drawing at the moment of the read.
        /// </summary>
        private class HatchLayerItem
        {
            private string mLayerName;
            public HatchLayerItem(string layerName)
            {
                mLayerName = layerName;
            }
            public string Name
            {
                get { return mLayerName; }
            }
            public bool IsValid
            {
                get
                {
                    // An empty name is invalid without touching the database, and a missing
                    // working database also gives false.
                    if (string.IsNullOrEmpty(mLayerName))
                        return false;
                    bool b = false;
                    Database dwg = HostApplicationServices.WorkingDatabase;
                    if (dwg == null)
                        return b;
                    // An open-close transaction opened only for reading; committing it changes
                    // nothing in the drawing.
                    using (Transaction trans = dwg.TransactionManager.StartOpenCloseTransaction())
                    {
                        using (LayerTable layers = (LayerTable)trans.GetObject(dwg.LayerTableId, OpenMode.ForRead))
                        {                            
                            if (layers.Has(mLayerName))
                                b = true;
                        }
                        trans.Commit();
                    }
                    return b;
                }
            }
            public Autodesk.AutoCAD.Colors.Color Color
            {
                get
                {
                    // Black is returned when there is no working database or the layer no longer
                    // exists.
                    Autodesk.AutoCAD.Colors.Color newColor =  Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
                    Database dwg = HostApplicationServices.WorkingDatabase;
                    if (dwg == null)
                        return newColor;
                    using (Transaction trans = dwg.TransactionManager.StartOpenCloseTransaction())
                    {
                        using (LayerTable layers = (LayerTable)trans.GetObject(dwg.LayerTableId, OpenMode.ForRead))
                        {
                            if (layers.Has(mLayerName))
                            {
                                using (LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(layers[mLayerName], OpenMode.ForRead))
                                {
                                    newColor = ltr.Color;
                                }
                            }
                            else
                                newColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
                        }
                        trans.Commit();
                    }
                    return newColor;
                }
                
            }
        }

        /// <summary>
        /// The "use current layer" entry: the current layer (CLAYER) as a layer item.
        /// </summary>
        private class HatchLayerUseCurrentItem : HatchLayerItem
        {
            public HatchLayerUseCurrentItem()
                : base(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CLAYER") as string)
            {
            }
        }
    }
}
