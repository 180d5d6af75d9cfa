using System;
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

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Class representing a single text style record hint item shown in the
    /// command prompt hints dropdown when the user is in content search mode
    /// for text styles.
    /// </summary>
    internal class TextStyleContentHintItem : BOLHintItem
    {
        #region Constructor
        /// <summary>
        /// Creates a new hint item object for a text style entry.
        /// </summary>
        /// <param name="contentData">
        /// The data associated with the hint item.
        /// </param>
        public TextStyleContentHintItem(INamedValue contentData)
            : base(contentData) { }

        #endregion


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.CreateItemIcon"/>
        override protected ImageSource CreateItemIcon()
        {
            return (Module.Resources["Image_TextStyle_Content_Search"] as ImageSource);
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.GetObjectThumbnail"/>
        override protected ImageSource GetObjectThumbnail()
        {
            TextStyleImageConverter txtStyleToImgConverter = new TextStyleImageConverter();
            IDataItem dataItem = this.ContentData.Value as IDataItem;
            return txtStyleToImgConverter.Convert(dataItem, null, null, null) as ImageSource;
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.ToolTipFooter"/>
        override protected string ToolTipFooter
        {
            get
            {
                return (ResxResource.GetString("Cml_ContentSearch_ToolTipFooter_TextStyle"));
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.BOLHintItem.NamePrefix"/>
        override protected string NamePrefix
        {
           get
            {
                return ResxResource.GetString("Cml_ContentSearch_NamePrefix_TextStyle");
            }
        }


        /// <see cref="Autodesk.AutoCAD.ViewModel.CommandLine.DwgContentHintItem.GetCommandExecutableString"/>
        override public string GetCommandExecutableString()
        {
            return $"\x0003\x0003_TEXTSTYLE {this.ContentData.Name}";
        }
    }
}
