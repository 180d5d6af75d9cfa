using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Autodesk.AutoCAD.Internal.Reactors;

namespace Autodesk.AutoCAD.Windows.Layout
{
    #region AnchorArea class

    /// <summary>
    /// Provides anchor operations.
    /// </summary>
    internal class AnchorArea : IDockSite
    {
        #region Public members

        #region Instance

        /// <summary>
        /// Gets the singleton instance of this class.
        /// </summary>
        public static AnchorArea Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new AnchorArea();
                }
                return mInstance;
            }
        }

        #endregion

        #region OnDragging

        /// <summary>
        /// Gets the docking information for the specified target object,
        /// if such target object may be docked at the specified position, 
        /// otherwise returns null.
        /// </summary>
        public DockInfo OnDragging(DragPosition position)
        {
            // If an item is anchored in, then don't invoke.
            if (mAnchoredWindow != null)
            {
                return null;
            }

            // Gets the positions and sizes.
            var area = Autodesk.AutoCAD.Ribbon.Util.GetCanvasRect();  // The area of main window
            if (area.IsEmpty)  // The main window is too small
            {
                return null;
            }

            var target = position.TargetBounds;

            // Checks the anchor edge.
            var edge = GetAnchorEdge(area, target, 25);
            if (edge == Direction.None)
            {
                return null;
            }

            // Calculates the proportions and snap position.
            var snapsTo = target.TopLeft;
            if (edge.HasFlag(Direction.Top))
            {
                snapsTo.Y = area.Top;
            }
            if (edge.HasFlag(Direction.Bottom))
            {
                snapsTo.Y = area.Bottom - target.Height;
            }
            if (edge.HasFlag(Direction.Left))
            {
                snapsTo.X = area.Left;
            }
            if (edge.HasFlag(Direction.Right))
            {
                snapsTo.X = area.Right - target.Width;
            }

            var horizontalPosition = (target.Left + target.Width / 2 - area.Left) / area.Width;
            var verticalPosition = (target.Top + target.Height / 2 - area.Top) / area.Height;
            var widthProportion = target.Width / area.Width;
            var heightProportion = target.Height / area.Height;

            return new AnchorInfo(snapsTo, edge,
                horizontalPosition, verticalPosition, widthProportion, heightProportion);
        }

        /// <summary>
        /// Calculates the minimum distance from a rectangle outside another 
        /// rectangle at any direction.
        /// ==========
        /// 
        ///           | 0 | 4 | 0 |
        ///     ------+---+---+---+
        ///       0   | 1 | 2 | 3 |
        ///     ------+---+---+---+
        ///           | 0 | 5 | 0 |
        /// </summary>
        private static Direction GetAnchorEdge(Rect area, Rect target, double tolerance)
        {
            if (!area.IntersectsWith(target))
            {
                return Direction.None;
            }

            // Measures the distance in all 4 directions.
            var distance = new Thickness(
                target.Left - area.Left,
                target.Top - area.Top,
                area.Right - target.Right,
                area.Bottom - target.Bottom
            );

            // Determines the anchor direction.
            var result = Direction.None;
            if ((distance.Top <= tolerance) && (distance.Top >= 0)) // The target is close to the top of this frame.
            {
                result |= Direction.Top;
            }
            else if ((distance.Bottom <= tolerance) && (distance.Bottom >= 0)) // The target is close to the bottom of this frame.
            {
                result |= Direction.Bottom;
            }
            if ((distance.Left <= tolerance) && (distance.Left >= 0)) // The target is close to the left side of this frame.
            {
                result |= Direction.Left;
            }
            else if ((distance.Right <= tolerance) && (distance.Right >= 0)) // The target is close to the right side of this frame.
            {
                result |= Direction.Right;
            }

            return result;
        }

        #endregion

        #region Dock

        /// <summary>
        /// Anchors a specified object at a specified edge.
        /// </summary>
        /// <param name="target">The object to be anchored.</param>
        /// <param name="anchor">The anchor position.</param>
        /// <returns>true to succeed; false to fail.</returns>
        public bool Dock(object target, Direction anchor)
        {
            Autodesk.AutoCAD.Ribbon.Util.VerifyNullArguments(target);

            var area = Autodesk.AutoCAD.Ribbon.Util.GetCanvasRect();
            if (area.IsEmpty)
            {
                return false;
            }

            var size = Autodesk.AutoCAD.Ribbon.Util.GetSize((FrameworkElement)target);
            var f = new AnchorInfo(new Point(), anchor, 0.5, 0.5, size.Width / area.Width, size.Height / area.Height);
            f.SnapsTo = GetAnchorPosition(area, size, f);

            return Dock(target, f);
        }

        /// <summary>
        /// Anchors a specified object at a specified position.
        /// </summary>
        /// <param name="target">The object to be anchored.</param>
        /// <param name="dockInfo">The anchor information.</param>
        /// <returns>true to succeed; false to fail.</returns>
        public bool Dock(object target, DockInfo dockInfo)
        {

            Autodesk.AutoCAD.Ribbon.Util.VerifyNullArguments(target, dockInfo);

            // Fails if there is another object anchored.
            if (mAnchoredWindow != null)
            {
                return false;
            }

            // Saves the information.
            var window = target as FloatingWindow;
            if (window == null)
            {
                return false; // The target is null or invalid.
            }
            var info = dockInfo as AnchorInfo;
            if (info == null)
            {
                return false;
            }

            mAnchoredWindow = window;
            mAnchoredWindow.SizeChanging += new EventHandler<SizeChangingEventArgs>(AnchoredWindow_SizeChanging);
            mAnchoredWindow.Closed += new EventHandler(AnchoredWindow_Closed);
            mAnchorInfo = info;

            window.Left = info.SnapsTo.X;
            window.Top = info.SnapsTo.Y;
            DockService.SetDock(mAnchoredWindow, Autodesk.AutoCAD.Ribbon.Util.ParseDockPosition(info.Anchor));

            return true;
        }

        #endregion

        #region Undock

        /// <summary>
        /// Removes a specified object from the anchor.
        /// </summary>
        public bool Undock(object target)
        {

            Autodesk.AutoCAD.Ribbon.Util.VerifyNullArguments(target);

            if (mAnchoredWindow != null)
            {
                if ((mAnchoredWindow == target) || (mAnchoredWindow.Content as object == target))
                {
                    mAnchoredWindow.SizeChanging -= new EventHandler<SizeChangingEventArgs>(AnchoredWindow_SizeChanging);
                    mAnchoredWindow.Closed -= new EventHandler(AnchoredWindow_Closed);
                    DockService.SetDock(mAnchoredWindow, DockPosition.None);
                    mAnchoredWindow = null;
                    return true;
                }
            }

            return false;
        }

        #endregion

        #endregion

        #region Private members

        #region AnchorInfo class

        /// <summary>
        /// An extended DockInfo class that contains anchor information.
        /// </summary>
        private class AnchorInfo : DockInfo
        {
            public AnchorInfo(
                Point snapsTo, Direction anchorEdge,
                double horizontalPosition, double verticalPosition,
                double widthProportion, double heightProportion)
            {
                Snaps = true;
                SnapsTo = snapsTo;
                UnwrapWhenDock = false; // For anchoring, the target should be wrapped in a FloatingWindow object.
                Anchor = anchorEdge;
                HorizontalPosition = horizontalPosition;
                VerticalPosition = verticalPosition;
                WidthProportion = widthProportion;
                HeightProportion = heightProportion;
            }

            /// <summary>
            /// The anchor position.
            /// </summary>
            public Direction Anchor { get; set; }

            /// <summary>
            /// The center horizontal position, in proportion to the window width.
            /// </summary>
            public double HorizontalPosition { get; set; }

            /// <summary>
            /// The center vertical position, in proportion to the window height.
            /// </summary>
            public double VerticalPosition { get; set; }

            /// <summary>
            /// The width proportion, in proportion to the window width.
            /// </summary>
            public double WidthProportion { get; set; }

            /// <summary>
            /// The height proportion, in proportion to the window height.
            /// </summary>
            public double HeightProportion { get; set; }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Saves the window that is anchored in the main window.
        /// </summary>
        private FloatingWindow mAnchoredWindow;

        /// <summary>
        /// Saves the information of the anchor.
        /// </summary>
        private AnchorInfo mAnchorInfo;

        /// <summary>
        /// Saves the singleton instance of this class.
        /// </summary>
        private static AnchorArea mInstance;

        #endregion

        #region Cctor

        /// <summary>
        /// Initialize a new instance of this type.
        /// </summary>
        private AnchorArea()
        {
            // Occurs when the window is moved.
            ApplicationEventManager.Instance().ApplicationMainWindowMoved += OnMainWindowEvent;

            // Occurs when the window is resized.
            ApplicationEventManager.Instance().ApplicationMainWindowSized += OnMainWindowEvent;

            // Occurs when the control bars are docked or undocked.
            ApplicationEventManager.Instance().ApplicationDockLayoutChanged += OnMainWindowEvent;

            // Occurs when the window is maximized or unmaximized.
            ApplicationEventManager.Instance().ApplicationMainWindowVisibleChanged += OnMainWindowEvent;

            // Occurs when then window state is changed.
            ApplicationEventManager.Instance().ApplicationDocumentFrameChanged += OnMainWindowEvent;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Occurs when the main program frame is moved, resized or its layout changes.
        /// </summary>
        private void OnMainWindowEvent(object sender, EventArgs e)
        {
            // Updates the position of the anchor window.
            UpdateAnchoringWindowPosition();
        }

        #endregion

        #region Protected members

        #region UpdateAnchoringWindowPosition

        /// <summary>
        /// Updates the position of the anchored window.
        /// </summary>
        private void UpdateAnchoringWindowPosition()
        {
            if (mAnchoredWindow == null)
            {
                return;
            }

            // Gets the frame rect.
            var area = Autodesk.AutoCAD.Ribbon.Util.GetCanvasRect();
            if (area.IsEmpty)
            {
                return;
            }

            // Gets the current size of the window.
            var currentSize = Autodesk.AutoCAD.Ribbon.Util.GetSize(mAnchoredWindow);
            var size = currentSize;

            // Resizes the window.
            var width = -1.0;
            var height = -1.0;
            if (mAnchorInfo.Anchor.HasFlag(Direction.Top) || mAnchorInfo.Anchor.HasFlag(Direction.Bottom))
            {
                size.Width = width = (area.Width * mAnchorInfo.WidthProportion);
            }

            mAnchoredWindow.Resize(width, height);

            // Moves the window.
            var target = GetAnchorPosition(area, size, mAnchorInfo);
            mAnchoredWindow.Left = target.X;
            mAnchoredWindow.Top = target.Y;
        }

        #endregion

        #region GetAnchorPosition

        /// <summary>
        /// Calculates the position according to the anchor information and the specified position.
        /// </summary>
        private static Point GetAnchorPosition(Rect canvas, Size targetSize, AnchorInfo anchorInfo)
        {
            var position = new Point();

            // vertical position
            if (anchorInfo.Anchor.HasFlag(Direction.Top))
            {
                position.Y = canvas.Top;
            }
            else if (anchorInfo.Anchor.HasFlag(Direction.Bottom))
            {
                position.Y = canvas.Bottom - targetSize.Height;
            }
            else
            {
                position.Y = canvas.Top + canvas.Height * anchorInfo.VerticalPosition - targetSize.Height / 2;
            }

            // horizontal position
            if (anchorInfo.Anchor.HasFlag(Direction.Left))
            {
                position.X = canvas.Left;
            }
            else if (anchorInfo.Anchor.HasFlag(Direction.Right))
            {
                position.X = canvas.Right - targetSize.Width;
            }
            else
            {
                position.X = canvas.Left + canvas.Width * anchorInfo.HorizontalPosition - targetSize.Width / 2;
            }

            return position;
        }
        #endregion

        #region Hide

        /// <summary>
        /// Hides the content of this anchor area.
        /// </summary>
        public bool Hide()
        {
            if ((mAnchoredWindow == null) || !mAnchoredWindow.IsVisible)
            {
                return false;
            }

            mAnchoredWindow.Hide();
            return true;
        }

        #endregion

        #region Restore

        /// <summary>
        /// Restore the state of the windows.
        /// </summary>
        public void Restore(bool state)
        {
            if (state && (mAnchoredWindow != null))
            {
                mAnchoredWindow.Show();
            }
        }

        #endregion

        #region AnchoredWindow members

        /// <summary>
        /// Occurs when the inner anchor window's size is changed.
        /// </summary>
        private void AnchoredWindow_SizeChanging(object sender, SizeChangingEventArgs e)
        {
            // Gets the bounds of this frame.
            var area = Autodesk.AutoCAD.Ribbon.Util.GetCanvasRect();
            if (area.IsEmpty)
            {
                return;
            }

            // Recalculates the anchor information.
            mAnchorInfo.WidthProportion = e.Size.Width / area.Width;
            mAnchorInfo.HeightProportion = e.Size.Height / area.Height;

            // Recalculates the position.
            e.NewLocation = GetAnchorPosition(area, e.Size, mAnchorInfo);
        }

        private void AnchoredWindow_Closed(object sender, EventArgs e)
        {
            mAnchoredWindow = null;
            mAnchorInfo = null;
        }

        #endregion

        #endregion

        public void EndDrag()
        {

        }
        #endregion
    }

    #endregion
}
