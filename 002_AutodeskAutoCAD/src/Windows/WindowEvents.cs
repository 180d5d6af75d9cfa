/*
 * Event argument types for window position notifications. Locations and sizes arrive in pixels and
 * are stored in DIPs. Handlers request a change by setting NewLocation or NewSize, which stay null
 * otherwise and are converted back to pixels by the raising window.
 */
using System;
using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    public class LocationChangingEventArgs : EventArgs
    {
        internal LocationChangingEventArgs(System.Windows.Point locationInPixel)
        {
            Location = Ribbon.Util.FromPixelToDIP(locationInPixel);
            NewLocation = null;
        }
        public Point Location { get; private set; }
        /// <summary>
        /// Null keeps the proposed location.
        /// </summary>
        public Point? NewLocation { get; set; }
    }
    public class SizeChangingEventArgs : LocationChangingEventArgs
    {
        public SizeChangingEventArgs(Point locationInPixel, Size sizeInPixel)
            : base(locationInPixel)
        {
            Size = Ribbon.Util.FromPixelToDIP(sizeInPixel);
            NewSize = null;
        }
        public Size Size { get; private set; }
        public Size? NewSize { get; set; }
    }
    public class WindowPositionChangedEventArgs : EventArgs
    {
        public WindowPositionChangedEventArgs(bool moved, bool sized)
        {
            Moved = moved;
            Sized = sized;
        }
        /// <summary>
        /// Both can be true when a single change moves and resizes the window.
        /// </summary>
        public bool Moved { get; private set; }
        public bool Sized { get; private set; }
    }
}
