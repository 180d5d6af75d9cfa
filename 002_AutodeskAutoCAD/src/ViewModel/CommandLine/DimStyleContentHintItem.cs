using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Class representing a single dim style record hint item shown in the
    /// command prompt hints dropdown when the user is in content search mode
    /// for dim styles.
    /// </summary>
    internal class DimStyleContentHintItem : BOLHintItem
    {
        #region Constructor
        /// <summary>
        /// Creates a new hint item object for a dim style entry.
        /// </summary>
        /// <param name="contentData">
        /// The data associated with the hint item.
        /// </param>
        public DimStyleContentHintItem(INamedValue contentData)
            : base(contentData) { }

        #endregion


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.ToolTipFooter"/>
        override protected string ToolTipFooter
        {
            get
            {
                return (ResxResource.GetString("Cml_ContentSearch_ToolTipFooter_DimStyle"));
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.NamePrefix"/>
        override protected string NamePrefix
        {
            get
            {
                return ResxResource.GetString("Cml_ContentSearch_NamePrefix_DimStyle");
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.CreateItemIcon"/>
        override protected ImageSource CreateItemIcon()
        {
            return (Module.Resources["Image_DimStyle_Content_Search"] as ImageSource);
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.GetObjectThumbnail"/>
        override protected ImageSource GetObjectThumbnail()
        {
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

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = tm.StartTransaction())
            {
                System.Windows.Media.ImageSource imgSource = null;
                ObjectId id = (this.ContentData.Value as IDataItem).ObjectId;

                if (tr != null)
                {
                    using (DimStyleTableRecord dtr = tm.GetObject(id, OpenMode.ForRead, false) as DimStyleTableRecord)
                    {
                        imgSource = Autodesk.AutoCAD.Windows.Data.CMLContentSearchPreviews.GetDimStyleThumbnail(dtr);
                    }
                }

                tr.Abort();

                return imgSource;
            }
        }

        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.DwgContentHintItem.GetCommandExecutableString"/>
        override public string GetCommandExecutableString()
        {
            return $"\x0003\x0003_-DIMSTYLE _R {this.ContentData.Name}";
        }
    }
}
