/*
 * Carries an item's previous and new names when it is renamed.
 */
using System;

namespace Autodesk.AutoCAD.Windows
{
    class RenamedEventArgs : EventArgs
    {
        string mOldName;
        string mNewName;

        public string OldName
        {
            get { return mOldName; }
            set { mOldName = value; }
        }

        public string NewName
        {
            get { return mNewName; }
            set { mNewName = value; }
        }
    }
}
