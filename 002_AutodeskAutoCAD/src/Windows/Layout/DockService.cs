/*
 * Drives drag-and-drop docking of WPF elements among registered IDockSite objects, and hides and
 * restores floating layout when the last document closes. BeginDrag puts the target in a floating
 * window (its existing owner window, or a new ContainerWindow) and captures the mouse. On each
 * mouse move, the dock sites are asked in registration order for a DockInfo; the first non-null
 * answer may snap the window and sets its preview opacity. On button release or loss of capture,
 * CommitDock hands the window, or the unwrapped target, to the chosen site, and the drag fields
 * are cleared. All drag state lives in static fields shared by every drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Windows.Layout
{
    internal static class DockService
    {
        #region Private members

        #region Private fields

        /// <summary>
        /// Registration order matters: during a drag the first site that returns non-null DockInfo
        /// wins, and later sites only receive an empty position.
        /// </summary>
        private static readonly List<IDockSite> mDockSites = new List<IDockSite>();

        /// <summary>
        /// Set when the last MDI document is about to close. mItemsToRestore maps a dock site to
        /// the result of its Hide call, or a container window to true when it was hidden.
        /// </summary>
        private static bool mRestoreLayout = false;
        private static readonly Dictionary<object, bool> mItemsToRestore = new Dictionary<object, bool>();

        /// <summary>
        /// Set by Initialize and cleared by Uninitialize. mDockSite and mDockInfo are recomputed on
        /// every mouse move.
        /// </summary>
        private static object mTarget = null;
        private static System.Windows.Window mTargetWindow = null;
        private static IDockSite mDockSite = null;
        private static DockInfo mDockInfo = null;

        /// <summary>
        /// Filled by CreateContainerWindow and emptied by ContainerWindow.OnClosed, so hide/restore
        /// only reaches windows that are still open.
        /// </summary>
        private static readonly List<ContainerWindow> mContainerWindows = new List<ContainerWindow>();

        /// <summary>
        /// Both points are in device-independent units; each mouse move is measured as an offset
        /// from mInitialMousePosition.
        /// </summary>
        private static Point mInitialMousePosition;
        private static Point mInitialTargetPosition;
        private static bool mUIIsLocked = false;

        #endregion

        #endregion

        public static void RegisterDockSite(IDockSite dockSite)
        {
            Autodesk.AutoCAD.Ribbon.Util.VerifyNullArguments(dockSite);

            // A duplicate would be queried twice per move and restored twice, so it is rejected
            // instead.
            if (mDockSites.Contains(dockSite))
            {
                throw new NotSupportedException("Can't register dock site more than once");
            }
            mDockSites.Add(dockSite);
        }

        #region DockPosition

        /// <summary>
        /// DockPosition Attached Dependency Property
        /// </summary>
        public static readonly DependencyProperty DockProperty =
            DependencyProperty.RegisterAttached("Dock", typeof(DockPosition), typeof(DockService),
                new FrameworkPropertyMetadata(DockPosition.None,
                    FrameworkPropertyMetadataOptions.Inherits));
        #endregion

        #region Cctor

        /// <summary>
        /// Subscribes once, before DockService is first used, so layout hiding and restoring works
        /// without any explicit setup call.
        /// </summary>
        static DockService()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated +=
                new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(OnDocumentActivated);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed +=
                new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(OnDocumentToBeDestroyed);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Occurs when a new document is created/changed.
        /// </summary>
        private static void OnDocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // Not prepared for restoring the layout -> quit.
            if (!mRestoreLayout)
            {
                return;
            }

            // Restores the layout only when there is only 1 document.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count != 1)
            {
                return;
            }

            // Cleared before restoring so that further activations do not restore again.
            mRestoreLayout = false;

            bool doesHide;

            foreach (var item in mDockSites)
            {
                // A site with no recorded entry gets false; AnchorArea.Restore(false), for
                // example, shows nothing.
                if (!mItemsToRestore.TryGetValue(item, out doesHide))
                {
                    doesHide = false;
                }

                item.Restore(doesHide);
            }

            foreach (var window in mContainerWindows)
            {
                if (!mItemsToRestore.TryGetValue(window, out doesHide))
                {
                    doesHide = false;
                }

                // Only windows that OnDocumentToBeDestroyed actually hid are shown again.
                if (doesHide)
                {
                    window.Show();
                }
            }

            mItemsToRestore.Clear();
        }

        /// <summary>
        /// Occurs when the current document is about to be closed.
        /// </summary>
        private static void OnDocumentToBeDestroyed(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // Already prepared: recording again would call Hide on content that is already hidden,
            // get false back, and lose what must be restored.
            if (mRestoreLayout)
            {
                return;
            }

            // When SDI mode is on, all layouts will disappear when there is no current document.
            // Therefore, this scenario doesn't need to be handled by us on our own.
            var isSDI = Autodesk.AutoCAD.Ribbon.Util.GetSysVarSafely<short>("SDI", 0) != 0;
            // The "SDI" system variable is read with 0 as the fallback, so a failed read is
            // treated as MDI.
            if (isSDI)
            {
                return;
            }

            // In MDI, if only 1 document exists, we're prepared for restoring the layout.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 1)
            {
                // A count of 1 means the document being destroyed is the last one.
                mRestoreLayout = true;
                mItemsToRestore.Clear();

                foreach (var item in mDockSites)
                {
                    // Hide returns true only when it actually hid something; that value is passed
                    // back to Restore later.
                    mItemsToRestore[item] = item.Hide();
                }
                foreach (var window in mContainerWindows)
                {
                    // Docked container windows are left alone; only visible floating ones are
                    // hidden and recorded.
                    if (window.IsVisible && (GetDock(window) == DockPosition.Floating))
                    {
                        mItemsToRestore[window] = true;
                        window.Hide();
                    }
                }
            }
        }

        #endregion

        #region BeginDrag

        /// <summary>
        /// Initiates a drag-and-drop operation.
        /// </summary>
        public static void BeginDrag(object target)
        { 

            Autodesk.AutoCAD.Ribbon.Util.VerifyNullArguments(target);

            // Generates a floating window on demand.
            Initialize(target);

            // Drag the floating window now.
            BeginDragMove();
        }

        private static void Initialize(object target)
        {

            // MakeFloat returns either the target's owner window or a new container window.
            mTargetWindow = MakeFloat(target);
            if (mTargetWindow != null)
            {
                SetDock(mTargetWindow, DockPosition.Floating);
            }
            mTarget = target;
            mDockSite = null;
            mDockInfo = null;
        }
        private static void Uninitialize()
        {

            mTarget = null;
            mTargetWindow = null;
            mDockSite = null;
            mDockInfo = null;

            // Each site gets EndDrag after the drag fields are cleared, even when nothing was
            // docked.
            foreach (var dockSite in mDockSites)
            {
                dockSite.EndDrag();
            }
        }

        private static System.Windows.Window MakeFloat(object target)
        {

            // Remembers the cursor position.
            var mousePosition = Autodesk.AutoCAD.Ribbon.Util.GetCursorPosition(false);
            // Stored in device-independent units, while PointFromScreen on the next line takes the
            // raw pixel point.
            mInitialMousePosition = Autodesk.AutoCAD.Ribbon.Util.FromPixelToDIP(mousePosition);
            var mousePositionOnTarget = ((FrameworkElement)target).PointFromScreen(mousePosition);
            var targetSize = Autodesk.AutoCAD.Ribbon.Util.GetSize((FrameworkElement)target);
            // Cursor position as a fraction of the target size, clamped to 0..1: a cursor at x=30
            // on a target 120 wide gives 0.25, and a cursor outside the target is pulled to an
            // edge.
            var hRatio = mousePositionOnTarget.X / targetSize.Width;
            var vRatio = mousePositionOnTarget.Y / targetSize.Height;
            if (hRatio < 0)
            {
                hRatio = 0;
            }
            else if (hRatio > 1)
            {
                hRatio = 1;
            }
            if (vRatio < 0)
            {
                vRatio = 0;
            }
            else if (vRatio > 1)
            {
                vRatio = 1;
            }

            // Undocks it from where it docks.
            foreach (var item in mDockSites)
            {
                // Removes the target from whichever site holds it before it is floated.
                item.Undock(target);
            }

            // If the target is normally wrapped, then just uses the host container.
            var window = Autodesk.AutoCAD.Ribbon.Util.GetOwnerWindow(target as DependencyObject);
            // An owner window is reused as is; the ratios are then unused and the window keeps its
            // position.
            if (window != null)
            {
                return window;
            }

            // Wraps the target in a container window.
            window = CreateContainerWindow();
            window.Content = target;
            // Shown first, because the placement below uses ActualWidth and ActualHeight: with the
            // cursor at (500,300), a 200×100 window and ratios (0.25,0.5), the window goes to Left
            // 450, Top 250.
            Autodesk.AutoCAD.Ribbon.Util.ShowModelessWindow(window);

            // Keeps the cursor at the same relative place on the window.
            window.Left = mInitialMousePosition.X - window.ActualWidth * hRatio;
            window.Top = mInitialMousePosition.Y - window.ActualHeight * vRatio;

            return window;
        }

        internal static FloatingWindow CreateContainerWindow()
        {
            // Marked Floating and tracked, so the document-close logic can hide and show it.
            var window = new ContainerWindow();
            SetDock(window, DockPosition.Floating);
            mContainerWindows.Add(window);
            return window;
        }

        private static void BeginDragMove()
        {

            // Gets the initial position of the window.
            mInitialTargetPosition = new Point(mTargetWindow.Left, mTargetWindow.Top);

            // Hooks the mouse related events.
            var captured = mTargetWindow.CaptureMouse();
            // Without capture no handlers are attached, so the window does not follow the mouse
            // and no commit happens.
            if (!captured)
            {
                return;
            }

            mTargetWindow.MouseMove += new MouseEventHandler(TargetWindow_MouseMove);
            mTargetWindow.LostMouseCapture += new MouseEventHandler(TargetWindow_LostMouseCapture);
            mTargetWindow.MouseLeftButtonUp += new MouseButtonEventHandler(TargetWindow_MouseLeftButtonUp);

            var lockUI = Autodesk.AutoCAD.Ribbon.Util.GetSysVarSafely<short>("LOCKUI", 0);
            // When any bit of 10 is set in LOCKUI, holding Ctrl no longer turns snapping off in
            // OnMouseMoving.
            mUIIsLocked = (lockUI & 10) != 0;
        }

        private static void TargetWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // Releasing the button and losing capture both end the drag the same way.
            EndDragMove();
        }

        private static void TargetWindow_LostMouseCapture(object sender, MouseEventArgs e)
        {

            EndDragMove();
        }

        private static void EndDragMove()
        {

            // Handlers come off before ReleaseMouseCapture, so the LostMouseCapture raised by that
            // release cannot call EndDragMove a second time.
            mTargetWindow.MouseMove -= new MouseEventHandler(TargetWindow_MouseMove);
            mTargetWindow.LostMouseCapture -= new MouseEventHandler(TargetWindow_LostMouseCapture);
            mTargetWindow.MouseLeftButtonUp -= new MouseButtonEventHandler(TargetWindow_MouseLeftButtonUp);
            mTargetWindow.ReleaseMouseCapture();

            // CommitDock needs mDockSite and mDockInfo, so it must run before Uninitialize clears
            // them.
            CommitDock();
            Uninitialize();
        }
        #endregion

        #region TargetWindow members

        private static void TargetWindow_MouseMove(object sender, MouseEventArgs e)
        {

            // Gets the cursor position, which is the real metric value rather
            // device-independent unit.
            var cursorPoint = Autodesk.AutoCAD.Ribbon.Util.GetCursorPosition(false);
            // The DIP point positions the window; the raw pixel point is used only to find the
            // screen.
            var mousePosition = Autodesk.AutoCAD.Ribbon.Util.FromPixelToDIP(cursorPoint);
            
            // Sets the cursor within the screen.
            var screen = System.Windows.Forms.Screen.FromPoint(
                new System.Drawing.Point((int)cursorPoint.X, (int)cursorPoint.Y));
            // Falls back to the primary screen when no screen is found for the cursor point.
            if (screen == null)
                screen = System.Windows.Forms.Screen.PrimaryScreen;
            if(screen!=null)
            {
                var bounds = screen.WorkingArea;
                var workingArea = new Rect(
                    bounds.Left,
                    screen.WorkingArea.Top,
                    screen.WorkingArea.Width,
                    screen.WorkingArea.Height);
                workingArea = Autodesk.AutoCAD.Ribbon.Util.FromPixelToDIP(workingArea);
                // Clamps the cursor to the screen's working area: x=-20 with a left edge at 0
                // becomes 0, so the window cannot be dragged past the working area.
                if (!workingArea.Contains(mousePosition))
                {
                    if (mousePosition.X < workingArea.Left)
                    {
                        mousePosition.X = workingArea.Left;
                    }
                    if (mousePosition.X > workingArea.Right)
                    {
                        mousePosition.X = workingArea.Right;
                    }
                    if (mousePosition.Y < workingArea.Top)
                    {
                        mousePosition.Y = workingArea.Top;
                    }
                    if (mousePosition.Y > workingArea.Bottom)
                    {
                        mousePosition.Y = workingArea.Bottom;
                    }
                }
            }

            // Calculates the new position the target item
            // will be set to.
            var distance = mousePosition - mInitialMousePosition;
            // New window position is the start position plus the cursor offset: a start of
            // (100,100) and a move of (+40,-10) give (140,90).
            var targetPosition = mInitialTargetPosition + distance;
            
            // Chooses the dock site and DockInfo first, so the snap below uses this move's result.
            OnMouseMoving(mousePosition, targetPosition);
            
            // Snaps if needed.
            if ((mDockInfo != null) && mDockInfo.Snaps)
            {
                // Snapping replaces the dragged position with the site's SnapsTo point.
                targetPosition = mDockInfo.SnapsTo;
            }
            mTargetWindow.Left = targetPosition.X;
            mTargetWindow.Top = targetPosition.Y;
        }

        private static void OnMouseMoving(Point mousePosition, Point targetPosition)
        {
            // Disable snapping effect if keydown is Ctrl.
            if (!mUIIsLocked)
            {
                // Holding Ctrl makes the sites see UnreachablePoint instead of the real cursor and
                // window positions.
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    mousePosition = targetPosition = Autodesk.AutoCAD.Ribbon.Util.UnreachablePoint;
                }
            }

            // Gets this data structure ready.
            var newTargetPosition = new Rect(targetPosition, Autodesk.AutoCAD.Ribbon.Util.GetSize(mTargetWindow));
            var dragPosition = new DragPosition(mTarget, mousePosition, newTargetPosition);

            // Determines the operation information.
            var emptyDragPosition = new DragPosition(mTarget, Autodesk.AutoCAD.Ribbon.Util.UnreachablePoint, Rect.Empty);
            // Cleared on each move so a site chosen on an earlier move does not persist.
            mDockSite = null;
            mDockInfo = null;
            foreach (var dockSite in mDockSites)
            {
                // Once a site has answered, the remaining sites get an empty position so they can
                // clear any preview they drew earlier.
                if (mDockInfo != null)
                {
                    // Informs all dock sites that the mouse has been moved.
                    // Those that have operation information previously, remain. 
                    // Otherwise, they won't have any chance to update the UI,
                    // since the previous site returns non-null value, causing
                    // the loop to get finished.
                    dockSite.OnDragging(emptyDragPosition);
                }
                else
                {
                    var result = dockSite.OnDragging(dragPosition);
                    if (result != null)
                    {
                        mDockSite = dockSite;
                        mDockInfo = result;
                    }
                }
            }

            // Applies the DockPreview.
            var preview = mDockInfo == null ? DockPreview.None : mDockInfo.Preview;
            switch (preview)
            {
                case DockPreview.Hidden:
                    // Hidden makes the window nearly, but not fully, transparent.
                    mTargetWindow.Opacity = 1.0 / 255.0;
                    break;
                case DockPreview.Transparent:
                    mTargetWindow.Opacity = 0.5;
                    break;
                default:
                    mTargetWindow.Opacity = 1;
                    break;
            }
        }

        #endregion

        #region Docking

        private static void CommitDock()
        {

            // Docks the target to where it should be docked.
            mTargetWindow.Opacity = 1;
            // Opacity is restored before the early return, so a preview never outlasts the drag.
            if ((mDockSite == null) || (mDockInfo == null)) return;

            // Sites that want the FloatingWindow itself (UnwrapWhenDock false, as AnchorArea sets)
            // receive the window, which stays open.
            if (!mDockInfo.UnwrapWhenDock)
            {
                mDockSite.Dock(mTargetWindow, mDockInfo);
                return;
            }

            // Unwraps the target from its window and docks it.
            mTargetWindow.Content = null;
            // Content is cleared first because a WPF element can have only one logical parent; if
            // docking fails or throws, the target goes back into its floating window.
            try
            {
                if (mDockSite.Dock(mTarget, mDockInfo))
                {
                    // For a ContainerWindow, closing also removes it from mContainerWindows.
                    mTargetWindow.Close();
                }
                else
                {
                    mTargetWindow.Content = mTarget;
                }
            }
            catch
            {
                mTargetWindow.Content = mTarget;
            }

        }

        /// <summary>
        /// The Dock property inherits, so elements inside a floating window report its value unless
        /// they set their own.
        /// </summary>
        public static DockPosition GetDock(DependencyObject obj)
        {
            return (DockPosition)obj.GetValue(DockProperty);
        }

        public static void SetDock(DependencyObject obj, DockPosition value)
        {
            obj.SetValue(DockProperty, value);
        }
        #endregion

        #region Close

        /// <summary>
        /// Closes the dock window.
        /// </summary>
        public static void Close(object target)
        {

            // Undocks it from where it docks.
            foreach (var item in mDockSites)
            {
                // Undocks from every site before closing the target's owner window, if it has one.
                item.Undock(target);
            }

            // Closes the window that hosts the target.
            var window = Autodesk.AutoCAD.Ribbon.Util.GetOwnerWindow(target as DependencyObject);
            if (window != null)
            {
                window.Close();
            }
        }
        #endregion

        #region ContainerWindow class

        private class ContainerWindow : FloatingWindow
        {
            /// <summary>
            /// Clears Content so the target is detached and can be hosted elsewhere, then stops
            /// tracking the window.
            /// </summary>
            protected override void OnClosed(EventArgs e)
            {
                base.OnClosed(e);

                // Recovers the content of this window.
                Content = null;

                mContainerWindows.Remove(this);
            }

        }
        #endregion
    }
}
