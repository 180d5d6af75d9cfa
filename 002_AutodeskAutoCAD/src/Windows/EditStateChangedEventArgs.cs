/*
 * Carries the new EditState of an item when its editing state changes.
 */
using System;

namespace Autodesk.AutoCAD.Windows
{
    class EditStateChangedEventArgs : EventArgs
    {
        EditState mState;

        public EditState State
        {
            get { return mState; }
            set { mState = value; }
        }
    }
}
