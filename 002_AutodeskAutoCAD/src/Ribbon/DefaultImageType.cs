namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal enum DefaultImageType
    {
        /// <summary>
        /// for internal use only
        /// </summary>
        eXSymbol = 0,
        /// <summary>
        /// for internal use only
        /// </summary>
        eModel = 1,
        /// <summary>
        /// for internal use only
        /// </summary>
        eLayout = 2
    }
}
