/*
 * Event data holding two tab collections, one for displayed tabs and one for hidden tabs. The
 * internal constructor stores the references it is given, and each read-only property returns that
 * same collection object.
 */
using System.Collections.ObjectModel;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    public class ContextualTabEventArgs : System.EventArgs
    {
        private Collection<RibbonTab> mDisplayedTabs;
        private Collection<RibbonTab> mHiddenTabs;

        internal ContextualTabEventArgs(Collection<RibbonTab> displayedTabs, Collection<RibbonTab> hiddenTabs)
        {
            mDisplayedTabs = displayedTabs;
            mHiddenTabs = hiddenTabs;
        }

        public Collection<RibbonTab> DisplayedTabs
        {
            get
            {
                return mDisplayedTabs;
            }
        }

        public Collection<RibbonTab> HiddenTabs
        {
            get
            {
                return mHiddenTabs;
            }
        }
    }
}
