/*
 * Passes layer values through to the UI unchanged, and stops a frozen, erased or dependent layer
 * from being made current on the way back. ConvertBack opens the bound data item for reading and
 * inspects its LayerTableRecord. For a blocked layer it throws while a live preview is recording,
 * or otherwise shows a task dialog over the main window. It then returns DataBindings.DoNothing,
 * so the source keeps its previous layer.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal.PropertyInspector;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class LayerValidator : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Do Nothing
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Ensure a frozen layer is not made the current layer
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The value must implement IDataItem, because the cast throws for anything else.
                // The using block ends the transaction on every return path, including the
                // DoNothing return and the thrown exception.
                using (IDataItemTransaction transaction = ((IDataItem)value).StartTransaction(OpenMode.ForRead))
                {
                    // Items that are not layer records fall through and are returned unchanged.
                    LayerTableRecord layer = transaction.Item as LayerTableRecord;
                    if (layer != null)
                    {
                        // Any one of the three states is enough to block the layer. During preview
                        // recording the NotSupportedException is thrown in place of showing the
                        // dialog.
                        if (layer.IsFrozen || layer.IsErased || layer.IsDependent)
                        {
                            //Report error and do nothing
                            if (Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording())
                                throw new NotSupportedException();  // Hook into LP exception handler
                            else
                            {
                                // Substitution values handed to the dialog definition loaded from
                                // file; the single key is given an empty value.
                                Dictionary<string, string> subDict = new Dictionary<string, string>();
                                subDict.Add("bModal", "");

                                TaskDialog td = TaskDialog.CreateFromFile(
                                    AcadTaskDialogs.Source(),
                                    AcadTaskDialogs.LayerManagerCannotMakeCurrent,
                                    subDict);

                                // The dialog is parented to the application's main window handle.
                                td.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                            }

                            return DataBindings.DoNothing;
                        }
                    }
                }
            }

            // Null values and layers that pass the check go back to the source as they are.
            return value;
        }
    }
}
