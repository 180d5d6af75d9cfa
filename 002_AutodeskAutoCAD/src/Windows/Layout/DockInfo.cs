using System.Linq;
using System.Windows;

namespace Autodesk.AutoCAD.Windows.Layout
{
    internal class DockInfo
    {
        public DockInfo()
        {
            Snaps = false; // Gets or sets a value indicating whether the position should be snaps when dragging at such position.
            UnwrapWhenDock = true; // Gets or sets a value indicating whether the target will be unwrapped from the FloatingWindow when docked.
            Preview = DockPreview.None; // Gets or sets a value indicating whether the target will be shown or hidden when dragging at such position.
        }

        /// <summary>
        /// Gets or sets a value indicating whether the position should be snaps when dragging at such position.
        /// </summary>
        public bool Snaps { get; set; }

        /// <summary>
        /// Gets or sets the position to be snapped when there is mouse cursor is close enough and
        /// Snaps is set to true.
        /// </summary>
        public Point SnapsTo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the target will be unwrapped from the FloatingWindow when docked.
        /// </summary>
        public bool UnwrapWhenDock { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how the target window shows as dragging.
        /// However, when the drag reaches it's target, the target window will not change opacity.
        /// </summary>
        public DockPreview Preview { get; set; }
    }
}
