using System.Windows;

namespace Autodesk.AutoCAD.Windows.Layout
{
    internal class DragPosition
    {
        public DragPosition(object target, Point cursorPosition, Rect targetBounds)
        {
            Target = target;
            CursorPosition = cursorPosition;
            TargetBounds = targetBounds;
        }

        /// <summary>
        /// Gets the object being dragged.
        /// </summary>
        public object Target { get; private set; }

        /// <summary>
        /// Gets the cursor position.
        /// </summary>
        public Point CursorPosition { get; private set; }

        /// <summary>
        /// Gets the position and size of the target.
        /// </summary>
        public Rect TargetBounds { get; private set; }
    }
}
