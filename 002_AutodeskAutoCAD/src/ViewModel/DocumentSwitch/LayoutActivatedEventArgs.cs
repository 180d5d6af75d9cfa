/*
 * Event data giving listeners the window whose layout was activated.
 */
using System;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    internal class LayoutActivatedEventArgs : EventArgs
    {
        public WindowData WindowData { get; set; }
    }
}
