using System;
using System.ComponentModel;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// State kept from one run of the modal dialog to the next: the column and direction the
    /// layer list is sorted by (the modeless palette keeps them in its LayerViewManager).
    /// </summary>
    internal class Commands
    {
        private static Commands current_;

        private PropertyDescriptor sortProperty_;
        private ListSortDirection sortDirection_ = ListSortDirection.Ascending;

        public static Commands Current
        {
            get
            {
                if (current_ == null)
                    current_ = new Commands();
                return current_;
            }
        }

        public PropertyDescriptor SortProperty
        {
            get { return sortProperty_; }
            set { sortProperty_ = value; }
        }

        public ListSortDirection SortDirection
        {
            get { return sortDirection_; }
            set { sortDirection_ = value; }
        }
    }
}
