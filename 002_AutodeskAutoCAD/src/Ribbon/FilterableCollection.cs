using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// A class to collect filtered objects with filternames to not be displayed in UI 
    /// </summary>
    class FilterItem
    {
        /// <summary>
        /// Property to get/set the filter value to be hidden from UI
        /// </summary>
        public object Value { get; set; }
    }
    class FilterableCollection : CollectionViewSource
    {
        public FilterableCollection()
        {
            this.FilteredItems = new List<FilterItem>();
            this.Filter += new FilterEventHandler(this.FilteredCollection_Filter);
        }

        private void FilteredCollection_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = true;//default
            foreach (FilterItem filteItem in this.FilteredItems)
            {
                if (object.Equals(e.Item, filteItem.Value))
                {
                    e.Accepted = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Collection of filtered entries
        /// </summary>
        public List<FilterItem> FilteredItems { get; set; }
    }
}
