namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Specifies the update level for QuickView layout data.
    /// </summary>
    /// <remarks>
    /// <para><b>Internal use only.</b></para>
    /// </remarks>
    internal enum QuickViewLayoutUpdateState
    {
        /// <summary>
        /// Specifies that the layout data is not modified.
        /// </summary>
        eNotModified = 0,
        /// <summary>
        /// Specifies that the layout and dictionary is modified.
        /// </summary>
        eLayoutModified = 1,
        /// <summary>
        /// Specifies that the layout and dictionaries are modified.
        /// </summary>
        eLayoutDictionaryModified = 2
    }
}
