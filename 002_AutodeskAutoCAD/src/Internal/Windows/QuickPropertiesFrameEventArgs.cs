/*
 * Event data holding one read-only string identifier, exposed through Id. Only code in the same
 * assembly can create it, through the internal constructor, and the value is stored without any
 * check.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Automation.Provider;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
using System.Windows.Interop;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices.PreferencesDrafting;

namespace Autodesk.AutoCAD.Internal.Windows
{
    public class QuickPropertiesFrameEventArgs : EventArgs
    {
        string mId;
        internal QuickPropertiesFrameEventArgs(string id)
        {
            this.mId = id;
        }
        public string Id
        {
            get { return mId; }
        }
    }
}
