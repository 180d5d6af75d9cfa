/*
 * A borderless, transparent, non-activating WPF window that passes pending moves and resizes to
 * listeners and to its content. Once the native handle exists, OnSourceInitialized adjusts the
 * window style bits and hooks WndProc. For each pending change, WndProc pins the opposite edge
 * while a resize thumb drags the top or left edge. It then lets SizeChanging and then
 * LocationChanging handlers replace the proposed place in DIPs, writes the result back to the
 * native structure and informs content that implements the layout interfaces. The resize direction
 * it reads is recorded by routed begin and end resize events, and messages left unhandled go on to
 * the container message dispatcher.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows.Layout;

namespace Autodesk.AutoCAD.Windows
{
    class FloatingWindow : System.Windows.Window, IResize
    {
        public FloatingWindow()
        {
            Background = null;
            ShowInTaskbar = false;
            ShowActivated = false;
            AllowsTransparency = true;
            IsHitTestVisible = true;
            WindowStyle = WindowStyle.None;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            // Resize thumbs in the content raise these routed events; recording the direction
            // tells WndProc which edge is being dragged.
            AddHandler(ResizeThumb.BeginResizeEvent, new BeginResizeEventHandler(OnBeginResize));
            AddHandler(ResizeThumb.EndResizeEvent, new RoutedEventHandler(OnEndResize));
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native handle only exists once the source is initialized, which is why the style
            // changes and the hook are applied here and not in the constructor.
            IntPtr handle = new WindowInteropHelper(this).Handle;
            int newStyle = Win32.GetWindowLong(handle, Win32.GWL_STYLE);
            // Sets the top bit of the style; unchecked is needed because 0x80000000 does not fit
            // in a positive int.
            Win32.SetWindowLong(handle, Win32.GWL_STYLE, newStyle | unchecked((int)0x80000000));
            // The style is read again so the second change starts from the value just written.
            newStyle = Win32.GetWindowLong(handle, Win32.GWL_STYLE);
            Win32.SetWindowLong(handle, Win32.GWL_STYLE, newStyle & ~0x00080000);
            HwndSource source = HwndSource.FromHwnd(handle);
            // WndProc is static, so on every message it looks the window up from the handle
            // instead of capturing this instance.
            source.AddHook(WndProc);
        }

        private void OnBeginResize(object sender, BeginResizeEventArgs e)
        {
            mResizeDirection = e.ResizeDirection;
        }
        private void OnEndResize(object sender, RoutedEventArgs e)
        {
            mResizeDirection = Direction.None;
        }
        /// <summary>
        /// When the top or left edge is dragged, the proposed size keeps the top-left corner fixed,
        /// so this moves that corner to keep the bottom or right edge in place. For example, with
        /// Bottom 500 and a new cy of 300, y becomes 200. If SWP_NOMOVE was set, x and y are first
        /// filled from the current rectangle, because the system ignores them under that flag. The
        /// flag is cleared whenever x or y changes so the new corner is applied.
        /// </summary>
        private void HandleResizeDirection(ref Win32.RECT currentRect, ref Win32.WINDOWPOS pos)
        {
            if ((pos.flags & Win32.SWP_NOMOVE) != 0)
            {
                pos.x = currentRect.Left;
                pos.y = currentRect.Top;
            }
            bool sizingChanged = false;
            // Direction is tested as flags, so a corner drag such as top-left adjusts both y and
            // x.
            if (mResizeDirection.HasFlag(Direction.Top))
            {
                pos.y = currentRect.Bottom - pos.cy;
                sizingChanged = true;
            }
            if (mResizeDirection.HasFlag(Direction.Left))
            {
                pos.x = currentRect.Right - pos.cx;
                sizingChanged = true;
            }
            if (sizingChanged)
            {
                pos.flags &= ~Win32.SWP_NOMOVE;
            }
        }

        private static IntPtr WndProc(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (message)
            {
                case Win32.WM_WINDOWPOSCHANGING:
                    {
                        // Messages for a root visual that is not a FloatingWindow pass through
                        // unchanged.
                        var source = HwndSource.FromHwnd(hWnd);
                        FloatingWindow window = source.RootVisual as FloatingWindow;
                        if (window != null)
                        {
                            // lParam points at the system's WINDOWPOS; this copy is edited, and
                            // changes take effect only after StructureToPtr writes it back.
                            Win32.WINDOWPOS pos = (Win32.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(Win32.WINDOWPOS));
                            bool bSize = (pos.flags & Win32.SWP_NOSIZE) == 0;
                            if (bSize)
                            {
                                Win32.RECT currentRect;
                                Win32.GetWindowRect(hWnd, out currentRect);
                                window.HandleResizeDirection(ref currentRect, ref pos);
                                // Handlers see the proposed place in DIPs and may set NewLocation
                                // or NewSize; these are converted back to pixels and truncated to
                                // whole pixels. A new location also clears SWP_NOMOVE so the move
                                // is applied.
                                if (window.SizeChanging != null)
                                {
                                    SizeChangingEventArgs args = new SizeChangingEventArgs(
                                        new System.Windows.Point(pos.x, pos.y), new Size(pos.cx, pos.cy));
                                    window.SizeChanging(window, args);
                                    if (args.NewLocation != null)
                                    {
                                        Point location = Ribbon.Util.FromDIPToPixel(args.NewLocation.Value);
                                        pos.flags &= ~Win32.SWP_NOMOVE;
                                        pos.x = (int)(location.X);
                                        pos.y = (int)(location.Y);
                                    }
                                    if (args.NewSize != null)
                                    {
                                        Size size = Ribbon.Util.FromDIPToPixel(args.NewSize.Value);
                                        pos.cx = (int)(size.Width);
                                        pos.cy = (int)(size.Height);
                                    }
                                }
                                // Written back even with no SizeChanging handler, so the edge
                                // adjustment still reaches the system.
                                Marshal.StructureToPtr(pos, lParam, false);
                            }

                            // Evaluated after the size step, so a top or left resize, or a
                            // NewLocation from SizeChanging, counts as a move and also reaches
                            // LocationChanging handlers.
                            bool bMove = (pos.flags & Win32.SWP_NOMOVE) == 0;
                            if (bMove)
                            {
                                if (window.LocationChanging != null)
                                {
                                    LocationChangingEventArgs args = new LocationChangingEventArgs(new System.Windows.Point(pos.x, pos.y));
                                    window.LocationChanging(window, args);
                                    if (args.NewLocation != null)
                                    {
                                        Point location = Ribbon.Util.FromDIPToPixel(args.NewLocation.Value);
                                        pos.x = (int)location.X;
                                        pos.y = (int)location.Y;
                                    }
                                    // Only written when a handler ran; otherwise the structure
                                    // keeps what the size step wrote.
                                    Marshal.StructureToPtr(pos, lParam, false);
                                }
                            }
                            // Content hears of every pending move or resize with the final pixel
                            // position, which the event args convert to DIPs, whether or not any
                            // handler is attached.
                            if (bMove || bSize)
                            {
                                var content = window.Content as IHandleLocationChanging;
                                if (content != null)
                                {
                                    content.OnLocationChanging(window, new LocationChangingEventArgs(new System.Windows.Point(pos.x, pos.y)));
                                }
                            }
                        }
                        break;
                    }
                case Win32.WM_WINDOWPOSCHANGED:
                    {
                        var source = HwndSource.FromHwnd(hWnd);
                        FloatingWindow window = source.RootVisual as FloatingWindow;
                        if (window != null)
                        {
                            // After the change, only the moved and sized flags are passed on, and
                            // only to content implementing IHandleWindowPositionChanged.
                            IHandleWindowPositionChanged content = window.Content as IHandleWindowPositionChanged;
                            if (content != null)
                            {
                                Win32.WINDOWPOS pos = (Win32.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(Win32.WINDOWPOS));
                                bool bMoved = (pos.flags & Win32.SWP_NOMOVE) == 0;
                                bool bSized = (pos.flags & Win32.SWP_NOSIZE) == 0;
                                content.OnWindowPositionChanged(window, new WindowPositionChangedEventArgs(bMoved, bSized));
                            }
                        }
                        break;
                    }
                case 0x036B:
                    {
                        // This message is answered by sending the same message to the parent and
                        // returning its reply, or the parent's own handle when the reply is zero;
                        // it is marked handled, so it never reaches the dispatcher.
                        IntPtr parent = Win32.GetParent(hWnd);
                        IntPtr result = Win32.SendMessage(parent, 0x036Bu, IntPtr.Zero, IntPtr.Zero);
                        if (result == IntPtr.Zero)
                        {
                            result = parent;
                        }
                        handled = true;
                        return result;
                    }
            }

            // Both position messages break out with handled still false, so they are also raised
            // through the dispatcher; this path always returns zero.
            if (!handled)
            {
                ContainerMessageDispatcher.RaiseWin32Message(hWnd, message, wParam, lParam, ref handled);
            }
            return IntPtr.Zero;
        }
        public event EventHandler<LocationChangingEventArgs> LocationChanging;
        public event EventHandler<SizeChangingEventArgs> SizeChanging;

        /// <summary>
        /// Outside a thumb drag this stays None, so only the SWP_NOMOVE fill-in in
        /// HandleResizeDirection applies.
        /// </summary>
        private Direction mResizeDirection;
        #region IResize Members

        /// <summary>
        /// Content that implements IResize takes over completely; otherwise a negative value leaves
        /// that dimension alone, so Resize(-1, 200) only sets Height.
        /// </summary>
        public void Resize(double width, double height)
        {
            IResize content = Content as IResize;
            if (content != null)
            {
                content.Resize(width, height);
                return;
            }
            if (width >= 0.0)
            {
                Width = width;
            }
            if (height >= 0.0)
            {
                Height = height;
            }
        }

        #endregion
    }
}
