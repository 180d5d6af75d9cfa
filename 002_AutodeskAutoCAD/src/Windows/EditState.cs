namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// for internal use only
    /// Helper which defines state when editing a Document.
    /// </summary>
    internal enum EditState
    {
        /// <summary>
        /// for internal use only
        /// Editing the document is prohibited.
        /// </summary>
        Read,

        /// <summary>
        /// for Internal use only
        /// Editing the document is possible.
        /// </summary>
        ReadWrite
    }
}
