using System.Windows.Media;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// An item displayed in the command line hint list.
    /// </summary>
    public interface IHintItem
    {
        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        string GetName();

        /// <summary>
        /// Gets the value of the item.
        /// </summary>
        string GetValue();

        /// <summary>
        /// Creates the icon of the item.
        /// </summary>
        ImageSource CreateItemIcon();

        /// <summary>
        /// Gets the thumbnail of the object.
        /// </summary>
        ImageSource GetObjectThumbnail();

        /// <summary>
        /// Gets the string to execute when the item is chosen.
        /// </summary>
        string GetCommandExecutableString();
    }
}
