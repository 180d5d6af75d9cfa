using System;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// for internal use only
    /// The edges a window is anchored to or resized from. The values are the low bits of the
    /// anchored dock positions, so a direction and a dock position convert by masking.
    /// </summary>
    [Flags]
    internal enum Direction
    {
        None = 0x0000,
        Top = 0x0001,
        Left = 0x0002,
        Bottom = 0x0004,
        Right = 0x0008
    }
}
