/*
 * One entry of the command-line hint list: the text shown (Name), the text matched and executed
 * (Value), its category, its icon and tooltip, and the command the list runs when the entry is
 * chosen. Subclasses say what choosing the entry sends to the command line.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class HintItem
    {
        // Kept untyped, so that a hint can be made where the image type is not loaded.
        private object mImage;

        public string Name { get; set; }

        public string Value { get; set; }

        public HintCategoryType Type { get; set; }

        public bool ShowsImage { get; set; }

        public bool ShowsToolTip { get; set; }

        /// <summary>
        /// Run by the hint list with this item as the parameter when the item is chosen.
        /// </summary>
        public ICommand Command { get; set; }

        public virtual ImageSource Image
        {
            get { return mImage as ImageSource; }
            set { mImage = value; }
        }

        public virtual object ToolTip { get; set; }

        /// <summary>
        /// The text sent to the command line when the item is chosen; the value itself unless a
        /// subclass says otherwise.
        /// </summary>
        public virtual string GetCommandExecutableString()
        {
            return this.Value;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
