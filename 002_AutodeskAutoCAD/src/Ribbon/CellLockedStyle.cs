namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Identifies render styles for editor controls based upon lock status.
    /// When the rendering style of the cell is set to locked, descendants with the
    /// same attribute are blocked from rendering their locked appearance.
    /// </summary>
    /// <remarks>Internal use only</remarks>
    internal enum CellLockedStyle
    {
        /// <summary>
        /// The value in the cell can be updated (or can receive focus).
        /// </summary>
        Unlocked = 0,

        /// <summary>
        /// The value in the cell cannot be updated, but the format can be changed.
        /// </summary>
        ContentLocked = 1,

        /// <summary>
        /// The value in the cell can be updated, but the format cannot be changed.
        /// </summary>
        FormatLocked = 2,

        /// <summary>
        /// Neither the value in the cell nor the format can be changed.
        /// </summary>
        ContentAndFormatLocked = 3
    }
}
