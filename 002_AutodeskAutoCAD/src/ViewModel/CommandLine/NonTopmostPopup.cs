/*
 * A popup that leaves the topmost z-order band each time it opens, so other windows can cover it.
 * It can instead be placed directly below the window that hosts its parent. A click that closes
 * the popup is marked handled.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public class NonTopmostPopup : Popup
    {
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        /// <summary>
        /// Together these flags make SetWindowPos change only z-order, keeping size, position and
        /// activation.
        /// </summary>
        private const uint SWP_NOACTIVATE = 0x0010;

        public NonTopmostPopup()
        {
            ShowsBelowParent = false;
        }

        public bool ShowsBelowParent
        {
            get;
            set;
        }

        protected override void OnOpened(EventArgs e)
        {
            UpdateWindow();
            base.OnOpened(e);
        }

        private void UpdateWindow()
        {
            // The handle comes from the presentation source of the popup's content, which is the
            // popup's own window once opened.
            IntPtr hWnd = ((HwndSource)PresentationSource.FromVisual(this.Child)).Handle;
            IntPtr hWndInsertAfter = HWND_NOTOPMOST;

            // Only a parent hosted in a Window gives an insert-after handle; otherwise the popup
            // is simply made non-topmost.
            if (ShowsBelowParent && (Parent != null))
            {
                HwndSource hwndSource = (PresentationSource.FromVisual(Parent as Visual) as HwndSource);
                if ((hwndSource != null) && (hwndSource.RootVisual is Window))
                {
                    hWndInsertAfter = hwndSource.Handle;
                }
            }

            Win32.SetWindowPos(hWnd, hWndInsertAfter, 0, 0, 0, 0, SWP_NOACTIVATE | SWP_NOSIZE | SWP_NOMOVE);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            bool wasOpen = this.IsOpen;

            base.OnPreviewMouseLeftButtonDown(e);
            // If base handling closed the popup, the click is marked handled so it goes no
            // further.
            if (wasOpen && !this.IsOpen)
            {
                e.Handled = true;
            }   
        }
    }
}
