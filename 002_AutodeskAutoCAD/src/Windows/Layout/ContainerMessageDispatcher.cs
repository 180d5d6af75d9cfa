/*
 * Relays native window messages from hooked windows to a single static event as a MSG struct;
 * subscribers may mark a message handled, and nothing is raised when there are no subscribers.
 */
using System;
using System.Windows.Interop;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Windows.Layout
{
    internal static class ContainerMessageDispatcher
    {
        public static event ContainerMessageEventHandler Win32Message;
        public static void RaiseWin32Message(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            MSG msg = new MSG();
            msg.hwnd = hWnd;
            msg.message = message;
            msg.wParam = wParam;
            msg.lParam = lParam;
            if (Win32Message != null)
            {
                // handled goes by reference, so a subscriber setting it is seen by the calling
                // hook.
                Win32Message(ref msg, ref handled);
            }
        }
    }
}
