/*
 * Pairs a ribbon tab with the name of its menu group; both are plain settable fields that stay
 * null until assigned.
 */
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{
    // Class that holds the ribbon tab and it's menugroupname
    internal class RibbonTabData
    {
        private Autodesk.Windows.RibbonTab mTab;
        private string msMenuGroupName;

        internal Autodesk.Windows.RibbonTab Tab
        {
            get { return mTab; }
            set { mTab = value; }
        }

        internal string MenuGroupName
        {
            get { return msMenuGroupName; }
            set { msMenuGroupName = value; }
        }
    }

}
