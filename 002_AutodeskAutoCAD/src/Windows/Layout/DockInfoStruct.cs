using System;
using System.Windows;
using Autodesk.AutoCAD.Windows.Layout;

namespace Autodesk.AutoCAD.Windows.Layout
{
    /// <summary>
    /// Define the DockPosition
    /// </summary>
    [Flags]
    internal enum DockPosition
    {
        /// <summary>
        /// default
        /// </summary>
        None             = 0x0000,
        /// <summary>
        /// define the dockposition as top
        /// </summary>
        AnchoredTop      = 0x0401,
        /// <summary>
        /// define the dockposition as bottom
        /// </summary>
        AnchoredBottom   = 0x0404,
        /// <summary>
        /// define the dockposition as left
        /// </summary>
        AnchoredLeft     = 0x0402,
        /// <summary>
        /// define the dockposition as right
        /// </summary>
        AnchoredRight    = 0x0408,
        /// <summary>
        /// define the dockposition for anchored
        /// </summary>
        Anchored         = 0x0400,
        /// <summary>
        /// define the dockposition as docked
        /// </summary>
        DockedInESW      = 0x0800,
        /// <summary>
        /// define the dockposition as floating
        /// </summary>
        Floating         = 0x1000
    }

    /// <summary>
    /// Provide the function of displaying the layout preview
    /// </summary>
    internal enum DockPreview
    {
        /// <summary>
        /// no preview is made
        /// </summary>
        None,
        /// <summary>
        /// display the layout of dragging visual
        /// </summary>
        Transparent,
        /// <summary>
        /// display the dragging visual in the real size
        /// </summary>
        Hidden
    }
}
