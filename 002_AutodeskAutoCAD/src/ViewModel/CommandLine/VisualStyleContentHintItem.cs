using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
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
    /// Class representing a single visual style record hint item shown in the
    /// command prompt hints dropdown when the user is in content search mode
    /// for visual styles.
    /// </summary>
    internal class VisualStyleContentHintItem : BOLHintItem
    {
        #region Constructor
        /// <summary>
        /// Creates a new hint item object for a visual style entry.
        /// </summary>
        /// <param name="contentData">
        /// The data associated with the hint item.
        /// </param>
        public VisualStyleContentHintItem(INamedValue contentData)
            : base(contentData) { }

        #endregion


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.CreateItemIcon"/>
        override protected ImageSource CreateItemIcon()
        {
            return (new BitmapImage(new Uri("../../Resources/Images/CML_VisualStyle.png", UriKind.Relative)) as ImageSource);
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.GetObjectThumbnail"/>
        override protected ImageSource GetObjectThumbnail()
        {
            VisualStyleImageConverter visualStyleToImgConverter = new VisualStyleImageConverter();
            IDataItem dataItem = this.ContentData.Value as IDataItem;

            return visualStyleToImgConverter.Convert(dataItem, null, "iconBig", null) as ImageSource;
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.ToolTipFooter"/>
        override protected string ToolTipFooter
        {
            get
            {
                return (ResxResource.GetString("Cml_ContentSearch_ToolTipFooter_VisualStyle"));
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.NamePrefix"/>
        override protected string NamePrefix
        {
           get
            {
                return ResxResource.GetString("Cml_ContentSearch_NamePrefix_VisualStyle");
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.DwgContentHintItem.GetCommandExecutableString"/>
        override public string GetCommandExecutableString()
        {
            if (Autodesk.AutoCAD.Ribbon.Util.IsInPaperSpace)
            {
                return "\x0003\x0003_VSCURRENT";
            }

            bool isDefaultVisualStyle = false;

            if (ContentData.Value is IDataItem pRecord)
            {
                isDefaultVisualStyle = Utils.IsVisualStyleDefault(pRecord.ObjectId);
            }

            if (isDefaultVisualStyle)
            {
                String vstyleName = Utils.GetPredefinedVisualStyleGlobalName(this.ContentData.Name);
                int spaceIndex;

                //Remove all spaces
                while ((spaceIndex = vstyleName.IndexOf(' ')) >= 0)
                {
                    vstyleName = vstyleName.Remove(spaceIndex, 1);
                }

                return $"\x0003\x0003_VSCURRENT _{vstyleName}";
            }
            else
            {
                return $"\x0003\x0003_VSCURRENT _O {this.ContentData.Name}";
            }
        }
    }
}
