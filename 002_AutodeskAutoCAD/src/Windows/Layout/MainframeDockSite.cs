/*
 * A singleton dock site that lets the command line element be docked into the main frame by
 * dragging. During a drag, OnDragging lazily creates a palette-set dock site sized from the
 * command line profile and asks it where the cursor could dock. It then shows or hides a
 * gray-bordered preview window at that rectangle, and EndDrag tears both down. Dock places the
 * dragged element into the border of the command line palette set, which is obtained once from
 * CommandLineService and cached together with that border. Hide and Restore toggle the palette
 * set's visibility, and Undock empties the border.
 */
using Autodesk.AutoCAD.ViewModel.CommandLine;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows.Layout
{
    class MainframeDockSite : IDockSite
    {
        /// <summary>
        /// Created on first access and kept in a static field; the private constructor leaves
        /// Instance as the only way to obtain one.
        /// </summary>
        private static MainframeDockSite mInstance;
        public static MainframeDockSite Instance
        {
            get 
            {
                if (mInstance == null)
                {
                    mInstance = new MainframeDockSite();
                }
                return mInstance;
            }
        }
        private MainframeDockSite()
        {
        }

        private PaletteSetDockSite mPaletteSetDockSite;
        System.Windows.Window mPreviewWindow;
        /// <summary>
        /// Carries the DIP rectangle where docking would happen; Dock accepts only this type, so
        /// DockInfo from any other site is refused. Preview is Hidden while this class shows its
        /// own preview window.
        /// </summary>
        private class ESWDockInfo : DockInfo
        {
            public ESWDockInfo(Rect location)
            {
                Location = location;
                Preview = DockPreview.Hidden;
            }
            public Rect Location { get; private set; }
        }
        public DockInfo OnDragging(DragPosition position)
        {
            // Created once per drag and initialized with the preferred size in pixels and the
            // allowed sides; EndDrag discards it so the next drag starts fresh.
            if (mPaletteSetDockSite == null)
            {
                mPaletteSetDockSite = new PaletteSetDockSite();
                mPaletteSetDockSite.Initialize(
                    null,
                    Ribbon.Util.FromDIPToPixel(GetPreferredSize(position.Target)),
                    (int)GetDockEnabled(position.Target));
            }
            // The dock site works in pixels and WPF placement in DIPs, so the cursor is converted
            // in and the rectangle back out. A null rectangle means no docking here, so the
            // preview is hidden and null is returned.
            var curRect = mPaletteSetDockSite.CanDock(Ribbon.Util.FromDIPToPixel(position.CursorPosition));
            if (curRect == null)
            {
                HidePreviewWindow();
                return null;
            }
            Rect placeOnDIP = Ribbon.Util.FromPixelToDIP(curRect.Value);
            ShowPreviewWindow(placeOnDIP);
            return new ESWDockInfo(placeOnDIP);
        }

        private void HidePreviewWindow()
        {
            if (mPreviewWindow != null)
            {
                mPreviewWindow.Hide();
            }
        }

        private void ShowPreviewWindow(Rect bounds)
        {
            if (mPreviewWindow == null)
            {
                // FloatingWindow gives a borderless, non-activating window, but sizing is switched
                // to manual so the Width and Height set below take effect.
                mPreviewWindow = new FloatingWindow();
                mPreviewWindow.ShowActivated = false;
                mPreviewWindow.Topmost = true;
                mPreviewWindow.SizeToContent = SizeToContent.Manual;
                mPreviewWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                mPreviewWindow.Content = new Border() { BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray };
            }
            mPreviewWindow.Left = bounds.X;
            mPreviewWindow.Top = bounds.Y;
            mPreviewWindow.Width = bounds.Width;
            mPreviewWindow.Height = bounds.Height;
            mPreviewWindow.Show();
        }

        private Size GetPreferredSize(object p)
        {
            return CommandLineService.ProfileData.DockedSize;
        }
        #region Target manipulation
        /// <summary>
        /// If the border is missing or empty, this fetches or creates the command line palette set,
        /// places the target in its border and shows it. If the border already holds an element,
        /// the palette set is only shown again and false is returned.
        /// </summary>
        public bool InitialDock(object target)
        {
            if (mCLIBorder == null || mCLIBorder.Child == null)
            {
                PaletteSet ps = GetPaletteSet(target, true);
                if (ps == null)
                {
                    return false;
                }
                // GetPaletteSet fills mCLIBorder through its out parameter when it first creates
                // the palette set, so the border is read only after that call.
                mCLIBorder.Child = (UIElement)target;
                ps.Visible = true;
                return true;
            }
            Restore(true);
            return false;
        }

        /// <summary>
        /// Fails unless the info came from this site's OnDragging and the dock site still exists,
        /// that is, before EndDrag.
        /// </summary>
        public bool Dock(object target, DockInfo dockInfo)
        {
            ESWDockInfo info = dockInfo as ESWDockInfo;
            if (info == null)
            {
                return false;
            }
            if (mPaletteSetDockSite == null)
            {
                return false;
            }
            PaletteSet ps = GetPaletteSet(target, true);
            if (ps == null)
            {
                return false;
            }
            DockSides sides = ps.DockEnabled;
            ps.Visible = true;
            ps.Visible = false;
            // The target enters the border and the palette set is shown only when the dock site
            // accepts it; on failure the palette set stays hidden.
            bool bDock = mPaletteSetDockSite.Dock(ps);
            if (bDock)
            {
                mCLIBorder.Child = (UIElement)target;
                ps.Visible = true;
            }
            return bDock;
        }

        /// <summary>
        /// Every target may dock only on the right or bottom side.
        /// </summary>
        private DockSides GetDockEnabled(object target)
        {
            return DockSides.Right | DockSides.Bottom;
        }

        /// <summary>
        /// Never creates the palette set, and succeeds only when the target is the element
        /// currently held by the border.
        /// </summary>
        public bool Undock(object target)
        {
            PaletteSet ps = GetPaletteSet(target, false);
            if (ps != null && mCLIBorder != null &&
                mCLIBorder.Child == target)
            {
                ps.Visible = false;
                mCLIBorder.Child = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// With createNew false this returns the cached palette set or null; the target is not
        /// consulted.
        /// </summary>
        private PaletteSet GetPaletteSet(object target, bool createNew)
        {
            if (mCLIPaletteSet == null)
            {
                if (createNew)
                {
                    mCLIPaletteSet = CommandLineService.GetCommandLinePaletteSet(out mCLIBorder);
                }
            }
            return mCLIPaletteSet;
        }
        #endregion
        private Border mCLIBorder;
        private PaletteSet mCLIPaletteSet;

        /// <summary>
        /// Returns true only when a visible palette set with a native window was hidden; Restore
        /// shows it again only when passed true.
        /// </summary>
        public bool Hide()
        {
            if (mCLIPaletteSet == null || mCLIPaletteSet.UnmanagedWindow == IntPtr.Zero ||
                !mCLIPaletteSet.Visible)
            {
                return false;
            }
            mCLIPaletteSet.Visible = false;
            return true;
        }

        public void Restore(bool state)
        {
            if (state && mCLIPaletteSet != null && mCLIPaletteSet.UnmanagedWindow != IntPtr.Zero)
            {
                mCLIPaletteSet.Visible = true;
            }
        }

        /// <summary>
        /// After this, any DockInfo returned earlier can no longer be docked, because Dock requires
        /// the dock site.
        /// </summary>
        public void EndDrag()
        {
            if (mPaletteSetDockSite != null)
            {
                mPaletteSetDockSite.Uninitialize();
                mPaletteSetDockSite = null;
            }
            if (mPreviewWindow != null)
            {
                mPreviewWindow.Close();
                mPreviewWindow = null;
            }
            
        }
    }
}
