/*
 * Carries the direction for a resize that is starting, as routed event data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Autodesk.AutoCAD.Windows
{
    class BeginResizeEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The event data is always tied to ResizeThumb.BeginResizeEvent, so handlers read the
        /// direction from it.
        /// </summary>
        public BeginResizeEventArgs(Direction direction)
            : base(ResizeThumb.BeginResizeEvent)
        {
            ResizeDirection = direction;
        }

        public Direction ResizeDirection
        { get; private set; }
    }
}
