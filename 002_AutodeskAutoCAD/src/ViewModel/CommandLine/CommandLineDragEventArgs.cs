/*
 * Carries a palette drag between host windows: whether it ended docked, the window left and the
 * window reached. The constructor sets all three values and they are read-only afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;

#pragma warning disable 1591

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public class CommandLineDragEventArgs : EventArgs
    {
        public CommandLineDragEventArgs(bool isDocked, Window oldHost, Window newHost)
        {
            IsDocked = isDocked;
            OldHost = oldHost;
            NewHost = newHost;
        }

        public bool IsDocked { get; private set; }
        public Window OldHost { get; private set; }
        public Window NewHost { get; private set; }
    }
}
