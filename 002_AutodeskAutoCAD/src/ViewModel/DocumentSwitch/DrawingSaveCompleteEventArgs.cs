/*
 * Wraps a drawing's names from before and after a save as event data, keeping each name only when
 * it is non-empty.
 */
using System;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    internal class DrawingSaveCompleteEventArgs : EventArgs
    {
        public string PrevName { get; private set; }
        public string NewName { get; private set; }

        public DrawingSaveCompleteEventArgs(string prevDrawingName, string newDrawingName)
        {
            // A null or empty name leaves its property null, never an empty string.
            if (!string.IsNullOrEmpty(prevDrawingName))
            {
                PrevName = prevDrawingName;
            }

            if (!string.IsNullOrEmpty(newDrawingName))
            {
                NewName = newDrawingName;
            }
        }
    }
}
