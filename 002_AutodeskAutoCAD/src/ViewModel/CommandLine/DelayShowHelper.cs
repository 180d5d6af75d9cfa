/*
 * Keeps modeless windows shown during startup invisible until the main application window becomes
 * visible. ShowWindow still shows each such window, but at zero opacity, and queues it. When the
 * main-window visibility event reports the main window as visible, the handler unsubscribes, shows
 * each queued window again at full opacity and empties the queue. A queued window that closes
 * first is dropped from the queue, so it is not shown again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.AutoCAD.Internal.Reactors;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    static internal class DelayShowHelper
    {

        static bool mDuringStartup = true;

        static readonly List<Window> mWindows = new List<Window>();

        static DelayShowHelper()
        {
            // This is evaluated once, before first use. If the main window is already visible,
            // nothing is subscribed or queued, and ShowWindow shows windows directly.
            mDuringStartup = !Util.IsMainWindowVisible;
            if (mDuringStartup)
            {
                ApplicationEventManager.Instance().ApplicationMainWindowVisibleChanged += OnMainWindowVisibleChanged;
            }
        }

        private static void OnMainWindowVisibleChanged(object sender, EventArgs e)
        {
            mDuringStartup = !Util.IsMainWindowVisible;
            if (!mDuringStartup)
            {
                ApplicationEventManager.Instance().ApplicationMainWindowVisibleChanged -= OnMainWindowVisibleChanged;
                foreach (Window window in mWindows)
                {
                    Util.ShowModelessWindow(window);
                    window.Opacity = 1;
                }
                mWindows.Clear();
            }
        }

        public static void ShowWindow(Window window)
        {
            if (mDuringStartup)
            {
                window.Closed += window_Closed;
                mWindows.Add(window);
                // The window is still shown below, but it stays fully transparent until the
                // handler releases it.
                window.Opacity = 0;
            }
            Util.ShowModelessWindow(window);
        }

        private static void window_Closed(object sender, EventArgs e)
        {
            var window = sender as Window;
            window.Closed -= window_Closed;
            mWindows.Remove(window);
        }
    }
}
