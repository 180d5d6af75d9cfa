/*
 * Builds the content-search hint for one layer record. The icon is a color swatch made from the
 * layer's color, or from the current viewport's override color when a layout is active. There is
 * no thumbnail, and the tooltip title is the name. Running the item yields a command string that
 * makes the layer current, with a task dialog first when the layer is frozen or off.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Class representing a single layer record hint item shown in the
    /// command prompt hints dropdown when the user is in content search mode
    /// for layers.
    /// </summary>
    internal class LayerContentHintItem : BOLHintItem
    {
        #region Constructor
        /// <summary>
        /// Creates a new hint item object for a layer entry.
        /// </summary>
        /// <param name="contentData">
        /// The data associated with the hint item.
        /// </param>
        public LayerContentHintItem(INamedValue contentData)
            : base(contentData) { }

        #endregion


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.CreateItemIcon"/>
        override protected ImageSource CreateItemIcon()
        {
            // Declared outside the try block so the swatch survives to the return after the
            // finally block has closed the transaction.
            System.Windows.Media.ImageSource imgSource = null;

            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return null;
            }

            Database db = doc.Database;
            if (db == null)
            {
                return null;
            }

            TransactionManager tm = db.TransactionManager;
            // The transaction is used only to read; the finally block aborts and disposes it, so
            // nothing is committed even if reading or converting throws.
            Autodesk.AutoCAD.DatabaseServices.Transaction tr = tm.StartTransaction();
            try
            {
            ObjectId vpId = ObjectId.Null;

            // A TileMode of false means a paper space layout is active. Only then is the current
            // viewport id fetched; otherwise vpId stays Null and the override lookup is skipped.
            if (db.TileMode == false)
            {
                vpId = Application.DocumentManager.MdiActiveDocument.Editor.CurrentViewportObjectId;
            }

            IDataItem pData = this.ContentData.Value as IDataItem;
            ObjectId id = pData.ObjectId;

            if (tr != null)
            {
                using (LayerTableRecord ltr = tm.GetObject(id, OpenMode.ForRead, false) as LayerTableRecord)
                {
                    Autodesk.AutoCAD.Colors.Color color = ltr.Color;
                    LayerViewportProperties lvp;

                    // Short-circuit evaluation means HasViewportOverrides is only called with a
                    // real viewport id.
                    if (vpId != ObjectId.Null && ltr.HasViewportOverrides(vpId))
                    {
                        lvp = ltr.GetViewportOverrides(vpId);
                        // The color stays the layer's own unless an override exists and it
                        // actually overrides color; other overridden properties leave it
                        // unchanged.
                        if (lvp != null && lvp.IsColorOverridden)
                        {
                            color = lvp.Color;
                        }
                    }

                    // The converter is called directly with no target type, parameter or culture,
                    // and its result is cast to an ImageSource.
                    ColorImageConverter colorToImgConverter = new ColorImageConverter();
                    imgSource = colorToImgConverter.Convert(color, null, null, null) as ImageSource;
                }
            }

            }
            finally
            {
                tr.Abort();
                tr.Dispose();
            }

            return imgSource;
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.GetObjectThumbnail"/>
        override protected ImageSource GetObjectThumbnail()
        {
            //Image not available
            return null;
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.ToolTipTitle"/>
        override protected string ToolTipTitle
        {
            get
            {
                return Name;
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.ToolTipFooter"/>
        override protected string ToolTipFooter
        {
            get
            {
                return (ResxResource.GetString("Cml_ContentSearch_ToolTipFooter_Layer"));
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.NamePrefix"/>
        override protected string NamePrefix
        {
           get
            {
                return ResxResource.GetString("Cml_ContentSearch_NamePrefix_Layer");
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.DwgContentHintItem.GetCommandExecutableString"/>
        override public string GetCommandExecutableString()
        {
            IDataItem dataItem = this.ContentData.Value as IDataItem;

            // If Value is not an IDataItem, the frozen and off checks are skipped and the plain
            // CLAYER string is returned.
            if (dataItem != null)
            {
                // fetch the data item layer
                using (IDataItemTransaction tr = dataItem.StartTransaction(OpenMode.ForRead))
                {
                    LayerTableRecord ltr = tr.Item as LayerTableRecord;
                    if (ltr != null)
                    {
                        // Frozen is checked before off, so a layer that is both only gets the
                        // frozen dialog. The empty string it returns means no command runs.
                        if (ltr.IsFrozen)
                        {
                            Dictionary<string, string> parameters = new Dictionary<string, string>();
                            parameters.Add("bModal", "");
                            Autodesk.Windows.TaskDialog td = Autodesk.Windows.TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), AcadTaskDialogs.LayerManagerCannotMakeCurrent, parameters);
                            td.Show(Application.MainWindow.Handle);
                            return (string.Empty);
                        }
                        if (ltr.IsOff)
                        {
                            Autodesk.Windows.TaskDialog td = Autodesk.Windows.TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), AcadTaskDialogs.LayerManagerCurrentLayerOff, null);
                            // Only a dialog result of 1001 switches to the command that turns the
                            // layer on; any other result falls through to the plain CLAYER string.
                            int tdResult = td.Show(Application.MainWindow.Handle);
                            if (tdResult == 1001)
                            {
                                // For a layer named Walls this yields "_-LAYER _ON Walls" then "_S
                                // Walls", each ended by a newline that answers the LAYER prompt,
                                // after the two leading control characters.
                                return $"\x0003\x0003_-LAYER _ON {this.ContentData.Name}\n_S {this.ContentData.Name}\n";
                            }
                        }
                    }
                }   //dispose data item transaction
            }

            // Reached for layers that are neither frozen nor off, for off layers when the dialog
            // returns anything but 1001, and when the record cannot be read as a layer.
            return $"\x0003\x0003_CLAYER {this.ContentData.Name}";
        }
    }
}
