using System.Windows.Media;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// Class representing an extended Blocks Tool Palette type hint.  This hint item
    /// represents the hint items from within the Blocks Tool Palette (that are not updated
    /// in command prompt auto complete) so that the user may select a block from within
    /// Block tool pallette and place it in drawing.
    /// </summary>
    class ExtendedHintItem : DwgContentHintItem
    {
        protected IHintItem mExtendedItem
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a new hint item object for extended hint items (Blocks Tool Palette
        /// indexed items).
        /// </summary>
        /// <param name="hintItem">
        /// The hint item that will be extended.
        /// </param>
        public ExtendedHintItem(IHintItem hintItem)
        {
            mExtendedItem = hintItem;

            Name = hintItem.GetName();
            Value = hintItem.GetValue();
        }

        protected override System.Windows.Media.ImageSource CreateItemIcon()
        {
            ImageSource imgSrc = mExtendedItem.CreateItemIcon();
            return (imgSrc);
        }

        protected override System.Windows.Media.ImageSource GetObjectThumbnail()
        {
            return mExtendedItem.GetObjectThumbnail();
        }

        public override string GetCommandExecutableString()
        {
            return mExtendedItem.GetCommandExecutableString();
        }
    }
}
